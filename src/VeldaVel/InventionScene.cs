/*
 * Lets the player pick up to five unlocked ingredients and invent recipes containing them. Start
 * sets up the timer, container callbacks, lists and level-up handler, then FetchAndShowIngredients
 * loads sprites, ingredient records and recipe records. After that, SetupScene shows the list,
 * starts the tutorial and applies any preselected ingredients. Every selection change refreshes
 * the five slots, the capped count of possible recipes, and _recipesToInvent. With at least three
 * ingredients, that list holds the recipes containing all of them that the player has not
 * unlocked. The invent button rewards each such recipe, or flashes an X mark for one second using
 * a PromiseTimer advanced in Update.
 */
using System.Collections.Generic;
using System.Linq;
using Wellador;
using RSG;
using SafetyNet;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Debug = Wellador.Debug;

namespace VeldaVel
{
	/// <summary>
	/// Pairs the ingredient record with the icon data it was picked from. The record drives id
	/// comparisons and recipe matching; the icon data is used to find and deselect the icon.
	/// </summary>
	public class SelectedIngredient 
	{
		public InventoryIconData inventoryIconData;
		public Ingredient ingredient;
		
		public SelectedIngredient (Ingredient ingredient, InventoryIconData inventoryIconData)
		{
			this.ingredient = ingredient;
			this.inventoryIconData = inventoryIconData;
		}
	}

	public class InventionScene : SceneComponent
	{
		#region inspector properties

		/// <summary>
		/// Passed as the limit to GetPossibleRecipes and used as the label cap: any count of 100 or
		/// more is shown as "99+".
		/// </summary>
		private const int maxPossibleCountLimit = 100;

		public TMP_Text possibleCountLabel;
		public Transform ingredientsContainer;
		public InventoryIcon inventionIngredientIconPrefab;
		/// <summary>
		/// These five slots match the five-selection cap in OnSelectedIngredient.
		/// UpdateShownSelectedIngredients fills them in selection order.
		/// </summary>
		public InventionSelectedIcon selectedIngredient1;
		public InventionSelectedIcon selectedIngredient2;
		public InventionSelectedIcon selectedIngredient3;
		public InventionSelectedIcon selectedIngredient4;
		public InventionSelectedIcon selectedIngredient5;
		public SearchFilterField searchFilterField;
		public CategoryFilter categoryFilter;
		public TMP_Text xMark;
		public Tooltip tooltip;
		public InventoryContainer inventoryContainer;

		#endregion
		/// <summary>
		/// Filled from the ingredient records in FetchAndShowIngredients. Every name lookup through
		/// GetIngredientByName searches this array.
		/// </summary>
		private Ingredient[] _availableIngredients;

		/// <summary>
		/// Kept in selection order: slot i shows element i, and removal keeps the others' order.
		/// </summary>
		private List<SelectedIngredient> _selectedIngredients;
		/// <summary>
		/// Rebuilt by GetRecipesToInvent after every selection change and emptied by
		/// ClearAllSelected. OnInventButtonClicked reads it.
		/// </summary>
		private List<Recipe> _recipesToInvent;

		private Recipe[] _recipesArray;

		private UnityAction _toCallOnSceneClosed;

		private PromiseTimer _promiseTimer;
		/// <summary>
		/// The pending promise that hides the X mark. It is kept so a repeated failed invent can
		/// cancel it before starting a new one.
		/// </summary>
		private IPromise _currentTimer;

		/// <summary>
		/// Ingredient names, not ids, matched against icon names. Each is removed from the list
		/// once applied.
		/// </summary>
		private List<string> _preselectedIngredients;

		#region public methods

		/// <summary>
		/// A sixth pick is ignored. Otherwise the icon is marked selected, the ingredient is found
		/// by name and appended, and the slots, count and inventable recipes are refreshed from the
		/// new selection.
		/// </summary>
		public void OnSelectedIngredient(InventoryIconData inventoryIconData)
		{

			if (_selectedIngredients.Count >= 5)
				return;

			inventoryIconData.inventoryIconParent.Select ();

			// Icon data in this scene is built with the ingredient name, so lookup by name finds
			// the ingredient record.
			Ingredient selectedIngredient = GetIngredientByName (inventoryIconData.name);
			
			_selectedIngredients.Add (new SelectedIngredient(selectedIngredient, inventoryIconData));
			
			UpdateShownSelectedIngredients ();

			UpdatePossibleCount (InventionManager.GetPossibleRecipes (_recipesArray, ConvertSelectedIngredientsToIds(_selectedIngredients), maxPossibleCountLimit).Length);

			GetRecipesToInvent ();
		}

