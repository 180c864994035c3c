/*
 * Shows every ingredient the player has unlocked as a searchable grid with a details panel for the
 * selected one. Start wires the container to OnSelectedIngredient and returns early with the
 * details hidden if nothing is unlocked. Otherwise it chains three promises: the localized header,
 * a sprite fetch for the unlocked ids, and a pass that builds one icon entry per sprite. That pass
 * also fills the details with the first match and collects distinct capitalized types for the
 * category filter. Search results come back through OnFinishedSearching, which swaps the
 * container's icons. Category buttons just run a search for the type name.
 */
using System.Collections.Generic;
using Wellador;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Debug = Wellador.Debug;

namespace VeldaVel
{
	public class IngredientsScene : SceneComponent
	{
		#region inspector properties

		public InventoryContainer inventoryContainer;
		public Tooltip tooltip;
		public TMP_Text sceneTitle;
		public TMP_Text nameLabel;
		public TMP_Text descriptionLabel;
		public Image iconImage;
		public SearchFilterField searchFilterField;
		public CategoryFilter categoryFilter;
		
		#endregion

		/// <summary>
		/// The full icon list built in Start. OnFinishedSearching restores it when a search reports
		/// no active filter (null results).
		/// </summary>
		private InventoryIconData[] _completeInventoryIconDataArray;

		#region private methods

		/// <summary>
		/// The icon data's name is used as the ingredient record id. If no record matches, an error
		/// is logged and the details panel keeps its previous content.
		/// </summary>
		private void OnSelectedIngredient(InventoryIconData inventoryIconData)
		{
			string ingredientId = inventoryIconData.name;

			Game.instance.ingredientJsonRecords.GetRecordById (ingredientId)
				.Match (ingredient => {

					UpdateShownDetails (ingredient, inventoryIconData.sprite);

			}, () => {
				Debug.LogError("Could not get the ingredient record for " + ingredientId);
			});

		}

		#endregion
		
		#region public overrides

		public override void ReceiveSceneParameters (SceneParameters sceneParameters)
		{
		}

		#endregion

		#region private methods
		

