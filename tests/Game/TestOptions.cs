/*
 * Covers the options popup, localization and debug actions. The popup is reached from the base
 * through the quiz list's top bar. Saved values are checked either by restarting on the same save
 * folder or by Saved, which loads the save into a separate Player so the running game's Player is
 * left untouched. DebugOverlay is built by hand from child objects made by Child, and Some unwraps
 * a SafetyNet option, yielding default when it is empty.
 */
using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wellador;

namespace VeldaVel.Tests
{
    public class TestOptions
    {
        /// <summary>
        /// A non-empty sound button label means the popup has filled its texts.
        /// </summary>
        static void OpenOptionsFromTopBar()
        {
            GameRunner.Tap("BaseScene", "SwitchToQuizListScene");
            GameRunner.RunUntil(() => GameRunner.Find("QuizListScene/topUICanvas") != null);
            GameRunner.Tap("QuizListScene/topUICanvas", "OpenOptionsScene");
            GameRunner.RunUntil(() => GameRunner.Text("OptionsScene/soundButton") != "");
        }

        /// <summary>
        /// Each call adds a new GameObject and loads the save file into its Player, reading what is
        /// on disk now rather than what is in memory.
        /// </summary>
        static Player Saved()
        {
            return Player.Load(new GameObject("savedPlayer").AddComponent<Player>());
        }

        [Test]
        public void SoundButtonTogglesTheVolumeAndIsSavedAndLoaded()
        {
            string saves = GameRunner.NewSaveFolder();
            GameRunner.StartToBase(saves);
            OpenOptionsFromTopBar();
            Assert.That(GameRunner.Text("OptionsScene/soundButton"), Is.EqualTo("ON"));

            GameRunner.Tap("OptionsScene", "OnSoundButtonClicked");
            // A fresh save has sound on, so one tap mutes the listener at once.
            Assert.That(AudioListener.volume, Is.EqualTo(0f));

            // Closing without a language change just closes the popup.
            GameRunner.Tap("OptionsScene", "OnCloseButtonClicked");
            GameRunner.RunSeconds(0.5f);
            Assert.That(GameRunner.Find("OptionsScene"), Is.Null);

            // The volume is restored by hand first, so the muted volume after restart can only
            // come from the loaded option.
            AudioListener.volume = 1f;
            GameRunner.StartToBase(saves);
            Assert.That(Game.GetComponent<Player>().gameOptions.isSoundOn, Is.False);
            Assert.That(AudioListener.volume, Is.EqualTo(0f));

            OpenOptionsFromTopBar();
            Assert.That(GameRunner.Text("OptionsScene/soundButton"), Is.EqualTo("OFF"));
            GameRunner.Tap("OptionsScene", "OnSoundButtonClicked");
            Assert.That(AudioListener.volume, Is.EqualTo(1f));
            // Toggling back is written to the save right away, without closing the popup.
            Assert.That(Saved().gameOptions.isSoundOn, Is.True);
        }

