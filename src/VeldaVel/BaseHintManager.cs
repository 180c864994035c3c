/*
 * Shows rotating recipe hints in a thought bubble over a chef in the base scene, and sells the
 * full recipe for one gem. GenerateHint turns shuffled recipes into InventionHints with up to
 * three random ingredient IDs. Update then runs a two-phase timer: a wait phase that ends by
 * showing the next hint not yet invented, and a 10-second show phase that keeps the bubble on the
 * chef, then hides it and moves on. Tapping the bubble offers the purchase. _currentHintIndex is
 * the cursor that all of these steps share.
 */
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using Wellador;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using MiscUtils = Wellador.MiscUtils;
using Object = UnityEngine.Object;
using SceneManager = Wellador.SceneManager;
using Debug = Wellador.Debug;
using Random = UnityEngine.Random;
using UnityEngine.Events;

namespace VeldaVel
{
    public class BaseHintManager : MonoBehaviour
    {
        //inspector
        public Image thoughtBubble;
        public Image ingredient1;
        public Image ingredient2;
        public Image ingredient3;
        
        //other variables
        private const int minWaitTime = 2;
        private const int maxWaitTime = 15;
        
        private List<InventionHint> _inventionHints;
        private int _currentHintIndex;
        private float _currentTimer;
        /// <summary>
        /// This tells Update which phase _currentTimer is counting: true while waiting to show a
        /// hint, false while a hint is on screen.
        /// </summary>
        private bool _isWaiting;
        /// <summary>
        /// The position whose chef the bubble follows. It is only ever set, never cleared, so it
        /// keeps the last chef found.
        /// </summary>
        private CharacterPosition _characterPositionToFollow;            
        
        public void GenerateHint()
        {
            var player = Game.GetComponent<Player>();

            if (player.unlockedChefs.Count <= 0)
            {
                Debug.LogWarning("Cannot generate hint. No chefs");
                return;
            }
            
            
            Recipe[] recipes = null;
            Game.instance.recipeJsonRecords.GetAllRecords().MatchSome(delegate(List<Recipe> records)
            {
                // ShuffleArray works on this copied array, so the record list itself keeps its
                // order.
                recipes = (Recipe[])records.ToArray().Clone();
            });

            MiscUtils.ShuffleArray(recipes);
            
            var filteredRecipes = InventionManager.GetRecipesWithSomeIngredients(
                recipes,
                player.unlockedIngredients,
                false, false,
                3);

            if (filteredRecipes.Length <= 0)
            {
                return;
            }

            _inventionHints = new List<InventionHint>();
            foreach (var filteredRecipe in filteredRecipes)
            {
                _inventionHints.Add(new InventionHint(filteredRecipe));
            }

            // _currentHintIndex is not reset here, so StartWaitTimer and Update carry on from its
            // current value.
            StartWaitTimer();
        }
        
        void Start()
        {
            string[] fieldNames =
            {
                "thoughtBubble",
                "ingredient1",
                "ingredient2",
                "ingredient3",
            };
            
            MiscUtils.AssertIfNullFields(this, fieldNames);
            
            HideHint();
        }

        void Update()
        {            
            // The timer counts down only while BaseScene is topmost, so hints pause while another
            // scene covers it.
            if (SceneManager.GetTopmostScene() != "BaseScene")
            {
                return;
            }
            
            // A timer of 0 or less means idle: nothing was generated yet, or the hints have run
            // out.
            if(_currentTimer <= 0)
            {
                return;
            }

            _currentTimer -= Time.deltaTime;            
            if (_currentTimer <= 0)
            {
                if (_isWaiting)
                {
                    InventionHint hint = null;
                    // This skips hints whose recipe the player has already unlocked. If every
                    // remaining one is unlocked, hint becomes null with the index at the list's
                    // end. No timer is started then, so the manager stays idle.
                    while (true)
                    {
                        var player = Game.GetComponent<Player>();
                        hint = _inventionHints[_currentHintIndex];
                        if (!player.unlockedRecipes.Contains(hint.recipe.id))
                        {
                            break;
                        }

                        _currentHintIndex++;
                        if (_currentHintIndex >= _inventionHints.Count)
                        {
                            hint = null;
                            break;
                        }                        
                    }

                    if (hint != null)
                    {
                        ShowHint(hint);                    
                        // The hide timer starts now, while the sprite fetch in ShowHint may still
                        // be pending, so the 10 seconds count from the request. If the bubble
                        // never appears, the index still advances when the timer runs out.
                        StartHideTimer();
                    }
                }
                else
                {
                    HideHint();
                    
                    // After a hint was shown and hidden, the cursor moves past it. A wait timer
                    // starts only if hints remain.
                    _currentHintIndex++;
                    if (_currentHintIndex < _inventionHints.Count)
                    {
                        StartWaitTimer();
                    }
                }                
            }
            else if(!_isWaiting)
            {
                // While a hint is showing, the bubble is re-anchored every frame, so it tracks the
                // chef as the camera or the chef moves.
                UpdateThoughtBubblePosition();
            }            
        }