		/// <summary>
		/// Unknown names return early. Otherwise the icon is deselected and the first selection
		/// with the same id is removed, then the same refresh as selection runs.
		/// </summary>
		public void OnDeselectedIngredient(InventoryIconData inventoryIconData)
		{
			string name = inventoryIconData.name;
			Ingredient deselectedIngredient = GetIngredientByName (name);

			if (deselectedIngredient == null)
				return;

			// Update icon to look deselected
			InventoryIcon inventoryIcon = GetInventoryIconByName (name);
			if (inventoryIcon != null)
				inventoryIcon.Deselect ();

			// Update ingredient to remove from array
			int currentIndex = 0;
			foreach (SelectedIngredient selectedIngredient in _selectedIngredients)
			{
				if (selectedIngredient.ingredient.id == deselectedIngredient.id)
				{
					_selectedIngredients.RemoveAt (currentIndex);
					// The break is required: continuing a foreach after RemoveAt would throw
					// InvalidOperationException on the next step.
					break;
				}
				currentIndex++;
			}
			
			UpdateShownSelectedIngredients ();

			UpdatePossibleCount (InventionManager.GetPossibleRecipes (_recipesArray, ConvertSelectedIngredientsToIds(_selectedIngredients), maxPossibleCountLimit).Length);

			GetRecipesToInvent ();
		}

		/// <summary>
		/// Icons are deselected while the old list still names them, then the list is replaced. The
		/// recount then runs with no ingredients.
		/// </summary>
		public void ClearAllSelected()
		{
			foreach (SelectedIngredient selectedIngredient in _selectedIngredients)
			{
				InventoryIcon inventoryIcon = GetInventoryIconByName (selectedIngredient.inventoryIconData.name);
				if (inventoryIcon != null)
					inventoryIcon.Deselect ();
			}

			_recipesToInvent.Clear ();
			_selectedIngredients = new List<SelectedIngredient>();
			UpdateShownSelectedIngredients ();
			
			UpdatePossibleCount (InventionManager.GetPossibleRecipes (_recipesArray, ConvertSelectedIngredientsToIds(_selectedIngredients), maxPossibleCountLimit).Length);
			
			GetRecipesToInvent();
		}

		#endregion

		#region public overrides

		public override void ReceiveSceneParameters (SceneParameters sceneParameters)
		{
			// The recipe records are stored on the shared Game instance, where
			// FetchAndShowIngredients later reads them.
			Game.instance.recipeJsonRecords = GetSceneParameter<JsonRecord<Recipe>> ("recipeJsonRecords", sceneParameters, false);
			
			_toCallOnSceneClosed = GetSceneParameter<UnityAction> ("toCallOnSceneClosed", sceneParameters, true);
			_preselectedIngredients = GetSceneParameter<List<string>> ("preselectedIngredients", sceneParameters, true);
		}

		#endregion

		#region private methods

		private void Start ()
		{
			// Assert references
			string[] fieldsToCheck = new string[] { "possibleCountLabel", "ingredientsContainer", "selectedIngredient1", "selectedIngredient2", "selectedIngredient3", "selectedIngredient4", "selectedIngredient5", "searchFilterField", "categoryFilter", "inventoryContainer", "xMark", "tooltip" };
			MiscUtils.AssertIfNullFields (this, fieldsToCheck);

			_promiseTimer = new PromiseTimer ();

			inventoryContainer.Setup (tooltip, OnSelectedIngredient, OnDeselectedIngredient, false);
			
			_selectedIngredients = new List<SelectedIngredient> ();

			// Set up recipes to invent list
			_recipesToInvent = new List<Recipe> ();

			Player player = Game.GetComponent<Player> ();
			// A level-up opens the rewards scene, and closing it reloads the ingredients.
			// OnDestroy removes this handler.
			player.onLeveledUp += ShowRewardsScene;

			FetchAndShowIngredients ();
		}

