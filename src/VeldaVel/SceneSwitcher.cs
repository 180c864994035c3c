/*
 * Opens each game scene through Wellador.SceneManager from static methods. Each method packs its
 * arguments into an anonymous object wrapped in SceneParameters and shows the loading overlay,
 * passing true or false to Show depending on the scene. Where needed, it passes bundles to load
 * and unload through CreateBundleLoadingParameter. BaseScene, MainScene, QuizListScene and
 * QuizScene use LOAD, and the rest use PUSH. SwitchToMainScene and SwitchToQuizScene also attach a
 * one-shot onFinishedLoadingScene handler that unloads bundles after the new scene has loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Wellador;

namespace VeldaVel
{
	public class SceneSwitcher : MonoBehaviour
	{
		#region OVERLAY SCENES
	    public static void SwitchToQuestsScene() {
			Game.instance.loadingOverlay.Show(false);
            Wellador.SceneManager.LoadScene("QuestsScene", null, null, Wellador.LoadSceneType.PUSH);
	    }
		#endregion

	    public static void SwitchToDailyLoginScene(int currentDayNumber, UnityAction toCallOnSceneClosed) {
		    // The anonymous object's property names come from the variable names, so renaming a
		    // parameter here renames the property the scene receives.
		    Wellador.SceneParameters sceneParameters = new Wellador.SceneParameters(new { currentDayNumber, toCallOnSceneClosed });

			Game.instance.loadingOverlay.Show(false);
            Wellador.SceneManager.LoadScene("DailyLoginScene", sceneParameters, null, Wellador.LoadSceneType.PUSH);
	    }

		public static void SwitchToQuizListScene() {
			// These three are the bundles that SwitchToMainScene unloads once MainScene has
			// loaded.
			string[] bundlesToLoad = new string[] { BundleType.QUIZ_LIST_BUNDLE, BundleType.INGREDIENTS_BUNDLE, BundleType.CHEF_ICONS_BUNDLE };
			Game.instance.loadingOverlay.Show(true);

			string topmostScene = Wellador.SceneManager.GetTopmostScene(true);
			var player = Game.GetComponent<Player>();

			string[] bundlesToUnload = null;
			// Bundles are released only when leaving BaseScene; from any other scene,
			// bundlesToUnload stays null.
			if(topmostScene == "BaseScene") {
				// we unload the base and chef poses bundles
				string themeBundle = "base_" + player.currentActiveTheme +"_bundle";
				// The theme bundle name is built as in SwitchToBaseScene, so a theme of forest
				// gives base_forest_bundle in both places.
				bundlesToUnload = new string[] { themeBundle, BundleType.CHEF_POSES_BUNDLE, BundleType.BASE_SCENE_BUNDLE};
			}
			Wellador.SceneManager.LoadScene("QuizListScene", null, CreateBundleLoadingParameter(bundlesToLoad, bundlesToUnload), Wellador.LoadSceneType.LOAD);
		}

		public static void SwitchToTutorialScene(string tutorialId, UnityAction<string> toCallOnSequenceEnded) {
			string[] bundlesToLoad = new string[] { BundleType.CHEF_POSES_BUNDLE };
			// The scene receives the tutorial id and the caller's callback, which takes a string.
			SceneParameters sceneParameters = new SceneParameters(new { tutorialId, toCallOnSequenceEnded });

			Game.instance.loadingOverlay.Show(false);
			Wellador.SceneManager.LoadScene("TutorialScene", sceneParameters, CreateBundleLoadingParameter(bundlesToLoad), Wellador.LoadSceneType.PUSH);
		}

		public static void SwitchToItemStoreScene() {
			// Both base theme bundles are loaded whatever the player's active theme is.
			string[] bundlesToLoad = new string[] { BundleType.STORE_SCENE_BUNDLE, BundleType.BASE_DEFAULT_BUNDLE, BundleType.BASE_FOREST_BUNDLE, BundleType.CHEF_POSES_BUNDLE};
			Game.instance.loadingOverlay.Show(true);

			Wellador.SceneManager.LoadScene("ItemStoreScene", null, CreateBundleLoadingParameter(bundlesToLoad), Wellador.LoadSceneType.PUSH);
		}

		public static void SwitchToOptionsScene() {
			Game.instance.loadingOverlay.Show(false);
			Wellador.SceneManager.LoadScene("OptionsScene", null, null, Wellador.LoadSceneType.PUSH);
		}

		public static void SwitchToAlbumScene(string chefToShow=null) {
			string[] bundlesToLoad = new string[] { BundleType.CHEF_POSES_BUNDLE};
			Game.instance.loadingOverlay.Show(true);
			// chefToShow is always passed, so the scene receives a null chefToShow when no chef is
			// given.
			SceneParameters sceneParameters = new SceneParameters(new { chefToShow });

			Wellador.SceneManager.LoadScene("AlbumScene", sceneParameters, CreateBundleLoadingParameter(bundlesToLoad), Wellador.LoadSceneType.PUSH);
		}

		/// <summary>
		/// Uses QueueScene rather than LoadScene. Every argument, including the optional ones at
		/// their defaults, goes into the parameters.
		/// </summary>
		public static void ShowPostcardScene(PlayerPostcard postcard, Sprite sprite, Sprite borderSprite, string chefId, int gainedFame=0, bool playConfetti=false, UnityAction toCallOnSequenceEnded=null) {
			string[] bundlesToLoad = new string[] { BundleType.CHEF_POSES_BUNDLE};
			SceneParameters sceneParameters = new SceneParameters(new { postcard, sprite, borderSprite, chefId, gainedFame, playConfetti, toCallOnSequenceEnded });

			Game.instance.loadingOverlay.Show(false);
			Wellador.SceneManager.QueueScene("PostcardScene", sceneParameters, CreateBundleLoadingParameter(bundlesToLoad), Wellador.LoadSceneType.PUSH);
		}

		public static void SwitchToChefPackingScene(UnityAction<PackedItem> tToCallOnChosenChef, PackedItem tSelectedChef=null) {
			Game.instance.loadingOverlay.Show(true);
			string[] bundlesToLoad = new string[] { BundleType.CHEF_ICONS_BUNDLE, BundleType.CHEF_POSES_BUNDLE };
			// The t-prefixed arguments are renamed to toCallOnChosenChef and selectedChef, the
			// property names the scene sees.
			SceneParameters sceneParameters = new SceneParameters(new { toCallOnChosenChef = tToCallOnChosenChef, selectedChef = tSelectedChef });

			Wellador.SceneManager.LoadScene("ChefPackingScene", sceneParameters, CreateBundleLoadingParameter(bundlesToLoad), Wellador.LoadSceneType.PUSH);
		}

		public static void SwitchToBaseScene(string departingChef=null, bool showLoadingOverlay=true) {
			var player = Game.GetComponent<Player>();
			string themeBundle = "base_" + player.currentActiveTheme +"_bundle";

			// Loads the active theme's bundle together with the chef, recipe, ingredient and
			// postcard bundles the base scene uses.
			List<string> bundlesToLoad = new List<string>(new string[] { themeBundle, BundleType.CHEF_SPINE_BUNDLE, BundleType.CHEF_ICONS_BUNDLE, BundleType.BASE_SCENE_BUNDLE, BundleType.RECIPES_BUNDLE, BundleType.INGREDIENTS_BUNDLE, BundleType.POSTCARDS_BUNDLE});
			
			// AUDIO_BGM_BUNDLE is added only while BGMManager.isSetup is false.
			if(!BGMManager.isSetup) {
				bundlesToLoad.Add(BundleType.AUDIO_BGM_BUNDLE);
			}

			SceneParameters sceneParameters = new SceneParameters(new { departingChef });
			// Passing false skips only the overlay; the scene still loads.
			if(showLoadingOverlay) {
				Game.instance.loadingOverlay.Show(true);
			}

			string topmostScene = Wellador.SceneManager.GetTopmostScene(true);

			// The quiz and dish bundles are released on every switch to BaseScene, whichever scene
			// is on top.
			string[] bundlesToUnload = new string[] {BundleType.QUIZ_SCENE_BUNDLE, BundleType.QUIZ_LIST_BUNDLE, BundleType.DISHES_BUNDLE, BundleType.QUIZ_TRIVIA_BUNDLE};

			Wellador.SceneManager.LoadScene("BaseScene", sceneParameters, CreateBundleLoadingParameter(bundlesToLoad.ToArray(), bundlesToUnload), Wellador.LoadSceneType.LOAD);
		}

		public static void SwitchToInventionScene(Wellador.JsonRecord<Recipe> recipeJsonRecords, List<string> preselectedIngredients=null, UnityAction toCallOnSceneClosed=null) {
			// No bundles are requested. preselectedIngredients and toCallOnSceneClosed may be null
			// and are passed as they are.
			SceneParameters sceneParameters = new SceneParameters(new { recipeJsonRecords, preselectedIngredients, toCallOnSceneClosed });

			Game.instance.loadingOverlay.Show(false);
			Wellador.SceneManager.LoadScene("InventionScene", sceneParameters, null, Wellador.LoadSceneType.PUSH);
		}

		public static void SwitchToIngredientsScene(Wellador.JsonRecord<Ingredient> ingredientJsonRecords) {
			// Passes the ingredient records to the scene without requesting any bundles.
			SceneParameters sceneParameters = new SceneParameters(new { ingredientJsonRecords });
			Game.instance.loadingOverlay.Show(true);

			Wellador.SceneManager.LoadScene("IngredientsScene", sceneParameters, null, Wellador.LoadSceneType.PUSH);
		}

		public static void SwitchToRecipesScene(bool tIsFromTravelModule, UnityAction<PackedItem[]> tToCallOnSceneClosed=null, PackedItem[] tSelectedRecipes=null) {
			// The t prefix is dropped in the property names: isFromTravelModule,
			// toCallOnSceneClosed and selectedRecipes.
			SceneParameters sceneParameters = new SceneParameters(new { isFromTravelModule = tIsFromTravelModule, toCallOnSceneClosed = tToCallOnSceneClosed, selectedRecipes = tSelectedRecipes });

			Game.instance.loadingOverlay.Show(true);
			Wellador.SceneManager.LoadScene("RecipesScene", sceneParameters, null, Wellador.LoadSceneType.PUSH);
		}

		public static void SwitchToPackingScene(UnityAction toCallOnSceneClosed) {
			Game.instance.loadingOverlay.Show(false);
			// The scene receives only the callback, and no bundles are requested.
			SceneParameters sceneParameters = new SceneParameters(new { toCallOnSceneClosed });

			Wellador.SceneManager.LoadScene("PackingScene", sceneParameters, null, Wellador.LoadSceneType.PUSH);
		}

		public static void SwitchToMainScene() {
			// Fetched before the handler is built so that the handler can unload bundles through
			// it after the scene changes.
			var assetManager = Game.GetComponent<Wellador.AssetBundleManager>();

			// this is executed when the mainScene has been finished loading
			System.Action onFinishedLoadingScene = null; // defined here so we can remove it from the event later
			onFinishedLoadingScene = delegate()
			{
				string [] bundlesToUnload = new string[]{ BundleType.QUIZ_LIST_BUNDLE, BundleType.CHEF_ICONS_BUNDLE, BundleType.INGREDIENTS_BUNDLE};
				foreach(string bundleName in bundlesToUnload) {
					assetManager.UnloadAssetBundle(bundleName, true);
				}

				// Detaching inside the handler limits it to the next finished load, so later scene
				// loads do not unload these bundles again.
				Wellador.SceneManager.onFinishedLoadingScene -= onFinishedLoadingScene; //removing the event
			};

			Game.instance.loadingOverlay.Show(true);

			// assets to unload when we're sure we're already at mainScene
			Wellador.SceneManager.onFinishedLoadingScene += onFinishedLoadingScene;
			// Subscribing before LoadScene means the handler is already attached even if the load
			// finishes during this call.
			Wellador.SceneManager.LoadScene("MainScene", null, null, Wellador.LoadSceneType.LOAD);
		}

		/// <summary>
		/// currentQuizType chooses the bundles and the QuizType. Only exact trivia and ingredient
		/// match, and any other string, null included, falls through to DISH with the dishes
		/// bundle.
		/// </summary>
		public static void SwitchToQuizScene(QuizSet quizSet, string quizNumberId, string currentQuizType) {
			var assetManager = Game.GetComponent<Wellador.AssetBundleManager>();
			Game.instance.loadingOverlay.Show(true);

			string[] bundlesToLoad = null;
			QuizType quizType = QuizType.TRIVIA;
			if(currentQuizType == "trivia") {
				bundlesToLoad = new string[] { BundleType.QUIZ_SCENE_BUNDLE, BundleType.QUIZ_TRIVIA_BUNDLE, BundleType.CHEF_ICONS_BUNDLE};
				quizType = QuizType.TRIVIA;
			} else
			if(currentQuizType == "ingredient") {
				bundlesToLoad = new string[] { BundleType.QUIZ_SCENE_BUNDLE, BundleType.INGREDIENTS_BUNDLE, BundleType.CHEF_ICONS_BUNDLE};
				quizType = QuizType.INGREDIENT;
			} else
			{
				bundlesToLoad = new string[] { BundleType.QUIZ_SCENE_BUNDLE, BundleType.DISHES_BUNDLE, BundleType.INGREDIENTS_BUNDLE, BundleType.CHEF_ICONS_BUNDLE};
				quizType = QuizType.DISH;
			}

			SceneParameters sceneParameters = new SceneParameters(new { quizNumberId, quizType, quizSet });
			Wellador.SceneManager.LoadScene("QuizScene", sceneParameters, CreateBundleLoadingParameter(bundlesToLoad), Wellador.LoadSceneType.LOAD);

			// this is executed when the quizScene has been finished loading
			System.Action onFinishedLoadingScene = null; // defined here so we can remove it from the event later
			// Releases the quiz list bundle once QuizScene has loaded, then detaches itself so
			// later loads do not repeat this.
			onFinishedLoadingScene = delegate() {
				assetManager.UnloadAssetBundle(BundleType.QUIZ_LIST_BUNDLE, true);
				Wellador.SceneManager.onFinishedLoadingScene -= onFinishedLoadingScene;
			};

			Wellador.SceneManager.onFinishedLoadingScene += onFinishedLoadingScene;
		}

		/// <summary>
		/// Every request goes through the AssetBundleManager on Game.instance's GameObject.
		/// bundlesToUnload defaults to null for callers that have nothing to unload.
		/// </summary>
		private static Wellador.BundleLoadingParameters CreateBundleLoadingParameter(string[] bundlesToLoad, string[] bundlesToUnload=null) {
			return new Wellador.BundleLoadingParameters(bundlesToLoad, Game.instance.gameObject.GetComponent<Wellador.AssetBundleManager>(), bundlesToUnload);
		}
	}
}
