/*
 * Shows the player's unlocked recipes as a filterable icon grid with a details panel. When opened
 * from the travel module, it also lets the player pick up to three recipes and hands them back
 * through a callback. ReceiveSceneParameters must run before Start, because it supplies the travel
 * flag, the close callback and any earlier picks, and Start uses those picks to mark icons as
 * selected. Start then runs a promise chain: localized header text, recipe sprites (which build
 * the icon data, search keywords and category list), and finally ingredient sprites, which fill
 * the dictionary that UpdateShownDetails reads. Selection callbacks from the inventory container
 * keep _selectedRecipes and the details panel current, and OnPackButtonClicked passes the picks
 * out and unloads the scene.
 */
using System.Collections.Generic;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Wellador;
using Debug = Wellador.Debug;

namespace VeldaVel
{
    public class RecipesScene : SceneComponent
    {
        public InventoryContainer inventoryContainer;
        public SearchFilterField searchFilterField;
        public CategoryFilter categoryFilter;
        public TMP_Text sceneTitle;

        public TMP_Text nameLabel;
        public TMP_Text detailsLabel;
        public TMP_Text descriptionLabel;

        public Image iconImage;

        public Tooltip tooltip;

        /// <summary>
        /// Five ingredient slots. UpdateShownDetails shows or hides each slot's parent object, not
        /// the image itself, depending on whether the recipe names an ingredient for that slot.
        /// </summary>
        public Image ingredient1;
        public Image ingredient2;
        public Image ingredient3;
        public Image ingredient4;
        public Image ingredient5;

        /// <summary>
        /// Its parent object is shown only when the scene was opened from the travel module and the
        /// player has at least one unlocked recipe.
        /// </summary>
        public Button packButton;

        /// <summary>
        /// Unfiltered icon list built in Start. OnFinishedSearching restores it when a search
        /// returns null, and Start reads its first entry for the initial details.
        /// </summary>
        private InventoryIconData[] _completeInventoryIconDataArray;

        /// <summary>
        /// Ingredient sprites keyed by sprite name, which is the ingredient id. Start fills this in
        /// its last step. UpdateShownDetails indexes it directly, so every ingredient id of a shown
        /// recipe must already be a key here.
        /// </summary>
        private Dictionary<string, Sprite> _ingredientSprites;

        /// <summary>
        /// Set only by ReceiveSceneParameters. When false, picks are not recorded, deselection is
        /// ignored and the pack button is hidden.
        /// </summary>
        private bool _isFromTravelModule = false;

        /// <summary>
        /// Receives the picked recipes when the pack button is clicked. OnPackButtonClicked skips
        /// the call when this is null.
        /// </summary>
        private UnityAction<PackedItem[]> _toCallOnSceneClosed;

        /// <summary>
        /// Picked recipes stored as PackedItem (id and sprite). This list is copied from the scene
        /// parameters when they hold any picks; otherwise Start creates it empty.
        /// </summary>
        private List<PackedItem> _selectedRecipes;

        /// <summary>
        /// Inventory-container callback for choosing an icon. The cap check comes before anything
        /// else. For example, with two recipes held a select adds a third; every later select
        /// returns at once, without even refreshing the details panel.
        /// </summary>
        private void OnSelectedRecipe(
            InventoryIconData inventoryIconData)
        {
            if (_selectedRecipes.Count >= 3)
            {
                // Bail out if user is trying to select more recipes than allowed.
                return;
            }

            // Only travel mode draws the icon as selected, so plain browsing never leaves icons
            // highlighted.
            if (_isFromTravelModule)
            {
                inventoryIconData.inventoryIconParent.Select();
            }

            if (_isFromTravelModule)
            {
                // The id stored is the icon data's name, which Start fills with recipe.id;
                // OnDeselectedRecipe and the preselection check in Start both compare against
                // that id.
                _selectedRecipes.Add(new PackedItem(inventoryIconData.name, inventoryIconData.sprite));
            }

            // The details panel follows the last clicked icon in both modes.
            UpdateShownDetailWithId(inventoryIconData.inventoryIconParent);
        }

