/*
 * Holds game-wide state on one persistent object: record tables, global config, loading overlay
 * and player save. Awake lets only the first instance survive scene loads and sets the static
 * instance. Through it, the static GetComponent lets other scripts reach components on this
 * object. Each Load method replaces a record table and returns a promise that resolves after the
 * file is read, and for most after named text fields are localized. GetCurrentDate shifts the
 * clock by a debug day offset when a DebugConfig is present.
 */
using Wellador;
using RSG;
using SimpleJSON;
using System;
using UnityEngine;

namespace VeldaVel
{
    public class Game : MonoBehaviour
    {
        public static Game instance = null;
        /// <summary>
        /// Static, so it stays true across scene loads; it marks later copies of this object as
        /// duplicates.
        /// </summary>
        private static bool _isSetup;

        public Wellador.JsonRecord<Postcard> postcardJsonRecords;
        public Wellador.JsonRecord<Ingredient> ingredientJsonRecords;
        public Wellador.JsonRecord<Recipe> recipeJsonRecords;
        public GlobalConfig globalConfig;
        public Wellador.JsonRecord<FameLevel> fameLevelRecords;
        public Wellador.JsonRecord<StoreItem> storeRecords;
        public Wellador.JsonRecord<Chef> chefRecords;
        public LoadingOverlay loadingOverlay;

        public string buildVersion = "0.1";

        /// <summary>
        /// Returns the type default, null for reference types, until Awake has set instance, so
        /// callers can get nothing back.
        /// </summary>
        public static T GetComponent<T>()
        {
            if (instance == null || instance.gameObject == null)
            {
                return default(T);
            }

            return instance.gameObject.GetComponent<T>();
        }

        public void SetupLoadingOverlay()
        {
            var localizationManager = GetComponent<LocalizationManager>();
            var assetManager = GetComponent<AssetBundleManager>();
            localizationManager.GetLocalizedText("UI_LOADING", assetManager).Then(str =>
            {
                loadingOverlay.SetText(str);
            });
        }

        void Awake()
        {
            // A second Game, such as one in a reloaded scene, is deactivated rather than
            // destroyed. It neither sets instance nor loads the player.
            if (_isSetup)
            {
                gameObject.SetActive(false);
                return;
            }
            else
            {
                DontDestroyOnLoad(gameObject);
                _isSetup = true;
            }

            string[] requiredFieldNames = new string[] { "loadingOverlay" };
            MiscUtils.AssertIfNullFields(this, requiredFieldNames);

            instance = this;
            SetupPlayer();
        }

        public void SetupPlayer()
        {
            Player player = gameObject.GetComponent<Player>();
            // Loads the existing player save, or writes a fresh one from the current Player
            // component when none exists.
            if (SaveManager.HasExistingSave(SaveList.PLAYER.ToString()))
            {
                player = Player.Load(player);
            }
            else
            {
                player = Player.Save(player);
            }

            // The overlay is also kept across scene loads, then hidden once player setup is done.
            DontDestroyOnLoad(loadingOverlay);

            loadingOverlay.Hide();
        }

        public void ClearSaves()
        {
            SaveManager.ClearSave(SaveList.PLAYER.ToString());
            SaveManager.ClearSave(SaveList.QUIZZES.ToString());

            DebugOverlay.Log("Saves has been cleared. Restart the app.", true); 
        }

        public IPromise LoadFameLevelsRecord(AssetBundleManager assetManager)
        {
            // Unlike the other loaders, this one takes the asset manager from the caller and skips
            // localization.
            fameLevelRecords = new Wellador.JsonRecord<FameLevel>();
            return fameLevelRecords.LoadAllRecordsFromFile(BundleType.PRE_SETUP_BUNDLE, "fame_levels", assetManager);
        }

        //This is meant to be loaded alongside the FameLevelsRecord
        public IPromise LoadStoreRecords()
        {
            storeRecords = new Wellador.JsonRecord<StoreItem>();
            var fieldIds = new string[] { "name", "description" };
            return LoadFromRecord(storeRecords, BundleType.PRE_SETUP_BUNDLE, "store", fieldIds);
        }

        public IPromise LoadIngredientRecord()
        {
            ingredientJsonRecords = new Wellador.JsonRecord<Ingredient>();
            var fieldIds = new string[] { "name", "description" };
            return LoadFromRecord(ingredientJsonRecords, BundleType.BASE_SCENE_BUNDLE, "ingredients", fieldIds);
        }

        public IPromise LoadRecipeRecord()
        {
            recipeJsonRecords = new Wellador.JsonRecord<Recipe>();
            var fieldIds = new string[] { "recipeName", "descriptiveName", "description" };
            return LoadFromRecord(recipeJsonRecords, BundleType.BASE_SCENE_BUNDLE, "recipes", fieldIds);
        }

        public IPromise LoadPostcardRecord()
        {
            postcardJsonRecords = new Wellador.JsonRecord<Postcard>();
            var fieldIds = new string[] { "country", "name" };
            return LoadFromRecord(postcardJsonRecords, BundleType.BASE_SCENE_BUNDLE, "postcards", fieldIds);
        }

        public IPromise LoadChefsRecord()
        {
            chefRecords = new Wellador.JsonRecord<Chef>();
            var fieldIds = new string[] { "name", "title", "biography" };
            return LoadFromRecord(chefRecords, BundleType.PRE_SETUP_BUNDLE, "chefs", fieldIds);
        }

        // loads a global point system for rewards
        public void LoadGlobalConfig(TextAsset textAsset)
        {
            JSONNode rootNode = JSON.Parse(textAsset.text);
            globalConfig = JsonUtils.SerializeJson<GlobalConfig>(rootNode);
        }

        // standard way of getting the current date
        public static DateTime GetCurrentDate()
        {
            // Local time; a DebugConfig dayOffset of 3 moves the result three days ahead, and a
            // negative offset moves it back.
            DateTime currentTime = DateTime.Now;

            // Reads instance directly, with no null check, so this relies on Awake having already
            // run.
            DebugConfig debugConfig = instance.gameObject.GetComponent<DebugConfig>();
            if (debugConfig != null)
            {
                currentTime = currentTime.AddDays(debugConfig.dayOffset);
            }

            return currentTime;
        }

        private IPromise LoadFromRecord<T>(JsonRecord<T> records, string bundleId, string fileName, string[] fieldIds)
        {
            var localizationManager = GetComponent<LocalizationManager>();
            var assetManager = GetComponent<AssetBundleManager>();
            // A separate promise wraps the chain, so a failure while reading or while localizing
            // rejects it through Catch. Success resolves it only after localization finishes.
            var promise = new Promise();

            records.LoadAllRecordsFromFile(bundleId, fileName, assetManager).Then(() =>
            {
                // Returning the localization promise makes the next Then wait for it.
                return localizationManager.LocalizeRecords(records, fieldIds, assetManager);

            }).Then(() =>
            {
                promise.Resolve();

            }).Catch((Exception exception) =>
            {
                promise.Reject(exception);
            });

            return promise;
        }
    }
}
