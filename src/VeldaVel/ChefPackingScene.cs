/*
 * Lets the player pick a chef to pack. Start fills an inventory grid with portraits of the
 * available chefs, then loads their neutral pose sprites and shows details for the chef chosen
 * earlier, or for the first chef in the grid. Tapping an icon moves the highlight and refreshes
 * the name, title, biography and pose. Choose reports the pick through the callback from the scene
 * parameters and unloads the scene, unless one or fewer chefs are available.
 */
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Wellador;
using Debug = Wellador.Debug;

namespace VeldaVel
{
    public class ChefPackingScene : SceneComponent
    {
        public TMP_Text chefNameLabel;
        public TMP_Text chefTitleLabel;
        public TMP_Text chefDescriptionLabel;
        public Image chefPoseImage;
        public InventoryContainer inventoryContainer;
        public Tooltip tooltip;

        /// <summary>
        /// Filled only after the second fetch; UpdateDetailsSection searches it, so details are
        /// first shown after that point.
        /// </summary>
        private Sprite[] _posesSprites;
        /// <summary>
        /// The highlighted icon; null until a chef is tapped or the earlier choice is restored.
        /// </summary>
        private InventoryIcon _selectedChef;
        /// <summary>
        /// Earlier choice passed in by the caller; may be null.
        /// </summary>
        private PackedItem _selectedChefOnStart;
        private UnityAction<PackedItem> _toCallOnChosenChef;

        public override void ReceiveSceneParameters(SceneParameters sceneParameters)
        {
            _toCallOnChosenChef = GetSceneParameter<UnityAction<PackedItem>>("toCallOnChosenChef", sceneParameters, false);
            _selectedChefOnStart = GetSceneParameter<PackedItem>("selectedChef", sceneParameters, true);
        }

        // Use this for initialization
        void Start()
        {
            string[] fieldNames = { "chefNameLabel", "chefTitleLabel", "chefDescriptionLabel", "chefPoseImage", "inventoryContainer", "tooltip" };
            MiscUtils.AssertIfNullFields(this, fieldNames);

            // Wires OnSelectedChef as the handler for icon taps.
            inventoryContainer.Setup(tooltip, OnSelectedChef, null, true);

            var player = Game.GetComponent<Player>();
            var availableChefIds = player.GetAvailableChefs();
            var assetManager = Game.GetComponent<AssetBundleManager>();

            // Both arrays are indexed in the same order as availableChefIds.
            var chefIconIds = new string[availableChefIds.Length];
            var chefPoseIds = new string[availableChefIds.Length];

            var i = 0;
            foreach (var chefId in availableChefIds)
            {
                chefIconIds[i] = "chef_" + chefId + "_portrait";
                chefPoseIds[i] = SkinManager.GetPoseIdForChef(chefId, "neutral");
                i++;
            }

            InventoryIconData selectedChefIconData = null;
            var inventoryIconDataList = new System.Collections.Generic.List<InventoryIconData>();

            // Portraits load first and the grid is built; only then are the pose sprites
            // requested.
            assetManager.FetchAssets<Sprite>(BundleType.CHEF_ICONS_BUNDLE, chefIconIds).Then(sprites =>
            {
                foreach (var chefId in availableChefIds)
                {
                    Game.instance.chefRecords.GetRecordById(chefId).Match(chef =>
                        {
                            // A chef without a portrait sprite is left out of the grid.
                            var sprite = GetSpriteForChef("chef_" + chefId + "_portrait", sprites);
                            if (sprite != null)
                            {
                                var selected = false;
                                if (_selectedChefOnStart != null && _selectedChefOnStart.id == chefId)
                                {
                                    selected = true;
                                }

                                var inventoryItemData = new InventoryIconData(chef.id, chef.name, sprite, null, selected);

                                if (selected)
                                {
                                    selectedChefIconData = inventoryItemData;
                                }

                                inventoryIconDataList.Add(inventoryItemData);
                            }
                        },
                        () =>
                        {
                            Debug.LogError("Could not get the record for " + chefId);
                        });
                }

                inventoryContainer.SetInventoryIcons(inventoryIconDataList.ToArray());
                inventoryContainer.UpdateContents();

                return assetManager.FetchAssets<Sprite>(BundleType.CHEF_POSES_BUNDLE, chefPoseIds, true, true);
            }).Then(sprites =>
            {
                _posesSprites = sprites;

                // If the chef chosen earlier is no longer among the available chefs or has no
                // portrait, selectedChefIconData stays null and the first chef is shown instead.
                if (selectedChefIconData != null)
                {
                    // Keeps the restored icon, so the next tap can deselect it.
                    _selectedChef = selectedChefIconData.inventoryIconParent;
                    UpdateDetailsSection(_selectedChefOnStart.id);
                }
                else
                {
                    // With no earlier choice listed, the first chef's details are shown but that
                    // chef is not selected. Until the player taps a chef, Choose hands back the
                    // earlier choice, if any.
                    if (inventoryIconDataList.Count > 0)
                    {
                        UpdateDetailsSection(inventoryIconDataList[0].name);
                    }
                }

                Game.instance.loadingOverlay.Hide();
            }).Catch(exception =>
            {
                Debug.LogError(exception.ToString());
            });
        }

