/*
 * Shows one selected ingredient's sprite in the invention scene. Clicking it hides the icon and
 * tells the scene to deselect that ingredient.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldaVel
{
    public class InventionSelectedIcon : MonoBehaviour
    {
        private Image _image;
        private InventionScene _inventionScene;
        private SelectedIngredient _selectedIngredient;

        public InventionSelectedIcon()
        { 
        }

        public void Setup(InventionScene inventionScene, SelectedIngredient selectedIngredient)
        {
            _inventionScene = inventionScene;

            // The child Image is looked up once and cached, so Setup can be called again to reuse
            // this icon for another ingredient.
            if (_image == null)
            {
                _image = GetComponentInChildren<Image>();
            }

            gameObject.SetActive(true);

            _selectedIngredient = selectedIngredient;
            _image.sprite = selectedIngredient.inventoryIconData.sprite;
        }

        public void OnClick()
        {
            gameObject.SetActive(false);
            _inventionScene.OnDeselectedIngredient(_selectedIngredient.inventoryIconData);
        }
    }
}
