/*
 * Lets the player pick a chef and up to three recipes, then sends the chef travelling. Chef and
 * recipe choices are made in other scenes reached through SceneSwitcher. Those scenes hand the
 * picks back through ToCallOnChosenChef and ToCallOnRecipeSceneClosed, which store them and
 * refresh the button icons. OnGoButtonClicked turns the stored picks into ids and asks
 * TravelManager for candidate postcards. It then rolls for one, builds a TravelingChef, starts the
 * trip and switches to the base scene.
 */
using UnityEngine;
using UnityEngine.Events;
using Wellador;
using Debug = Wellador.Debug;

namespace VeldaVel
{
    public class PackingScene : SceneComponent
    {
        public PackedItemButton recipeButton1;
        public PackedItemButton recipeButton2;
        public PackedItemButton recipeButton3;
        public PackedItemButton chefButton;

        /// <summary>
        /// Null until recipes come back from the recipe scene, and set back to null by the clear
        /// button.
        /// </summary>
        private PackedItem[] _selectedRecipes;
        /// <summary>
        /// Null means no chef is chosen, and OnGoButtonClicked refuses to start a trip in that
        /// case.
        /// </summary>
        private PackedItem _selectedChef;

        /// <summary>
        /// Optional callback supplied by whoever opened the scene, run by CloseScene.
        /// </summary>
        private UnityAction _toCallOnSceneClosed;

        public override void ReceiveSceneParameters(SceneParameters sceneParameters)
        {
            _toCallOnSceneClosed = GetSceneParameter<UnityAction>("toCallOnSceneClosed", sceneParameters, true);
        }

        // Use this for initialization
        void Start()
        {
            var nullFieldsToCheck = new string[]{
                "recipeButton1",
                "recipeButton2",
                "recipeButton3",
                "chefButton"
            };
            MiscUtils.AssertIfNullFields(this, nullFieldsToCheck);

            // The loading overlay is hidden only after the required buttons are confirmed, and
            // then the tutorial check runs.
            Game.instance.loadingOverlay.Hide();
            HandleTutorials();
        }

        /// <summary>
        /// Starts the first-travel tutorial whenever HasFinishedTutorial reports it not finished,
        /// so it can start again on later visits.
        /// </summary>
        private void HandleTutorials()
        {
            var tutorialManager = Game.GetComponent<TutorialManager>();
            if (!tutorialManager.HasFinishedTutorial(TutorialId.TRAVEL_FIRST_TIME))
            {
                tutorialManager.StartTutorial(TutorialId.TRAVEL_FIRST_TIME);

            }
        }

        /// <summary>
        /// Shows the chosen chef's sprite on chefButton, or hides the sprite when no chef is
        /// chosen.
        /// </summary>
        private void UpdateChefIcon()
        {
            if (_selectedChef == null)
            {
                chefButton.HideRecipeSprite();
            }
            else
            {
                Debug.Log("HERE");
                chefButton.Setup(_selectedChef.sprite);
            }
        }

        /// <summary>
        /// Maps slots 0 to 2 onto the three recipe buttons. A slot past the end of
        /// _selectedRecipes, or every slot when it is null, gets its sprite hidden. With two
        /// recipes, buttons 1 and 2 show them and button 3 is cleared. Recipes past the third have
        /// no button.
        /// </summary>
        private void UpdateRecipeIcons()
        {
            for (int index = 0; index < 3; ++index)
            {
                PackedItem selectedRecipe = null;
                if (_selectedRecipes != null && index < _selectedRecipes.Length)
                {
                    selectedRecipe = _selectedRecipes[index];
                }

                PackedItemButton button = null;
                switch (index)
                {
                    case 0:
                        button = recipeButton1;
                        break;
                    case 1:
                        button = recipeButton2;
                        break;
                    case 2:
                        button = recipeButton3;
                        break;
                }

                if (selectedRecipe == null)
                {
                    button.HideRecipeSprite();
                }
                else
                {
                    button.Setup(selectedRecipe.sprite);
                }
            }
        }

        /// <summary>
        /// Unloads the scene first, then runs the caller's callback.
        /// </summary>
        public void CloseScene()
        {
            SceneManager.UnloadScene("PackingScene");
            if (_toCallOnSceneClosed != null)
            {
                _toCallOnSceneClosed();
            }
        }

        public void OnRecipeButtonsClicked()
        {
            // The current selection is passed along with the callback that receives the new one.
            SceneSwitcher.SwitchToRecipesScene(true, ToCallOnRecipeSceneClosed, _selectedRecipes);
        }

        public void OnChefButtonClicked()
        {
            SceneSwitcher.SwitchToChefPackingScene(ToCallOnChosenChef, _selectedChef);
        }