        [Test]
        public void ChoosingChineseReloadsTheRecordsAndTheBaseInChinese()
        {
            GameRunner.StartToBase(GameRunner.NewSaveFolder());
            // The end of the first tutorial opens the quiz list from the base, which unloads the
            // base's bundles that the reload reads again.
            GameRunner.RunUntil(() => GameRunner.Text("TutorialScene/messageLabel") != "");
            // Two taps end the tutorial, which moves on to the quiz list by itself.
            GameRunner.Tap("TutorialScene", "OnClickDetected");
            GameRunner.Tap("TutorialScene", "OnClickDetected");
            GameRunner.RunUntil(() => GameRunner.Find("QuizListScene/topUICanvas") != null);
            GameRunner.Tap("QuizListScene/topUICanvas", "OpenOptionsScene");
            GameRunner.RunUntil(() => GameRunner.Find("OptionsScene/languageDropdown") != null);
            var dropdown = GameRunner.Find("OptionsScene/languageDropdown").GetComponent<TMP_Dropdown>();
            // The current language is listed first.
            Assert.That(dropdown.options.Select(o => o.text), Is.EqualTo(new[] { "ENGLISH", "S. CHINESE" }));

            // Setting value fires the dropdown's change event, which switches the font at once,
            // before the popup closes.
            dropdown.value = 1;
            var localizationManager = Game.GetComponent<LocalizationManager>();
            Assert.That(localizationManager.fontToUse, Is.EqualTo("cjk_sdf"));

            GameRunner.Tap("OptionsScene", "OnCloseButtonClicked");
            var overlayLabel = Game.instance.loadingOverlay.loadingLabel;
            // On close, the loading overlay already uses the new language and its font while the
            // base reloads.
            Assert.That(overlayLabel.text, Is.EqualTo("加载中……"));
            Assert.That(overlayLabel.font.name, Is.EqualTo("cjk_sdf"));

            // A filled chef count label means the base has finished reloading.
            GameRunner.RunUntil(() => GameRunner.Text("BaseScene/chefCountLabel") != "");
            Assert.That(Some(Game.instance.chefRecords.GetRecordById("sylvie")).name, Is.EqualTo("西尔维"));

            // The current language is listed first when the options open again.
            SceneSwitcher.SwitchToOptionsScene();
            GameRunner.RunUntil(() => GameRunner.Find("OptionsScene/languageDropdown") != null);
            dropdown = GameRunner.Find("OptionsScene/languageDropdown").GetComponent<TMP_Dropdown>();
            Assert.That(dropdown.options.Select(o => o.text), Is.EqualTo(new[] { "S. CHINESE", "ENGLISH" }));

            // Records whose strings file cannot be fetched are not localized, and the caller hears so.
            bool rejected = false;
            // A new AssetBundleManager has not loaded the strings bundle, so the rejection reaches
            // Catch without any frames being run.
            localizationManager.LocalizeRecords(Game.instance.chefRecords, new[] { "name" }, new AssetBundleManager()).Catch(exception => rejected = true);
            Assert.That(rejected, Is.True);
        }

        [Test]
        public void LocalizableTextsFillTheirTextAndFontInTheCurrentLanguage()
        {
            GameRunner.StartToBase(GameRunner.NewSaveFolder());
            var localizationManager = Game.GetComponent<LocalizationManager>();
            var assetManager = Game.GetComponent<AssetBundleManager>();

            var hint = new GameObject("hint").AddComponent<LocalizableText>();
            bool done = false;
            // Each %s placeholder is replaced by the string of the id at that position, and the
            // callback runs before Setup returns.
            hint.Setup("%s1 2 / %s2", new[] { "UI_PURCHASE_HINT", "UI_LOCKED_HINT" }, localizationManager, assetManager, () => done = true);
            var hintText = hint.GetComponent<TextMeshProUGUI>();
            Assert.That(done && hintText.text == "Buy hint 2 / Locked hint" && hintText.font.name == "latin_sdf", Is.True);

            localizationManager.ChangeCurrentLanguage("zhCN");
            var label = new GameObject("label");
            var labelText = label.AddComponent<TextMeshProUGUI>();
            label.AddComponent<LocalizableText2>().localizedStringId = "UI_LOADING";
            // LocalizableText2 fills its sibling text on its own within the first frames, in
            // whichever language is current.
            GameRunner.RunSeconds(0.1f);
            Assert.That(labelText.text, Is.EqualTo("加载中……"));
            Assert.That(labelText.font.name, Is.EqualTo("cjk_sdf"));

            // Fetched again only when the language has changed since.
            labelText.text = "kept";
            // The language has not changed since the last fetch, so UpdateText leaves the text as
            // it is.
            label.GetComponent<LocalizableText2>().UpdateText();
            Assert.That(labelText.text, Is.EqualTo("kept"));
            localizationManager.ChangeCurrentLanguage("enUS");
            label.GetComponent<LocalizableText2>().UpdateText();
            Assert.That(labelText.text, Is.EqualTo("Loading..."));
            // After a switch back to English, both the text and the Latin font are restored.
            Assert.That(labelText.font.name, Is.EqualTo("latin_sdf"));
        }