		private void Start ()
		{
			// Assert references
			string[] fieldsToCheck = new string[] { "inventoryContainer", "tooltip", "sceneTitle", "nameLabel", "descriptionLabel", "iconImage", "categoryFilter", "searchFilterField" };
			MiscUtils.AssertIfNullFields (this, fieldsToCheck);

			// The deselect callback is null because icons here only change the details panel;
			// nothing is held as a selection.
			inventoryContainer.Setup (tooltip, OnSelectedIngredient, null, false);

			AssetBundleManager assetManager =  Game.GetComponent<AssetBundleManager> ();
			LocalizationManager localizationManager = Game.GetComponent<LocalizationManager> ();

			string[] bundlesToCheck = new string[] { BundleType.INGREDIENTS_BUNDLE };
			
			Player player = Game.GetComponent<Player>();
			string[] availableIngredientIds = player.unlockedIngredients.ToArray();
			// With nothing unlocked, the name, description and icon are hidden and the grid and
			// filters are never set up. The overlay is still hidden so the scene is usable.
			if (availableIngredientIds == null || availableIngredientIds.Length <= 0)
			{
				// Turn off name, desc, icon and stuff at the top if not
				nameLabel.gameObject.SetActive(false);
				descriptionLabel.gameObject.SetActive(false);
				iconImage.gameObject.SetActive(false);
				
				Game.instance.loadingOverlay.Hide();
				return;
			}

			// Set up icon data list
			List<InventoryIconData> inventoryIconDataList = new List<InventoryIconData>();

			// Get the 'Ingredients' text + fetch the ingredients
			localizationManager.GetLocalizedText ("UI_INGREDIENTS_SCENE_HEADER", assetManager)
				.Then (sceneHeaderString => {
					
					// With header text H, 12 unlocked ids and 40 ingredient records, the title
					// becomes "H <color=#0E7EECFF>(12/40)".
					sceneTitle.text = sceneHeaderString + " <color=#0E7EECFF>" + "(" + availableIngredientIds.Length.ToString () + "/" + Game.instance.ingredientJsonRecords.GetRecordsCount() + ")";

					// Returning the fetch promise chains it, so the next Then receives the sprites
					// for the unlocked ids.
					return assetManager.FetchAssets<Sprite>(bundlesToCheck, availableIngredientIds);
			}).Then (sprites => {

				// Set up a list of ingredient types, which will be then fed to the category filter
				List<string> ingredientTypes = new List<string>();
				// Only the first sprite that has a matching record fills the details panel on
				// open.
				bool isFirstIngredient = true;
			
				foreach(Sprite sprite in sprites)
				{
					// Each sprite's name is used as the record id, so ingredient sprites must be
					// named by ingredient id.
					string ingredientId = sprite.name;
					Game.instance.ingredientJsonRecords.GetRecordById(ingredientId)
						.Match (ingredient => {

						// Set up searchable strings container
						List<string> extraSearchableStrings = new List<string>();
							
						// Add the name as a searchable item
						extraSearchableStrings.Add(ingredient.name);
							
						// Add the types too (accomodating for multiple ones, separated by commas)
						foreach (string type in ingredient.ingredientTypes)
						{
							extraSearchableStrings.Add(type);

							// Types are deduplicated after capitalization, so "fruit" and "Fruit"
							// yield one category button. The searchable strings keep the raw form.
							string typeModifiedCapitals = MiscUtils.CapitalizeFirstLetters(type);
							// If the ingredient type is not already added to the ingredient types array, add it
							if (!ingredientTypes.Contains(typeModifiedCapitals))
								ingredientTypes.Add(typeModifiedCapitals);
						}

						string output = "Searchable strings for " + ingredientId + ": ";
						foreach (string extraString in extraSearchableStrings)
						{
							output += extraString + "; ";
						}
						Debug.Log (output);

						inventoryIconDataList.Add(new InventoryIconData(ingredient.id, ingredient.name, sprite, extraSearchableStrings.ToArray(), false));

							if (isFirstIngredient)
						{
							UpdateShownDetails(ingredient, sprite);
							isFirstIngredient = false;
						}
						
					}, () => {
						Debug.LogError("Cannot get record: " + ingredientId);
					});
					
				}

				// Kept so a cleared search can restore every icon. The container and the search
				// field each receive their own array copy.
				_completeInventoryIconDataArray = inventoryIconDataList.ToArray();
				
				inventoryContainer.SetInventoryIcons (inventoryIconDataList.ToArray ());
				inventoryContainer.UpdateContents ();

				searchFilterField.Setup(inventoryIconDataList.ToArray(), OnFinishedSearching);

				categoryFilter.Setup (ingredientTypes.ToArray (), OnCategoryFilterButtonClicked);

				Game.instance.loadingOverlay.Hide ();

			}).Catch (exception => {
				// Any failure in the chain, header or sprites, still hides the overlay so the
				// scene is not left blocked.
				Debug.LogError("There was an error in IngredientScene start. " + exception);
				Game.instance.loadingOverlay.Hide ();
			});
		}

		private void OnCategoryFilterButtonClicked (string ingredientType)
		{
			searchFilterField.ManualSearch (ingredientType, 1f);
		}

		private void UpdateShownDetails (Ingredient ingredient, Sprite sprite)
		{
			nameLabel.text = ingredient.name;
			descriptionLabel.text = ingredient.description;
			iconImage.sprite = sprite;
		}


		/// <summary>
		/// Null means no filter is active, so every icon is shown. An empty array means nothing
		/// matched, so the grid is emptied.
		/// </summary>
		private void OnFinishedSearching (InventoryIconData[] results)
		{
			if (results == null)
			{
				// Show all
				inventoryContainer.SetInventoryIcons (_completeInventoryIconDataArray);
			}
			else if (results.Length <= 0)
			{
				// Hide all
				inventoryContainer.SetInventoryIcons (new InventoryIconData[0]);
			}
			else
			{
				// Show results
				inventoryContainer.SetInventoryIcons (results);
			}
			inventoryContainer.UpdateContents ();
		}


		#endregion
	}
}