        private void StartWaitTimer()
        {
            // The first hint waits a fixed 2 seconds. Later ones wait 2 + Random.value * 13
            // seconds, so always between 2 and 15. For example, a Random.value of 0.5 gives 8.5
            // seconds.
            if (_currentHintIndex <= 0)
            {
                _currentTimer = minWaitTime;
            }
            else
            {
                _currentTimer = minWaitTime + (Random.value * (maxWaitTime-minWaitTime));
            }
            
            Debug.LogWarning("Wait timer is " + _currentTimer);
            _isWaiting = true;
        }

        private void StartHideTimer()
        {
            _currentTimer = 10;
            Debug.LogWarning("Hide timer is " + _currentTimer);
            _isWaiting = false;
        }

        private void ShowHint(InventionHint hint)
        {            
            //must query the ingredients as a whole otherwise
            //if at least 1 doesn't exist, all ingredients will fail to fetch
            var assetManager = Game.GetComponent<AssetBundleManager>();
            var ingredients = new List<string>();
            // Only IDs that are set are requested, so a hint with fewer than three IDs fetches
            // fewer sprites and fails the length check below, and the bubble stays hidden.
            if (hint.ingredient1Id != null)
            {
                ingredients.Add(hint.ingredient1Id);
            }
            
            if (hint.ingredient2Id != null)
            {
                ingredients.Add(hint.ingredient2Id);
            }
            
            if (hint.ingredient3Id != null)
            {
                ingredients.Add(hint.ingredient3Id);                
            }
                
            var bundlesToCheck = new[] {BundleType.INGREDIENTS_BUNDLE};
            
            assetManager.FetchAssets<Sprite>(bundlesToCheck, ingredients.ToArray(), true).Then(
                delegate(Sprite[] sprites)
                {
                    if (sprites.Length >= 3)
                    {
                        ingredient1.sprite = sprites[0];
                        ingredient2.sprite = sprites[1];
                        ingredient3.sprite = sprites[2];
                        var characterPositions = gameObject.GetComponent<BaseScene>().characterPositions;                        
                        // Up to 999 random picks look for a position that has a chef assigned. If
                        // none is found, the position from an earlier hint is kept, so the null
                        // check below stops a hint only when no chef was ever found.
                        for (int i = 999; i > 0; i--)
                        {   
                            var positionIndex = Random.Range(0, characterPositions.Count);
                            var position = gameObject.GetComponent<BaseScene>().characterPositions[positionIndex];
                            if (position.assignedChef != null)
                            {
                                _characterPositionToFollow = position;
                                break;
                            }
                        }

                        if (_characterPositionToFollow == null)
                        {
                            Debug.LogWarning("Did not able to get a valid character position!");
                            return;
                        }
                        thoughtBubble.gameObject.SetActive(true);
                        UpdateThoughtBubblePosition();                                                
                    }  
                }).Catch(delegate(Exception exception)
            {
                Debug.LogError(exception);
            });
        }

        private void HideHint()
        {
            thoughtBubble.gameObject.SetActive(false);
        }

        private void UpdateThoughtBubblePosition()
        {
            if (_characterPositionToFollow == null)
            {
                return;
            }

            // The chef's world position becomes a viewport point, running from 0 to 1 across the
            // screen. Both anchors are set to it, so the bubble sits at that point of its parent
            // rect.
            var pos = Camera.main.WorldToViewportPoint(_characterPositionToFollow.transform.position);
            var rectTransform = thoughtBubble.GetComponent<RectTransform>();
            rectTransform.anchorMin = pos;
            rectTransform.anchorMax = pos;            
        }

        public void OnThoughtBubbleClicked()
        {
            // The index is captured before it is advanced below, so a later purchase still refers
            // to the hint that was clicked.
            var hintIndex = _currentHintIndex;
            var hint = _inventionHints[hintIndex];
            var player = Game.GetComponent<Player>();
            // For a recipe already invented, only a notice is shown. The method returns before
            // hiding the bubble or moving the cursor, so the hide timer keeps running.
            if (player.unlockedRecipes.Contains(hint.recipe.id))
            {
                NotificationScene.CreateAndShow("ALREADY HAVE HINT",
                    "You have already invented this recipe.",
                    "OK");
                return;         
            }
            
            NotificationScene.CreateAndShow("REVEAL HINT?",
                "Do you want to reveal the full recipe for 1 <sprite=0>?",
                "YES",
                delegate
                {
                    SceneManager.UnloadScene("NotificationScene");
                    OnContinuePurchaseHint(hintIndex);
                },
                "NO");
            
            // The bubble is hidden and the next wait starts at once, without waiting for the
            // player's answer. With no hints left, the timer stays at 0 and Update does nothing.
            HideHint();
            _currentTimer = 0;
            _currentHintIndex++;
            if (_currentHintIndex < _inventionHints.Count)
            {
                StartWaitTimer();
            }
        }