        [Test]
        public void DebugActionsChangeTheSave()
        {
            string saves = GameRunner.NewSaveFolder();
            GameRunner.StartToBase(saves);
            Player player = Game.GetComponent<Player>();
            Postcard paris = Some(Game.instance.postcardJsonRecords.GetRecordById("france_paris"));
            var traveler = new TravelingChef("sylvie", paris);
            // The times are captured before the traveler is added so the shifts can be compared
            // exactly.
            DateTime end = traveler.timeToEndTravel, postcard = traveler.timeToSendPostcard;
            player.travelingChefs.Add(traveler);

            GameRunner.Tap("Game", "ReduceTime");
            TravelingChef saved = Saved().travelingChefs.Single();
            // ReduceTime moves both of the traveler's times back ten minutes and saves.
            Assert.That(saved.timeToEndTravel, Is.EqualTo(end.AddMinutes(-10)));
            Assert.That(saved.timeToSendPostcard, Is.EqualTo(postcard.AddMinutes(-10)));

            GameRunner.Tap("Game", "CallTravelersHome");
            saved = Saved().travelingChefs.Single();
            // Calling travelers home moves both times to the present or earlier.
            Assert.That(saved.timeToEndTravel, Is.LessThanOrEqualTo(DateTime.Now));
            Assert.That(saved.timeToSendPostcard, Is.LessThanOrEqualTo(DateTime.Now));

            GameRunner.Tap("Game", "IncreaseFame", "25");
            // On a fresh save, IncreaseFame with "25" leaves a saved fame count of 25.
            Assert.That(Saved().currentFameCount, Is.EqualTo(25u));

            player.finishedTutorials.Add(TutorialId.START);
            // The tutorial was added only in memory; SavePlayerData writes it to disk.
            GameRunner.Tap("Game", "SavePlayerData");
            Assert.That(Saved().finishedTutorials, Does.Contain(TutorialId.START));

            player.currentFameLevel = 3;
            GameRunner.Tap("Game", "ClearTutorials");
            Player cleared = Saved();
            Assert.That(cleared.finishedTutorials, Is.Empty);
            // Clearing tutorials also resets the fame level, from 3 to 1, but keeps the fame
            // count.
            Assert.That(cleared.currentFameLevel, Is.EqualTo(1u));
            Assert.That(cleared.currentFameCount, Is.EqualTo(25u));

            GameRunner.Tap("Game", "ClearSaves");
            // ClearSaves deletes the player file from the save folder.
            Assert.That(File.Exists(Path.Combine(saves, "player.mck")), Is.False);
        }

        [Test]
        public void DebugOverlayOpensOnThreeTapsWithinThreeSeconds()
        {
            GameRunner.StartToBase(GameRunner.NewSaveFolder());
            var root = new GameObject("DebugOverlay");
            var overlay = root.AddComponent<DebugOverlay>();
            overlay.debugLabel = Child(root, "debugLabel").AddComponent<TextMeshProUGUI>();
            overlay.openButton = Child(root, "openButton").AddComponent<Button>();
            overlay.debugContainer = Child(root, "debugContainer");
            // After one short step the overlay starts with its debug container hidden.
            GameRunner.RunSeconds(0.1f);
            Assert.That(overlay.debugContainer.activeSelf, Is.False);

            // Two taps, then the third after the three seconds: the count has started over.
            overlay.openButton.onClick.Invoke();
            overlay.openButton.onClick.Invoke();
            GameRunner.RunSeconds(3.1f);
            // This tap comes more than three seconds after the first, so the count starts over and
            // it counts as the first; the two taps after it make three.
            overlay.openButton.onClick.Invoke();
            Assert.That(overlay.debugContainer.activeSelf, Is.False);
            overlay.openButton.onClick.Invoke();
            overlay.openButton.onClick.Invoke();
            Assert.That(overlay.debugContainer.activeSelf, Is.True);

            GameRunner.Tap("Game", "ClearSaves");
            // Clearing saves writes a line to the overlay's label, ending with the restart notice.
            Assert.That(overlay.debugLabel.text.Split('\n')[0], Does.EndWith(") Saves has been cleared. Restart the app."));
            overlay.ClearText();
            // After ClearText the label has exactly one line break.
            Assert.That(overlay.debugLabel.text.Split('\n').Length, Is.EqualTo(2));
            overlay.CloseDebugOverlay();
            Assert.That(overlay.debugContainer.activeSelf, Is.False);
        }

        /// <summary>
        /// MatchSome runs its lambda only when the option holds a value, so an empty option returns
        /// default(T), which is null for reference types.
        /// </summary>
        static T Some<T>(SafetyNet.Option<T> option)
        {
            T value = default(T);
            option.MatchSome(v => value = v);
            return value;
        }

        /// <summary>
        /// Creates an empty GameObject parented under the given one, for building components by
        /// hand.
        /// </summary>
        static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child;
        }
    }
}