        private void OnSelectedChef(InventoryIconData inventoryIconData)
        {
            var chefId = inventoryIconData.name;
            // Only one icon is highlighted at a time.
            if (_selectedChef != null)
            {
                _selectedChef.Deselect();
            }

            var inventoryIconScript = inventoryIconData.inventoryIconParent;
            _selectedChef = inventoryIconScript;
            inventoryIconScript.Select();

            UpdateDetailsSection(chefId);
        }

        private void UpdateDetailsSection(string chefId)
        {
            // Labels change only when the pose sprite is found; otherwise the previous chef's
            // details stay on screen.
            var poseSprite = GetSpriteForChef(SkinManager.GetPoseIdForChef(chefId, "neutral"), _posesSprites);
            if (poseSprite != null)
            {
                chefPoseImage.sprite = poseSprite;

                Game.instance.chefRecords.GetRecordById(chefId).Match(chef =>
                    {
                        chefNameLabel.text = chef.name;
                        chefTitleLabel.text = chef.title;
                        chefDescriptionLabel.text = chef.biography;
                    },
                    () =>
                    {
                        Debug.LogError("Could not get the record for " + chefId);
                    });
            }
            else
            {
                Debug.LogError("Cannot get sprite for " + chefId);
            }
        }

        /// <summary>
        /// Linear search by name; returns null when no sprite matches.
        /// </summary>
        private Sprite GetSpriteForChef(string spriteName, Sprite[] sprites)
        {
            foreach (var sprite in sprites)
            {
                if (sprite.name == spriteName)
                {
                    return sprite;
                }
            }

            return null;
        }

        public void CloseScene()
        {
            Wellador.SceneManager.UnloadScene("ChefPackingScene");
        }

        public void OnChooseButtonClicked()
        {
            // With no tapped chef and no earlier choice, the button does nothing.
            if (_selectedChef == null && _selectedChefOnStart == null)
            {
                return;
            }

            // With one or fewer available chefs, a notice is shown and the scene stays open; the
            // callback is not called.
            if (Game.GetComponent<Player>().GetAvailableChefs().Length <= 1)
            {
                // Show the message.
                var textIds = new[]
                {
                    "UI_TRAVEL_CANCEL_HEADER",
                    "UI_TRAVEL_CANCEL_MESSAGE",
                    "UI_OK"
                };

                NotificationScene.LocalizeThenCreateAndShow(textIds, null);

                return;
            }

            if (_toCallOnChosenChef != null)
            {
                // A tapped chef takes precedence over the earlier choice.
                if (_selectedChef != null)
                {
                    _toCallOnChosenChef(new PackedItem(_selectedChef.inventoryIconData.name, _selectedChef.inventoryIconData.sprite));
                }
                else if (_selectedChefOnStart != null)
                {
                    _toCallOnChosenChef(_selectedChefOnStart);
                }
            }

            CloseScene();
        }
    }
}