        private void OnContinuePurchaseHint(int hintIndex)
        {
            var player = Game.GetComponent<Player>();
            // The gem check runs before the subtraction, so the count cannot drop below zero. The
            // first button of the not-enough-gems dialog goes to the item store.
            if (player.currentGemCount < 1)
            {
                var ids = new string[] { "UI_NOTIF_NOT_ENOUGH_GEMS_HEADER", "UI_NOTIF_NOT_ENOUGH_GEMS_MESSAGE", "UI_OK", "UI_CANCEL"};
                NotificationScene.LocalizeThenCreateAndShow(
                    ids, null, 
                    delegate
                    {                        
                        SceneManager.UnloadScene("NotificationScene");
                        SceneSwitcher.SwitchToItemStoreScene();
                    }
                );
                return;
            }
            
            player.currentGemCount -= 1;
            Player.Save(player);

            var ingredientNames = new List<string>();
            var hint = _inventionHints[hintIndex];
            // All five ingredient slots of the recipe are collected, not only the up to three
            // shown in the bubble.
            ingredientNames = AddToPreselectedIngredients(ingredientNames, hint, 1);
            ingredientNames = AddToPreselectedIngredients(ingredientNames, hint, 2);
            ingredientNames = AddToPreselectedIngredients(ingredientNames, hint, 3);
            ingredientNames = AddToPreselectedIngredients(ingredientNames, hint, 4);
            ingredientNames = AddToPreselectedIngredients(ingredientNames, hint, 5);
            SceneSwitcher.SwitchToInventionScene(Game.instance.recipeJsonRecords, ingredientNames);
        }

        private List<string> AddToPreselectedIngredients(List<string> preselectedIngredients, InventionHint inventionHint, int ingredientIdNumber)
        {
            var ingredientJsonRecords = Game.instance.ingredientJsonRecords;
            var ingredientId = inventionHint.recipe.GetIngredientIdByNumber(ingredientIdNumber);
            // Empty slots and IDs with no ingredient record are skipped. The same list is changed
            // in place and returned.
            if (ingredientId != null)
            {
                ingredientJsonRecords.GetRecordById(ingredientId).MatchSome(delegate(Ingredient ingredient)
                {
                    preselectedIngredients.Add(ingredient.name);
                });
            }
            
            return preselectedIngredients;
        }
    }

    /// <summary>
    /// Holds one recipe and the up to three ingredient IDs shown for it in the bubble.
    /// </summary>
    class InventionHint
    {
        public Recipe recipe;
        public string ingredient1Id;
        public string ingredient2Id;
        public string ingredient3Id;

        /// <summary>
        /// Picks up to three distinct valid ingredient numbers from 1 to 5, with up to 999 random
        /// tries. Recipes with fewer valid slots give fewer IDs, and the remaining fields stay
        /// null.
        /// </summary>
        public InventionHint(Recipe recipe)
        {
            this.recipe = recipe;
            
            var ingredientNumbers = new List<int>();
            
            //randomize the ingredient ids
            for (int i = 999; i > 0; i--)
            {   
                // A random value from 0 to 1, times 5, cut to an int, plus 1 gives a slot number.
                // For example, 0.37 gives (int)1.85 + 1 = 2.
                var ingredientNumber = (int) (Random.value * 5) + 1;
                //must not have dupes and the ingredientid must be valid
                if (!ingredientNumbers.Contains(ingredientNumber) &&
                    recipe.GetIngredientIdByNumber(ingredientNumber) != null)
                {                    
                    ingredientNumbers.Add(ingredientNumber);
                    if (ingredientNumbers.Count >= 3)
                    {
                        break;
                    }
                }
            }

            var counter = 0;
            foreach (var ingredientNumber in ingredientNumbers)
            {
                // The fields are filled in pick order, so ingredient1Id is the first random pick,
                // not the recipe's first slot.
                switch (counter)
                {
                    case 0:
                        ingredient1Id = recipe.GetIngredientIdByNumber(ingredientNumber);
                        break;
                    case 1:
                        ingredient2Id = recipe.GetIngredientIdByNumber(ingredientNumber);
                        break;
                    case 2:
                        ingredient3Id = recipe.GetIngredientIdByNumber(ingredientNumber);
                        break;
                }

                counter++;
            }
        }
    }
}