        /// <summary>
        /// Clears both picks and refreshes both sets of icons so the buttons match the empty state.
        /// </summary>
        public void OnClearButtonClicked()
        {
            _selectedChef = null;
            _selectedRecipes = null;
            UpdateChefIcon();
            UpdateRecipeIcons();
        }

        public void OnGoButtonClicked()
        {
            // Check if the user has selected a chef
            if (_selectedChef == null)
            {
                // Only a title, a message and one OK label are given, so the notification shows a
                // single button that just closes it.
                string[] ids = {"UI_NO_CHEF_SELECTED_HEADER", "UI_NO_CHEF_SELECTED_MESSAGE", "UI_OK"};
                NotificationScene.LocalizeThenCreateAndShow(ids);
                return;
            }

            // If the user did not select a recipe, we pass in a null
            string[] recipeIds = null;
            // Every selected recipe id is passed, including any beyond the three shown on buttons.
            // An empty array is treated the same as no selection.
            if (_selectedRecipes != null && _selectedRecipes.Length > 0)
            {
                recipeIds = new string[_selectedRecipes.Length];

                for (int i = 0; i < _selectedRecipes.Length; ++i)
                {
                    recipeIds[i] = _selectedRecipes[i].id;
                }
            }

            Postcard selectedPostcard = null;
            // Candidates are rolled in the order TravelManager returns them, and the first success
            // wins.
            GeneratedPostcard[] generatedPostcards = TravelManager.GeneratePostcards(_selectedChef.id, recipeIds);
            foreach (GeneratedPostcard generatedPostcard in generatedPostcards)
            {
                // Random.value lies between 0 and 1, so roll runs from 0 to 100.
                float roll = Random.value * 100;

                // A success chance of zero or less is rolled as a flat 50 percent, where any roll
                // under 50 wins.
                if (generatedPostcard.successChance <= 0)
                {
                    Debug.Log(generatedPostcard.postcard.id + ": Rolled " + roll);

                    if (roll < 50.0f)
                    {
                        DebugOverlay.Log(generatedPostcard.postcard.id + ": ROLL SUCCESS!", true);
                        Debug.Log("Roll success!");

                        selectedPostcard = generatedPostcard.postcard;
                        break;
                    }
                    else
                    {
                        DebugOverlay.Log(generatedPostcard.postcard.id + ": ROLL FAILED!", true);
                    }
                }
                else
                {
                    Debug.Log(generatedPostcard.postcard.id + ": Rolled " + roll + " against " + generatedPostcard.successChance);

                    // Roll against the chance of success for a given condition
                    if (roll < generatedPostcard.successChance)
                    {
                        DebugOverlay.Log(generatedPostcard.postcard.id + ": ROLL SUCCESS!", true);
                        Debug.Log("Roll success!");

                        selectedPostcard = generatedPostcard.postcard;
                        break;
                    }
                    else
                    {
                        DebugOverlay.Log(generatedPostcard.postcard.id + ": ROLL FAILED!", true);
                    }
                }
            }

            // Grab the last postcard as a failsafe
            if (selectedPostcard == null)
            {
                selectedPostcard = generatedPostcards[generatedPostcards.Length - 1].postcard;
            }

            DebugOverlay.Log("Selected postcard: " + selectedPostcard.id, true);

            TravelingChef travelingChef = new TravelingChef(_selectedChef.id, selectedPostcard);
            // travelTime is in minutes, so 90 is also logged as 1.5 hours.
            DebugOverlay.Log("Chef " + travelingChef.chefId + " will travel for " +
                travelingChef.travelTime + "minutes (" + travelingChef.travelTime / 60.0f + "hrs); Started on " +
                travelingChef.timeStartedTravel + " will end on " + travelingChef.timeToEndTravel + "Will send postcard on " +
                travelingChef.timeToSendPostcard, true);
            
            // The trip is registered before switching to the base scene, which receives the
            // travelling chef's id.
            TravelManager.StartTravel(travelingChef);
            SceneSwitcher.SwitchToBaseScene(travelingChef.chefId);
        }

        /// <summary>
        /// Callback from the chef packing scene. It stores the pick and refreshes the chef icon,
        /// and a null pick hides the icon.
        /// </summary>
        private void ToCallOnChosenChef(PackedItem selectedChef)
        {
            Debug.Log("To Call On CHosen CHef");

            _selectedChef = selectedChef;
            UpdateChefIcon();
        }

        /// <summary>
        /// Callback from the recipe scene. It replaces the whole selection rather than merging with
        /// the old one.
        /// </summary>
        private void ToCallOnRecipeSceneClosed(PackedItem[] selectedRecipes)
        {
            Debug.Log("Selected recipes are now: " + selectedRecipes);

            _selectedRecipes = selectedRecipes;
            UpdateRecipeIcons();
        }
    }
}