		/// <summary>
		/// PromiseTimer has no clock of its own. It advances by each frame's delta, so WaitFor(1f)
		/// resolves after about one second of frames.
		/// </summary>
		private void Update()
		{
			if (_promiseTimer != null)
				_promiseTimer.Update (Time.deltaTime);
		}

		/// <summary>
		/// This runs only after FetchAndShowIngredients has set _availableIngredients and
		/// _recipesArray. Preselection comes last so it can find the icons in the container.
		/// </summary>
		private void SetupScene ()
		{
			Game.instance.loadingOverlay.Hide();

			// Update possible count
			UpdatePossibleCount (InventionManager.GetPossibleRecipes (_recipesArray, ConvertSelectedIngredientsToIds(_selectedIngredients), maxPossibleCountLimit).Length);

			// Show all ingredients
			UpdateIngredientsList (_availableIngredients, true);

			// As usual, handle first round pop-ups
			HandleTutorial ();
			
			// Pre-select
			if (_preselectedIngredients != null)
			{
				PreSelectIngredients ();
			}
		}

		private void HandleTutorial ()
		{
			TutorialManager tutorialManager = Game.GetComponent<TutorialManager> ();
			if (!tutorialManager.HasFinishedTutorial (TutorialId.INVENT_FIRST_TIME))
			{
				tutorialManager.StartTutorial (TutorialId.INVENT_FIRST_TIME);
			}
		}

		/// <summary>
		/// Returns the icon component of the first icon data with that name, or null if none
		/// matches.
		/// </summary>
		private InventoryIcon GetInventoryIconByName (string name)
		{
			foreach (InventoryIconData iconData in inventoryContainer.inventoryIconDataArray)
			{
				if (iconData.name == name)
					return iconData.inventoryIconParent;
			}
			return null;
		}

		private void PreSelectIngredients()
		{
			if (inventoryContainer.inventoryIconDataArray != null && _preselectedIngredients != null)
			{
				foreach (InventoryIconData iconData in inventoryContainer.inventoryIconDataArray)
				{
					foreach (string preselectedIngredientName in _preselectedIngredients)
					{
						// The matched name is removed, then the loop breaks, so the list being
						// enumerated is never changed mid-loop; each name is selected at most once.
						if (iconData.name == preselectedIngredientName)
						{
							OnSelectedIngredient (iconData);
							_preselectedIngredients.Remove (preselectedIngredientName);
							break;
						}

					}
				}
			}
		}

		/// <summary>
		/// Called from Start and again after the rewards scene closes. With nothing unlocked, it
		/// only hides the overlay, so SetupScene never runs.
		/// </summary>
		private void FetchAndShowIngredients()
		{
			// Get the ingredients needed to be loaded
			Player player = Game.GetComponent<Player> ();
			
			string[] availableIngredientIds = player.unlockedIngredients.ToArray();
			if (availableIngredientIds == null || availableIngredientIds.Length <= 0)
			{
				Game.instance.loadingOverlay.Hide();
				return;
			}

			// Fetch the assets via cache
			AssetBundleManager assetBundleManager = Game.GetComponent<AssetBundleManager>();
			string[] bundlesToCheck = new string[] { BundleType.INGREDIENTS_BUNDLE };
			assetBundleManager.FetchAssets<Sprite>(bundlesToCheck, availableIngredientIds)
				.Then(sprites => {

					// Set up a list of ingredient types, which will be then fed to the category filter
					List<string> ingredientTypes = new List<string>();

					// If the lookup yields nothing, the error is logged and _availableIngredients
					// keeps its earlier value.
					Option<List<Ingredient>> ingredientOptions = Game.instance.ingredientJsonRecords.GetRecordsByIds(availableIngredientIds);
					ingredientOptions.Match(tIngredientsArray => {
						_availableIngredients = tIngredientsArray.ToArray();

						foreach (Ingredient ingredient in tIngredientsArray)
						{
							foreach (string type in ingredient.ingredientTypes)
							{
								string typeModifiedCapitals = MiscUtils.CapitalizeFirstLetters(type);
								// If the ingredient type is not already added to the ingredient types array, add it
								if (!ingredientTypes.Contains(typeModifiedCapitals))
									ingredientTypes.Add(typeModifiedCapitals);
							}
						}

					}, () => { 
						Debug.LogError("Error getting the ingredientJsonRecords.");
					});
						
					// Reads the records that ReceiveSceneParameters placed on Game.instance.
					Option<List<Recipe>> recipeOptions = Game.instance.recipeJsonRecords.GetAllRecords();
					recipeOptions.Match(records => {
						_recipesArray = records.ToArray();
					}, () => { 
						Debug.LogError("Error getting the recipeJsonRecords."); 
					});

					categoryFilter.Setup (ingredientTypes.ToArray (), OnCategoryFilterButtonClicked);

					SetupScene ();
					
				})
				.Catch (exception => {
					Debug.LogError("Cannot load ingredients." + exception);
				});
		}

