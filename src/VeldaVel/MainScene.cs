/*
 * Runs the game's one-time startup when this scene awakes. It initialises the AppLovin adapter,
 * then chains promises that load the pre-setup bundle, localized strings, global config, fame
 * levels, store records (used to initialise the Player), chef records, fonts, the common bundle
 * and tutorials. Finally it sets up the loading overlay, keeps frontCanvas across scenes and
 * switches to the base scene. A static flag marks completion, so a later load of this scene skips
 * the chain.
 */
using System;
using UnityEngine;
using RSG;
using GoogleMobileAds.Api.Mediation.AppLovin;
using Wellador;
using Debug = Wellador.Debug;

namespace VeldaVel
{
  public class MainScene : MonoBehaviour
  {
    // #region Static Member Variables

    static bool _hasFinishedPreSetup;

    // #endregion

    // #region Public Properties

    public GameObject frontCanvas;

    // #endregion

    // #region Monobehaviour Methods

    void Awake()
    {
      // Runs on every Awake, before the flag check.
      AppLovin.Initialize();

      if (!_hasFinishedPreSetup)
      {
        Debug.Log("MainScene started.");
        AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();
        LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();

        assetManager.LoadAssetBundle(BundleType.PRE_SETUP_BUNDLE)
        // Load the localized strings file.
        .Then((_) => assetManager.FetchAsset<TextAsset>(BundleType.PRE_SETUP_BUNDLE, "localized_strings", true))
        // Load the global config.
        .Then((TextAsset textAsset) => assetManager.FetchAsset<TextAsset>(BundleType.PRE_SETUP_BUNDLE, "global_config"))
        .Then((TextAsset textAsset) =>
        {
          Game.instance.LoadGlobalConfig(textAsset);
          return Game.instance.LoadFameLevelsRecord(assetManager);
        })
        .Then(() =>
        {
          return Game.instance.LoadStoreRecords();
        })
        .Then(() =>
        {
          Player player = Game.GetComponent<Player>();
          player.Initialize(Game.instance.storeRecords);

          return Game.instance.LoadChefsRecord();
        })
        .Then(() => assetManager.FetchAsset<TextAsset>(BundleType.PRE_SETUP_BUNDLE, "fonts"))
        .Then((TextAsset textAsset) =>
        {
          localizationManager.Setup(textAsset);
          localizationManager.SetupFontToUse(localizationManager.currentLanguage);
          // Fonts are set for the current language before the common bundle loads.
          return assetManager.LoadAssetBundle("common_bundle");
        })
        .Then((AssetBundle assetBundle) => Game.GetComponent<TutorialManager>().LoadTutorials())
        .Then(() =>
        {
          Game.instance.SetupLoadingOverlay();
          DontDestroyOnLoad(frontCanvas);
          SceneSwitcher.SwitchToBaseScene(null, false);
          // Set last, only after every step above has succeeded.
          _hasFinishedPreSetup = true;
        })
        .Catch((Exception exception) =>
        {
          // A failure is only logged; no scene switch happens.
          Debug.LogError("An exception occured!! " + exception);
        });
      }
    }

    void Start() { }

    // #endregion

    // #region Public Methods

    public void SwitchToBaseScene()
    {
      // Prevent restarting the game
      // when the user hits return from
      // settings.
      if (!_hasFinishedPreSetup)
      {
        return;
      }

      SceneSwitcher.SwitchToBaseScene(null, true);
    }

    // #endregion
  }
}