        /// <summary>
        /// Inventory-container callback for clearing an icon. Outside travel mode nothing happens
        /// at all, not even a details refresh.
        /// </summary>
        private void OnDeselectedRecipe(InventoryIconData inventoryIconData)
        {
            if (!_isFromTravelModule)
            {
                return;
            }
            inventoryIconData.inventoryIconParent.Deselect();
            // Removes only the first entry whose id matches. The break is required: without it,
            // the next step of the foreach over the modified List would throw
            // InvalidOperationException.
            foreach (var selectedRecipe in _selectedRecipes)
            {
                if (selectedRecipe.id == inventoryIconData.name)
                {
                    _selectedRecipes.Remove(selectedRecipe);
                    break;
                }
            }

            UpdateShownDetailWithId(inventoryIconData.inventoryIconParent);
        }

        /// <summary>
        /// Uses the icon's name, which is the recipe id, to look up the record. Match runs the
        /// first lambda when a record exists and the second when it does not, so an unknown id only
        /// logs an error.
        /// </summary>
        private void UpdateShownDetailWithId(InventoryIcon inventoryIcon)
        {
            string recipeId = inventoryIcon.inventoryIconData.name;
            Game.instance.recipeJsonRecords.GetRecordById(recipeId).Match(
                (Recipe recipe) =>
                {
                    UpdateShownDetails(recipe, inventoryIcon.inventoryIconData.sprite);
                },
                () =>
                {
                    Debug.LogError("Could not get the recipe record for " + recipeId);
                });

        }

		/// <summary>
		/// The parameter names must match those the opening scene passes. Earlier picks are copied
		/// into a new list only when the array is non-empty; otherwise _selectedRecipes stays null
		/// until Start creates it.
		/// </summary>
		public override void ReceiveSceneParameters(SceneParameters sceneParameters)
		{
            _isFromTravelModule = GetSceneParameter<bool>(
                "isFromTravelModule", sceneParameters, false);
            _toCallOnSceneClosed = GetSceneParameter<UnityAction<PackedItem[]>>(
                "toCallOnSceneClosed", sceneParameters, true);
            PackedItem[] selectedRecipesArray = GetSceneParameter<PackedItem[]>(
                "selectedRecipes", sceneParameters, true);
            if (selectedRecipesArray != null && selectedRecipesArray.Length > 0)
            {
                _selectedRecipes = new List<PackedItem>(selectedRecipesArray);
            }
		}

