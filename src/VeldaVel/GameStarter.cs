/*
 * Before the first scene loads, one persistent Game object is built while inactive and given the
 * game's manager components. It also receives the values a scene would otherwise supply: three BGM
 * names, a clip for each SfxList entry, and a loading overlay with a background and a localized
 * label. Only after all of this is in place is the object activated.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wellador;

namespace VeldaVel
{
    /// <summary>
    /// The game's start: before the first scene loads, it creates the persistent Game object with
    /// the components the code asks Game.GetComponent for, and its loading overlay.
    /// </summary>
    public static class GameStarter
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void CreateGame()
        {
            // Built inactive, so that every component is in place when Game.Awake loads the player.
            var gameObject = new GameObject("Game");
            gameObject.SetActive(false);
            Game game = gameObject.AddComponent<Game>();
            gameObject.AddComponent<Player>();
            gameObject.AddComponent<AssetBundleManager>();
            gameObject.AddComponent<LocalizationManager>();
            gameObject.AddComponent<TutorialManager>();
            gameObject.AddComponent<QuestManager>();
            gameObject.AddComponent<AudioSource>();
            gameObject.AddComponent<AdsManager>();
            gameObject.AddComponent<IAPManager>();
            gameObject.AddComponent<DebugConfig>();
            // These names go to BGMManager as its list of background tracks.
            gameObject.AddComponent<BGMManager>().bgmList = new string[] { "bgm_1", "bgm_2", "bgm_3" };

            string[] sfxNames = new string[] {
                SfxList.BUTTON_CHOOSE, SfxList.BUTTON_CLOSE, SfxList.CHEER, SfxList.FAILURE_SHORT, SfxList.MEDAL,
                SfxList.TREASURE_HEAVY, SfxList.TREASURE_MEDIUM, SfxList.UPGRADE, SfxList.WHOOSH, SfxList.WRONG
            };
            // There is one clip per SfxList constant, named after it, so a lookup by name finds
            // it; each clip holds one sample on one channel at 44100 Hz and is not streamed.
            AudioClip[] sfx = new AudioClip[sfxNames.Length];
            for (int i = 0; i < sfxNames.Length; ++i) {
                sfx[i] = AudioClip.Create(sfxNames[i], 1, 1, 44100, false);
            }
            gameObject.AddComponent<SfxManager>().preloadedSfx = sfx;

            // The overlay is a separate root object, not a child of Game, and only its component
            // is handed to Game.
            var overlayObject = new GameObject("LoadingOverlay");
            game.loadingOverlay = overlayObject.AddComponent<LoadingOverlay>();
            var background = new GameObject("backgroundImage");
            background.transform.SetParent(overlayObject.transform);
            game.loadingOverlay.backgroundImage = background.AddComponent<Image>();
            var label = new GameObject("loadingLabel");
            label.transform.SetParent(overlayObject.transform);
            game.loadingOverlay.loadingLabel = label.AddComponent<TextMeshProUGUI>();
            // The label's text is set from the "UI_LOADING" string id.
            label.AddComponent<LocalizableText2>().localizedStringId = "UI_LOADING";

            gameObject.SetActive(true);
        }
    }
}
