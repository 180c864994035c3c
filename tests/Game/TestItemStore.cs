/*
 * Drives the item store end to end through GameRunner and checks labels, Player fields and saved
 * data. OpenStore reaches the store from the base through the quiz list's gem button and the store
 * tutorial. The tests then tap category buttons, store item buttons and notification buttons, and
 * Click and BuyItem wait a second after each press so popups can open or close before the asserts.
 * Calling StartGame again on the same save folder reloads from disk, which is how persistence is
 * checked. SkinManager state and UnityPurchasing.payForTesting are static and shared, so
 * payForTesting is reset in a finally block.
 */
using System.Linq;
using NUnit.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace VeldaVel.Tests
{
    public class TestItemStore
    {
        /// <summary>
        /// Starts the game on the given save folder up to the base scene and returns its Player;
        /// reusing a folder reloads whatever the earlier run saved.
        /// </summary>
        static Player StartGame(string saves)
        {
            GameRunner.StartToBase(saves);
            return Game.GetComponent<Player>();
        }

        /// <summary>From the base to the quiz list, the top bar's gems, then through the store tutorial (+10 gems).</summary>
        static Player OpenStore(string saves, uint gems, params string[] chefs)
        {
            Player player = StartGame(saves);
            // Gems and chefs are set before navigating so the store shows them; the tutorial then
            // adds 10, so passing 0 shows "10" in the store.
            player.currentGemCount = gems;
            player.unlockedChefs.AddRange(chefs);
            GameRunner.Tap("BaseScene", "SwitchToQuizListScene");
            GameRunner.RunUntil(() => GameRunner.Find("QuizListScene/topUICanvas") != null);
            GameRunner.Tap("QuizListScene/topUICanvas", "OnGemClicked");
            // Waiting for a non-empty message means the tutorial has started; each of the two taps
            // needs a second to advance before the store is checked as topmost.
            GameRunner.RunUntil(() => GameRunner.Text("TutorialScene/messageLabel") != "");
            GameRunner.Tap("TutorialScene", "OnClickDetected");
            GameRunner.RunSeconds(1);
            GameRunner.Tap("TutorialScene", "OnClickDetected");
            GameRunner.RunSeconds(1);
            Assert.That(GameRunner.Topmost(), Is.EqualTo("ItemStoreScene"));
            return player;
        }

        /// <summary>
        /// Invokes the first Button found among the object's components rather than sending a tap
        /// message, so First() throws if the path holds no Button; the second afterwards lets any
        /// notification open or close.
        /// </summary>
        static void Click(string path)
        {
            GameRunner.Find(path).components.OfType<Button>().First().onClick.Invoke();
            GameRunner.RunSeconds(1);
        }

        /// <summary>
        /// The half second lets the item buttons and the dropdown rebuild for the new category.
        /// </summary>
        static void Category(string category)
        {
            GameRunner.Tap("ItemStoreScene", "OnCategoryButtonClicked", category);
            GameRunner.RunSeconds(0.5f);
        }

        /// <summary>
        /// The cost label holds a price or gem count for unowned items and a state word such as
        /// "Equipped", "Bought", "Equip" or "Watch" otherwise, so one reader covers both.
        /// </summary>
        static string Item(int n, string label = "gemCostLabel")
        {
            return GameRunner.Text("ItemStoreScene/buttonContainer/StoreItemButton" + n + "/" + label);
        }

        /// <summary>
        /// Pressing an item either asks to buy, equips an owned item or plays a video, depending on
        /// the item, as the tests below show.
        /// </summary>
        static void BuyItem(int n)
        {
            Click("ItemStoreScene/buttonContainer/StoreItemButton" + n + "/button");
        }

        [Test]
        public void StoreShowsGemsCategoriesAndDropdownChoices()
        {
            OpenStore(GameRunner.NewSaveFolder(), 0, "sylvie", "kiki");

            // Zero gems were passed in, so the 10 shown here are the tutorial reward.
            Assert.That(GameRunner.Text("ItemStoreScene/gemCountLabel"), Is.EqualTo("10"));
            Assert.That(Item(0, "nameLabel") + " " + Item(0), Is.EqualTo("Pouch of Gems USD0.99"));
            Assert.That(Item(5), Is.EqualTo("Watch"));
            Category("rooms");
            // Item 1 is "Equipped" because a fresh save already has a theme in use.
            Assert.That(Item(0, "nameLabel") + " " + Item(0) + ", " + Item(1), Is.EqualTo("Forest Camp 30, Equipped"));
            Category("furniture");
            TMP_Dropdown dropdown = GameRunner.Find("ItemStoreScene/dropdown").GetComponent<TMP_Dropdown>();
            Assert.That(dropdown.options.Select(o => o.text), Is.EqualTo(new[] { "Cozy Kitchen" }));
            Assert.That(Item(0, "nameLabel") + " " + Item(0) + ", " + Item(2), Is.EqualTo("Spice Shelf 5, Bought"));
            Category("skins");
            // The skins dropdown lists the chefs passed to OpenStore, in that order.
            Assert.That(dropdown.options.Select(o => o.text), Is.EqualTo(new[] { "Sylvie", "Kiki" }));
            // Setting value on a TMP_Dropdown fires its onValueChanged, so the list switches to
            // Kiki's skins here.
            dropdown.value = 1;
            GameRunner.RunSeconds(0.5f);
            Assert.That(Item(0) + ", " + Item(1, "nameLabel") + " " + Item(1), Is.EqualTo("Equipped, Kiki: Party 15"));

            GameRunner.Tap("ItemStoreScene", "OnCloseButtonClicked");
            GameRunner.RunSeconds(1);
            Assert.That(GameRunner.Find("ItemStoreScene"), Is.Null);
            Assert.That(GameRunner.Find("QuizListScene"), Is.Not.Null);
        }

        [Test]
        public void BuyingWithGemsAsksTakesTheGemsSavesOrOffersGemPacks()
        {
            string saves = GameRunner.NewSaveFolder();
            Player player = OpenStore(saves, 0);
            // A quest of type store_furniture is added so the furniture purchase can be seen
            // advancing its progress.
            player.ongoingQuests.Add(new OngoingQuest(new Quest { id = "store_furniture_one", questType = "store_furniture" }));

            Category("furniture");
            BuyItem(0);
            Assert.That(GameRunner.Text("NotificationScene/mainLabel"), Is.EqualTo("Buy Spice Shelf for 5<sprite=0>?"));
            Assert.That(player.currentGemCount, Is.EqualTo(10));
            Click("NotificationScene/button1");
            // 10 gems minus the shelf's price of 5 leaves 5, taken only after the confirm button.
            Assert.That(player.currentGemCount, Is.EqualTo(5));
            Assert.That(player.HasPurchasedFurniture("collectible_default_shelf"), Is.True);
            Assert.That(player.ongoingQuests.Last().progress, Is.EqualTo(1));
            // The list is rebuilt after the purchase; the shelf now shows "Bought" at index 3.
            Assert.That(Item(3, "nameLabel") + " " + Item(3), Is.EqualTo("Spice Shelf Bought"));

            Category("rooms");
            BuyItem(0);
            // Forest Camp costs 30 and only 5 gems remain, so the store refuses.
            Assert.That(GameRunner.Text("NotificationScene/titleLabel"), Is.EqualTo("Not enough gems"));
            // Confirming the refusal switches to the gem packs, whose first item is the Pouch of
            // Gems.
            Click("NotificationScene/button1");
            Assert.That(Item(0, "nameLabel"), Is.EqualTo("Pouch of Gems"));
            Assert.That(player.HasPurchasedTheme("collectible_forest_bg"), Is.False);

            // Restarting on the same folder shows that the purchase was saved at once.
            player = StartGame(saves);
            Assert.That(player.currentGemCount, Is.EqualTo(5));
            Assert.That(player.HasPurchasedFurniture("collectible_default_shelf"), Is.True);
        }

        [Test]
        public void EquippedThemeReloadsTheBaseWhenTheStoreClosesAndSkinsEquipPerChef()
        {
            // 90 gems plus the tutorial's 10 gives 100.
            Player player = OpenStore(GameRunner.NewSaveFolder(), 90, "kiki");

            Category("rooms");
            BuyItem(0);
            Click("NotificationScene/button1");
            Assert.That(player.currentActiveTheme, Is.EqualTo("forest"));
            // Buying also equips the theme; default is at index 0 and forest at index 1, with 100
            // − 30 = 70 gems left.
            Assert.That(Item(0) + ", " + Item(1), Is.EqualTo("Equip, Equipped"));
            BuyItem(0);
            Assert.That(player.currentActiveTheme, Is.EqualTo("default"));
            // Re-equipping an owned theme is free, so the count stays at 70.
            BuyItem(1);
            Assert.That(player.currentGemCount, Is.EqualTo(70));

            Category("skins");
            BuyItem(1);
            Click("NotificationScene/button1");
            // Buying a skin does not equip it: the item shows "Equip" and Kiki keeps the default
            // skin.
            Assert.That(Item(1) + " " + SkinManager.GetEquippedSkinForChef("kiki"), Is.EqualTo("Equip default"));
            BuyItem(1);
            Assert.That(Item(0) + ", " + Item(1), Is.EqualTo("Equip, Equipped"));
            Assert.That(SkinManager.GetPoseIdForChef("kiki"), Is.EqualTo("chef_kiki_neutral_party"));

            // Escape closes the store; because the equipped theme changed, the base scene is
            // reloaded with the forest background.
            Input.FeedKeyUp(KeyCode.Escape);
            BaseScene baseScene = null;
            // The lambda stores the BaseScene it finds so the sprite can be checked after the wait
            // ends.
            GameRunner.RunUntil(() => (baseScene = Object.FindObjectsOfType<BaseScene>().FirstOrDefault()) != null
                && baseScene.backgroundRenderer.sprite != null);
            Assert.That(baseScene.backgroundRenderer.sprite.name, Is.EqualTo("collectible_forest_bg"));
            GameRunner.RunSeconds(2);
            // Two more seconds let the loading overlay hide once the reload is done.
            Assert.That(Game.instance.loadingOverlay.gameObject.activeSelf, Is.False);
        }

        [Test]
        public void GemPacksGoToTheBillingStandInAndOnlyAPaidOneGivesGems()
        {
            string saves = GameRunner.NewSaveFolder();
            Player player = OpenStore(saves, 0);
            IAPManager iapManager = Game.GetComponent<IAPManager>();
            // Every VirtualGood has a product whose id is the enum name in lower case.
            foreach (VirtualGood good in System.Enum.GetValues(typeof(VirtualGood))) {
                Assert.That(iapManager.GetProduct(good).definition.id, Is.EqualTo(good.ToString().ToLower()));
            }

            BuyItem(0);
            Assert.That(GameRunner.Text("NotificationScene/mainLabel"), Is.EqualTo("Buy Pouch of Gems for USD0.99?"));
            Click("NotificationScene/button1");
            // With payForTesting left false the purchase is declined, so an error notice is shown
            // and no gems or ad option change.
            Assert.That(GameRunner.Text("NotificationScene/titleLabel"), Is.EqualTo("ERROR!"));
            Assert.That(GameRunner.Text("NotificationScene/mainLabel"), Does.EndWith("Error code: PaymentDeclined"));
            Click("NotificationScene/button1");
            Assert.That(player.currentGemCount, Is.EqualTo(10));
            Assert.That(player.gameOptions.areAdsDisabled, Is.False);

            // payForTesting is static, so it is reset in finally; otherwise later tests would see
            // paid purchases.
            try {
                UnityPurchasing.payForTesting = true;
                BuyItem(1);
                Click("NotificationScene/button1");
            } finally {
                UnityPurchasing.payForTesting = false;
            }
            // The pack at index 1 adds 50 gems to the 10 already held (10 → 60).
            Assert.That(GameRunner.Text("ItemStoreScene/gemCountLabel"), Is.EqualTo("60"));
            player = StartGame(saves);
            Assert.That(player.currentGemCount, Is.EqualTo(60));
            // After the restart that pack has also turned ads off, so video ads can no longer be
            // shown.
            Assert.That(player.gameOptions.areAdsDisabled, Is.True);
            Assert.That(Game.GetComponent<AdsManager>().CanShowVideoAd(), Is.False);
        }

        [Test]
        public void VideoAdsAskThenRewardAndRespectTheGapAndTheAdsOffOption()
        {
            Player player = OpenStore(GameRunner.NewSaveFolder(), 0);
            AdsManager adsManager = Game.GetComponent<AdsManager>();

            BuyItem(5);
            // The "Watch" item plays a video at once, with no prompt, and rewards 2 gems (10 →
            // 12).
            Assert.That(GameRunner.Text("NotificationScene/mainLabel"), Is.EqualTo("You earned 2 gems."));
            Click("NotificationScene/button1");
            Assert.That(GameRunner.Text("ItemStoreScene/gemCountLabel"), Is.EqualTo("12"));

            adsManager.PromptVideoAd();
            GameRunner.RunSeconds(1);
            // Without an argument the prompt stays hidden while the gap since the last ad has not
            // passed.
            Assert.That(GameRunner.Topmost(), Is.EqualTo("ItemStoreScene"), "within adGapMinutes");
            // With true the prompt is shown even inside the gap.
            adsManager.PromptVideoAd(true);
            GameRunner.RunSeconds(1);
            Assert.That(GameRunner.Text("NotificationScene/mainLabel"), Is.EqualTo("Watch a short video to earn 2 gems?"));
            Click("NotificationScene/button1");
            // The first click accepts the video and the second dismisses the reward notice, giving
            // 12 + 2 = 14.
            Click("NotificationScene/button1");
            Assert.That(player.currentGemCount, Is.EqualTo(14));

            // Five minutes of game time are enough to end the gap.
            GameRunner.RunSeconds(5 * 60);
            Assert.That(adsManager.CanShowVideoAd(), Is.True);
            adsManager.ShowInterstitial();
            GameRunner.RunSeconds(1);
            Assert.That(adsManager.CanShowVideoAd(), Is.False, "one gap for both kinds");
            Assert.That(adsManager.HasLoadedInterstitial(), Is.True, "the next one is requested on close");

            player.gameOptions.areAdsDisabled = true;
            // With ads turned off both checks fail, even with the argument that skips the gap.
            Assert.That(adsManager.CanShowVideoAd(true) || adsManager.CanShowInterstitial(true), Is.False);
            Assert.That(adsManager.CanShowVideoAd(true, forceEvenIfDisabled: true), Is.True);
            adsManager.PromptVideoAd(true);
            GameRunner.RunSeconds(1);
            // The prompt is not shown while ads are off, so the store stays topmost.
            Assert.That(GameRunner.Topmost(), Is.EqualTo("ItemStoreScene"));
        }

        [Test]
        public void SkinOwnershipAndEquipRules()
        {
            StartGame(GameRunner.NewSaveFolder());

            Assert.That(SkinManager.IsSkinPurchased("kiki", "default"), Is.True);
            SkinManager.EquipSkinForChef("kiki", "party");
            // Equipping a skin that is not owned leaves the chef on the default skin.
            Assert.That(SkinManager.GetEquippedSkinForChef("kiki"), Is.EqualTo("default"), "an unowned skin is not equipped");
            SkinManager.PurchaseSkin("kiki", "party");
            SkinManager.PurchaseSkin("kiki", "party");
            // Buying the same skin twice stores it only once.
            Assert.That(Game.GetComponent<Player>().purchasedChefSkins.Count, Is.EqualTo(1));
            SkinManager.EquipSkinForChef("kiki", "party");
            Assert.That(SkinManager.GetSkeletonDataIdForChef("kiki"), Is.EqualTo("kiki_party_SkeletonData"));
            // The skeleton data id carries the skin only for a chef with a non-default skin
            // equipped.
            Assert.That(SkinManager.GetSkeletonDataIdForChef("sylvie"), Is.EqualTo("sylvie_SkeletonData"));
            SkinManager.EquipSkinForChef("kiki", "default");
            Assert.That(SkinManager.GetPoseIdForChef("kiki"), Is.EqualTo("chef_kiki_neutral"));
        }
    }
}