		private void OnCategoryFilterButtonClicked (string ingredientType)
		{
			searchFilterField.ManualSearch (ingredientType, 1f);
		}
		
		/// <summary>
		/// Produces ids in selection order, the form InventionManager.GetPossibleRecipes takes.
		/// </summary>
		private List<string> ConvertSelectedIngredientsToIds(List<SelectedIngredient> selectedIngredients)
		{
			List<string> ingredientIds = new List<string>();
			foreach (SelectedIngredient selectedIngredient in selectedIngredients)
			{
				ingredientIds.Add(selectedIngredient.ingredient.id);
			}
			return ingredientIds;
		}

		private void ShowRewardsScene(uint currentLevel)
		{
			RewardsScene.CreateAndShow(() => {
				Game.instance.loadingOverlay.Show(true);
				FetchAndShowIngredients();
			});
		}
		/// <summary>
		/// A linear search by display name, returning null when no available ingredient has that
		/// name.
		/// </summary>
		private Ingredient GetIngredientByName(string name)
		{
			foreach (Ingredient ingredient in _availableIngredients)
			{
				if (name == ingredient.name)
				{
					return ingredient;
				}
			}
			return null;
		}

		/// <summary>
		/// Used when icons are rebuilt after a search so that picked ingredients still show as
		/// selected.
		/// </summary>
		private bool IsSelectedIngredient (string ingredientId)
		{
			foreach (SelectedIngredient selectedIngredient in _selectedIngredients)
			{
				if (selectedIngredient.ingredient.id == ingredientId)
					return true;
			}
			
			return false;
		}

		/// <summary>
		/// Builds one icon entry per ingredient, with the fetched sprite and searchable strings
		/// made of the name plus the split type string. The search field is set up only on the
		/// first call, so later filtered rebuilds don't replace the list it searches.
		/// </summary>
		private void UpdateIngredientsList(Ingredient[] currentIngredients, bool initialSetup = false)
		{
			AssetBundleManager assetBundleManager = Game.GetComponent<AssetBundleManager>();
			string[] bundlesToCheck = new string[] { BundleType.INGREDIENTS_BUNDLE };

			List<InventoryIconData> inventoryIconDataList = new List<InventoryIconData> ();

			for (int i = 0; i < currentIngredients.Length; i++)
			{
				Ingredient ingredient = currentIngredients[i];
				string ingredientId = ingredient.id;

				assetBundleManager.FetchAsset<Sprite>(bundlesToCheck, ingredientId)
					.Then(sprite => {

					Game.instance.ingredientJsonRecords.GetRecordById(ingredientId)
						.Match (tIngredient => {
						string[] extraSearchableStrings = new string[] { ingredient.name };
						extraSearchableStrings = extraSearchableStrings.Concat (MiscUtils.ConvertStringToStringArray (ingredient.ingredientType)).ToArray ();

						inventoryIconDataList.Add (new InventoryIconData (ingredient.name, ingredient.name, sprite, extraSearchableStrings, IsSelectedIngredient(ingredientId)));

					}, () => {
						Debug.LogError("Cannot get record: " + ingredientId);
					});
					
				}).Catch (exception => {
					Debug.LogError (exception);
				});
			}

			inventoryContainer.SetInventoryIcons (inventoryIconDataList.ToArray ());
			inventoryContainer.UpdateContents ();

			if (initialSetup)
			{
				searchFilterField.Setup(inventoryIconDataList.ToArray(), OnFinishedSearching);
			}
		}
		