        /// <summary>
        /// Checks the inspector fields and wires the inventory container's callbacks. With at least
        /// one unlocked recipe, it then loads everything through the promise chain; the loading
        /// overlay is hidden on every exit path.
        /// </summary>
        void Start()
        {
            // Assert that the required components are not null
            string[] requiredFieldNames =
            {
                "inventoryContainer",
                "searchFilterField",
                "sceneTitle",
                "nameLabel",
                "categoryFilter",
                "detailsLabel",
                "descriptionLabel",
                "iconImage",
                "ingredient1",
                "ingredient2",
                "ingredient3",
                "ingredient4",
                "ingredient5",
                "packButton"
            };
            MiscUtils.AssertIfNullFields(this, requiredFieldNames);

            // Covers the case where no earlier picks were received, so the selection callbacks and
            // the isSelected check below always have a list to work with.
            if (_selectedRecipes == null)
            {
                _selectedRecipes = new List<PackedItem>();
            }

            bool needsToShowSelectedIcon = false;
            if (_isFromTravelModule)
            {
                needsToShowSelectedIcon = true;
            }
            // The selection callbacks are registered before any icons exist. The selected-icon
            // display is enabled exactly when the scene runs in travel mode.
            inventoryContainer.Setup(
                tooltip,
                OnSelectedRecipe,
                OnDeselectedRecipe,
                needsToShowSelectedIcon);

            Player player = Game.GetComponent<Player>();
            // These ids also serve as asset names in the recipes bundle. That is why each fetched
            // sprite's name can later be used as its recipe id.
            string[] availableRecipeIds = player.unlockedRecipes.ToArray();

            // Test presence of recipes here - clear the  ingredients
            // container if there are none present.
            if (availableRecipeIds.Length <= 0)
            {
                // Reset the details container
                UpdateShownDetails(null, null);
                // This early return happens before the pack button's visibility is set, so with no
                // recipes the button keeps whatever state the scene starts with.
                Game.instance.loadingOverlay.Hide();
                return;
            }

            if (_isFromTravelModule)
            {
                packButton.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                packButton.transform.parent.gameObject.SetActive(false);
            }

            AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();
            LocalizationManager localizationManager
                = Game.GetComponent<LocalizationManager>();

            string[] bundlesToCheck = new string[]
            {
                BundleType.RECIPES_BUNDLE
            };

            List<InventoryIconData> inventoryIconDataList
                = new List<InventoryIconData>();

            // Both this recipe and the first icon-data entry are set on the first sprite that has
            // a record, so the initial details show a matching recipe and icon.
            Recipe firstRecipe = null;

            localizationManager.GetLocalizedText(
                "UI_RECIPES_SCENE_HEADER", assetManager)
            .Then(
                (string sceneHeaderString) =>
            {
                // Appends the unlocked count over the total record count in blue. For example, 4
                // unlocked of 20 records gives the header followed by "(4/20)".
                sceneTitle.text = sceneHeaderString +
                    " <color=#0E7EECFF>(" + availableRecipeIds.Length.ToString() +
                    "/" + Game.instance.recipeJsonRecords.GetRecordsCount() + ")";
                // Returning the fetch promise makes the next Then receive the recipe sprite array.
                return assetManager.FetchAssets<Sprite>(bundlesToCheck,
                                                        availableRecipeIds,
                                                        cacheAssets: true);
            }).Then((Sprite[] sprites) =>
            {
                List<string> recipeTypes = new List<string>();
                List<string> ingredientIds = new List<string>();

                // First, set up all the recipes being shown first
                foreach (Sprite sprite in sprites)
                {
                    // A sprite whose name has no recipe record is logged and skipped, so it gets
                    // no icon and adds no ingredients or category.
                    string recipeId = sprite.name;
                    Game.instance.recipeJsonRecords.GetRecordById(recipeId).Match(
                        (Recipe recipe) =>
                        {
                            // Search keywords: the name, type, geography and five ingredient
                            // fields, plus every space-separated word of the descriptive name.
                            // These go into the icon data that is also passed to
                            // searchFilterField.Setup.
                            List<string> keywordsList = new List<string>(new string[] {
                                recipe.recipeName,
                                recipe.type,
                                recipe.geography,
                                recipe.ingredient1,
                                recipe.ingredient2,
                                recipe.ingredient3,
                                recipe.ingredient4,
                                recipe.ingredient5,
                            });

                            string[] descriptiveNameKeywords =
                                recipe.descriptiveName.Split(' ');

                            keywordsList.AddRange(descriptiveNameKeywords);

                            bool isSelected = false;
                            // An icon starts out selected when its recipe id is among the picks
                            // received through the scene parameters.
                            foreach (PackedItem selectedRecipe in _selectedRecipes)
                            {
                                if (selectedRecipe.id == recipe.id)
                                {
                                    isSelected = true;
                                    break;
                                }
                            }

                            inventoryIconDataList.Add(
                                new InventoryIconData(
                                    recipe.id,
                                    recipe.recipeName,
                                    sprite,
                                    keywordsList.ToArray(),
                                    isSelected
                                )
                            );

                            if (firstRecipe == null)
                            {
                                firstRecipe = recipe;
                            }

                            // Accummulate ingredients that need to be shown
                            // on the corresponding Ingredient Container
                            if (recipe.ingredient1 != null && recipe.ingredient1 != string.Empty)
                            {
                                ingredientIds.Add(recipe.ingredient1);
                            }
                            if (recipe.ingredient2 != null && recipe.ingredient2 != string.Empty)
                            {
                                ingredientIds.Add(recipe.ingredient2);
                            }
                            if (recipe.ingredient3 != null && recipe.ingredient3 != string.Empty)
                            {
                                ingredientIds.Add(recipe.ingredient3);
                            }
                            if (recipe.ingredient4 != null && recipe.ingredient4 != string.Empty)
                            {
                                ingredientIds.Add(recipe.ingredient4);
                            }
                            if (recipe.ingredient5 != null && recipe.ingredient5 != string.Empty)
                            {
                                ingredientIds.Add(recipe.ingredient5);
                            }

                            // Categories are removed as duplicates only after
                            // CapitalizeFirstLetters, so types that differ only in what that call
                            // normalizes become one category.
                            string recipeType = MiscUtils.CapitalizeFirstLetters(recipe.type);
                            if (!recipeTypes.Contains(recipeType))
                            {
                                recipeTypes.Add(recipeType);
                            }

                        },
                            () =>
                        {
                            Debug.LogError("Cannot get record: " + recipeId);
                        });
                }

                // SetUp the filters
                categoryFilter.Setup(recipeTypes.ToArray(),
                                     ToCallOnCategoryFilterClicked,
                                     true);

                // Separate ToArray copies go to the stored full list, the container and the search
                // field, so none of them shares an array with another.
                _completeInventoryIconDataArray = inventoryIconDataList.ToArray();
                inventoryContainer.SetInventoryIcons(inventoryIconDataList.ToArray());
                inventoryContainer.UpdateContents();
                searchFilterField.Setup(inventoryIconDataList.ToArray(),
                                        OnFinishedSearching);

                // At the moment, the ingredients of all recipes need to be
                // shown first before showing any data.
                bundlesToCheck = new string[]
                {
                    BundleType.INGREDIENTS_BUNDLE
                };
                // All ingredient sprites must be loaded before any details are shown, because
                // UpdateShownDetails indexes _ingredientSprites directly.
                return assetManager.FetchAssets<Sprite>(
                    bundlesToCheck,
                    ingredientIds.ToArray(),
                    cacheAssets: true);
            }).Then(
                (Sprite[] sprites) =>
                {
                    // For easy retrieval later when showing details
                    //  of the recipes.
                    _ingredientSprites = new Dictionary<string, Sprite>();
                    foreach (Sprite sprite in sprites)
                    {
                        // Recipes that share an ingredient cause its id to be requested more than
                        // once. The key check skips repeats, since Dictionary.Add throws on a
                        // duplicate key.
                        if (!_ingredientSprites.ContainsKey(sprite.name))
                        {
                            _ingredientSprites.Add(sprite.name, sprite);
                        }
                    }

                    // Show the details of the first recipe, if present
                    InventoryIconData firstInventoryIconData = _completeInventoryIconDataArray[0];
                    // This is the first point at which the details panel can be filled, because
                    // the ingredient sprites it needs are now in the dictionary.
                    UpdateShownDetails(firstRecipe,
                                       firstInventoryIconData.sprite);

                    Game.instance.loadingOverlay.Hide();
                }).Catch((exception) =>
                {
                    // A rejection at any step of the chain ends here. Hiding the overlay keeps the
                    // screen from staying blocked after a failed load.
                    Debug.LogError("There was an error in RecipeScene start. " + exception);
                    Game.instance.loadingOverlay.Hide();
                });
        }