		/// <summary>
		/// Null restores all available ingredients, and an empty array shows none. Otherwise result
		/// names are mapped back to ingredients by name and the list is rebuilt from them.
		/// </summary>
		private void OnFinishedSearching (InventoryIconData[] results)
		{
			if (results == null)
			{
				// Show all
				UpdateIngredientsList (_availableIngredients);
			}
			else if (results.Length <= 0)
			{
				// Hide all
				UpdateIngredientsList (new Ingredient[0]);
			}
			else
			{
				// Show results
				Debug.LogError ("GOT RESULTS!");
				Ingredient[] resultIngredients = new Ingredient[results.Length];
				int currentIndex = 0;
				foreach (InventoryIconData result in results)
				{
					resultIngredients[currentIndex] = GetIngredientByName (result.name);
					currentIndex++;
					Debug.LogError ("ADDED");
				}
				UpdateIngredientsList(resultIngredients);
			}
		}
		
		private void UpdateShownSelectedIngredients()
		{

			// With two ingredients picked, slots 1 and 2 are set up and slots 3 to 5 are hidden.
			for (int i = 0; i < 5; i++)
			{
				InventionSelectedIcon selectedIcon = null;
				switch (i)
				{
				case 0:
					selectedIcon = selectedIngredient1;
					break;
				case 1:
					selectedIcon = selectedIngredient2;
					break;
				case 2:
					selectedIcon = selectedIngredient3;
					break;
				case 3:
					selectedIcon = selectedIngredient4;
					break;
				case 4:
					selectedIcon = selectedIngredient5;
					break;
				default:
					break;
				}

				if (i < _selectedIngredients.Count)
				{
					SelectedIngredient selectedIngredient = _selectedIngredients[i];
					selectedIcon.Setup(this, selectedIngredient);
				}
				else
				{
					selectedIcon.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// The list is cleared first, so fewer than three picks, or no recipe containing them all,
		/// leaves it empty.
		/// </summary>
		private void GetRecipesToInvent()
		{
			_recipesToInvent.Clear ();

			// Return empty
			if (_selectedIngredients.Count < 3)
				return;

			// Get the ids based on the selected ingredients
			Recipe[] startingResults = InventionManager.GetRecipesWithAllIngredients (_recipesArray, _selectedIngredients).ToArray ();

			if (startingResults.Length <= 0)
				return;
			
			// We shuffle the recipes first
			MiscUtils.ShuffleArray<Recipe>(startingResults);
			
			string output = string.Empty;
			foreach (Recipe recipe in startingResults)
			{
				output += recipe.id + "; ";
			}
			Debug.Log(output);

			// Filter out the recipes the player has unlocked
			Player player = Game.GetComponent<Player>();
			foreach (Recipe result in startingResults)
			{
				// If recipes A, B and C match and B is already unlocked, only A and C remain, in
				// shuffled order.
				if (!player.unlockedRecipes.Contains(result.id))
				{
					_recipesToInvent.Add (result);
				}
			}
		}

		/// <summary>
		/// 150 and 100 both show "99+"; 99 shows "99".
		/// </summary>
		private void UpdatePossibleCount(int count)
		{
			if (count >= maxPossibleCountLimit)
			{
				// 99+
				Debug.Log ("Limiting count " + count + " to " + maxPossibleCountLimit);
				possibleCountLabel.text = (maxPossibleCountLimit - 1).ToString() + "+";
			}
			else
			{
				possibleCountLabel.text = count.ToString();
			}
		}

		/// <summary>
		/// Each inventable recipe gives fame, is unlocked, counts toward quests and shows a
		/// notification. With none, a wrong sound plays and the X mark shows for one second.
		/// </summary>
		public void OnInventButtonClicked()
		{
			// Check if we can invent please
			if (_recipesToInvent != null && _recipesToInvent.Count > 0)
			{
				AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();
				
				QuestManager questManager = Game.GetComponent<QuestManager>();

				string[] bundlesToCheck = new string[] { BundleType.RECIPES_BUNDLE };

				// Each callback passes only its own recipe to the quest handler, so with several
				// matches every recipe counts once.
				List<Recipe> inventedRecipes = new List<Recipe>(_recipesToInvent);
				// The loop runs over a copy because ClearAllSelected, called in each callback,
				// clears _recipesToInvent. A callback running during the loop would otherwise
				// change the list being enumerated.
				foreach (Recipe recipeToInvent in inventedRecipes)
				{
					// Fetch the cached sprites and show notification
					assetManager.FetchAsset<Sprite>(bundlesToCheck, recipeToInvent.id)
						.Then(asset => {
							
							// The fame given per invented recipe comes from the global config, and
							// the same amount is shown in the notification.
							uint fameGiven = Game.instance.globalConfig.inventFame;

							// Get the rewards
							string rewardsString = "<size=32>" + fameGiven + " <size=36><sprite=1>";
							
							// Set up notification string
							string notifString = "<size=24>" + recipeToInvent.recipeName + "<size=18>";
							// The descriptive name line is added only when it is not an empty
							// string.
							if (recipeToInvent.descriptiveName != string.Empty)
								notifString += "\n" + recipeToInvent.descriptiveName;
							
							notifString += "\n\n" + rewardsString;

							// Handle the quests here
							questManager.HandleInventQuest(new Recipe[] { recipeToInvent });

							SfxManager sfxManager = Game.GetComponent<SfxManager> ();
							AudioClip sfx = sfxManager.GetPreloadedSfx (SfxList.UPGRADE);
							
							// Show the notification
							string[] stringIds = new string[] {"UI_INVENT_SUCCESS_HEADER", "UI_OK"};
							LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();
							localizationManager.GetLocalizedTexts (stringIds, assetManager)
								.Then(localized => {
									// The localized header is shown in green. Its OK button runs
									// OnInventionSuccessEnded.
									NotificationScene.CreateAndShow("<color=#008912FF>" + localized[0], notifString, localized[1], OnInventionSuccessEnded, null, null, asset, sfx, false, true);
								});

							// Give out the rewards, update the session
							Player player = Game.GetComponent<Player>();
							player.currentFameCount += fameGiven;
							player.unlockedRecipes.Add(recipeToInvent.id);
							// Player.Save returns the player instance, which is assigned back.
							player = Player.Save(player);

							// Finally ... clear the search filter and selected ones
							ClearAllSelected();

						}).Catch (exception => {
							Debug.LogError("Error loading the recipeToInvent asset. Exception: " + exception);
						});
				}
				
			}
			else
			{
				// Play the wrong sfx
				SfxManager sfxManager = Game.GetComponent<SfxManager> (); 
				AudioSource audioSource = Game.GetComponent<AudioSource> ();
				audioSource.PlayOneShot (sfxManager.GetPreloadedSfx (SfxList.WRONG));

				xMark.gameObject.SetActive(true);

				// Cancelling the pending hide makes a second failed press restart the full
				// one-second display.
				if (_currentTimer != null)
				{
					// Cancel if the same timer
					_promiseTimer.Cancel(_currentTimer);
				}

				_currentTimer = _promiseTimer.WaitFor (1f);
				_currentTimer.Then (() => {
						xMark.gameObject.SetActive(false);
					});
			}
		}

		/// <summary>
		/// Shows an interstitial ad, then closes the success notification.
		/// </summary>
		private void OnInventionSuccessEnded ()
		{
			// Show ad
			AdsManager adsManager = Game.GetComponent<AdsManager>();
			adsManager.ShowInterstitial();
			
			// Back to the main scene
			SceneManager.UnloadScene("NotificationScene");
		}

		/// <summary>
		/// The close callback runs whenever this scene is destroyed. The level-up handler is
		/// removed so later level-ups don't call ShowRewardsScene on a destroyed scene, and the
		/// player is null-checked because the component may already be gone.
		/// </summary>
		protected override void OnDestroy ()
		{
			base.OnDestroy ();

			// Invoke the callback
			if (_toCallOnSceneClosed != null)
				_toCallOnSceneClosed();

			Player player = Game.GetComponent<Player> ();
			if (player != null)
				player.onLeveledUp -= ShowRewardsScene;

		}

		#endregion
	}
}