        /// <summary>
        /// A null recipe hides every part of the details panel. Otherwise the method fills name,
        /// details, description, icon and the five ingredient slots from the recipe and the
        /// preloaded ingredient sprites.
        /// </summary>
        private void UpdateShownDetails(Recipe recipe, Sprite sprite)
        {
            if (recipe == null)
            {
                nameLabel.gameObject.SetActive(false);
                descriptionLabel.gameObject.SetActive(false);
                iconImage.gameObject.SetActive(false);
                detailsLabel.gameObject.SetActive(false);
                ingredient1.transform.parent.gameObject.SetActive(false);
                ingredient2.transform.parent.gameObject.SetActive(false);
                ingredient3.transform.parent.gameObject.SetActive(false);
                ingredient4.transform.parent.gameObject.SetActive(false);
                ingredient5.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                nameLabel.gameObject.SetActive(true);
                descriptionLabel.gameObject.SetActive(true);
                iconImage.gameObject.SetActive(true);
                detailsLabel.gameObject.SetActive(true);

                nameLabel.text = recipe.recipeName;
                detailsLabel.text = string.Empty;

                // The purple descriptive-name line, with its trailing newline, is written only
                // when the field is non-empty, so the blue geography-and-type line may start the
                // label.
                if (recipe.descriptiveName != string.Empty)
                {
                    detailsLabel.text += "<color=#832389FF>" +
                        recipe.descriptiveName + "\n";
                }

                detailsLabel.text += "<color=#0E7EECFF>" +
                    MiscUtils.CapitalizeFirstLetters(recipe.geography) + " l " +
                    MiscUtils.CapitalizeFirstLetters(recipe.type);

                descriptionLabel.text = recipe.description;
                iconImage.sprite = sprite;

                // Each slot is shown with its sprite only when the recipe names an ingredient for
                // it; otherwise its parent is hidden, so a recipe with two ingredients shows
                // exactly two slots.
                if (recipe.ingredient1 != null && recipe.ingredient1 != string.Empty)
                {
                    ingredient1.sprite = _ingredientSprites[recipe.ingredient1];
                    ingredient1.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    ingredient1.transform.parent.gameObject.SetActive(false);
                }

                if (recipe.ingredient2 != null && recipe.ingredient2 != string.Empty)
                {
                    ingredient2.sprite = _ingredientSprites[recipe.ingredient2];
                    ingredient2.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    ingredient2.transform.parent.gameObject.SetActive(false);
                }

                if (recipe.ingredient3 != null && recipe.ingredient3 != string.Empty)
                {
                    ingredient3.sprite = _ingredientSprites[recipe.ingredient3];
                    ingredient3.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    ingredient3.transform.parent.gameObject.SetActive(false);
                }

                if (recipe.ingredient4 != null && recipe.ingredient4 != string.Empty)
                {
                    ingredient4.sprite = _ingredientSprites[recipe.ingredient4];
                    ingredient4.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    ingredient4.transform.parent.gameObject.SetActive(false);
                }

                if (recipe.ingredient5 != null && recipe.ingredient5 != string.Empty)
                {
                    ingredient5.sprite = _ingredientSprites[recipe.ingredient5];
                    ingredient5.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    ingredient5.transform.parent.gameObject.SetActive(false);
                }
            }
        }

		/// <summary>
		/// A category click is treated as a search for the category text. Results then arrive
		/// through OnFinishedSearching like any typed search.
		/// </summary>
		private void ToCallOnCategoryFilterClicked(string category)
		{
			searchFilterField.ManualSearch(category, 1f);
		}

		private void OnFinishedSearching(InventoryIconData[] results)
		{
			// Null means no active filter and restores the full list, while an empty array means
			// nothing matched and clears the grid. UpdateContents must follow SetInventoryIcons
			// for the grid to change.
			if (results == null)
			{
				inventoryContainer.SetInventoryIcons(_completeInventoryIconDataArray);
			}
			else if (results.Length <= 0)
			{
                inventoryContainer.SetInventoryIcons(new InventoryIconData[0]);
			}
			else
			{
                inventoryContainer.SetInventoryIcons(results);
			}
			inventoryContainer.UpdateContents();
		}

        public void OnPackButtonClicked()
        {
            if (_toCallOnSceneClosed != null)
            {
                // ToArray hands the callback a copy, taken before the scene is unloaded.
                _toCallOnSceneClosed(_selectedRecipes.ToArray());
            }
            SceneManager.UnloadScene("RecipesScene");
        }

    }
}
