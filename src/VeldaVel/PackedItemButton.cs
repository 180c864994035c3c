/*
 * A slot that shows either a recipe image or, when empty, a plus sign. Setup and HideRecipeSprite
 * each enable one and disable the other.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldaVel
{
    public class PackedItemButton : MonoBehaviour
    {
        public GameObject plusSign;
        public Image itemImage;

        public void Setup(Sprite recipeSprite)
        {
            itemImage.gameObject.SetActive(true);
            itemImage.sprite = recipeSprite;
            // Keeps the sprite's proportions within the image rect.
            itemImage.preserveAspect = true;
            plusSign.SetActive(false);
        }

        public void HideRecipeSprite()
        {
            plusSign.SetActive(true);
            itemImage.gameObject.SetActive(false);
        }

        void Start()
        {
            string[] requiredFieldNames = new string[] { "plusSign", "itemImage" };
            Wellador.MiscUtils.AssertIfNullFields(this, requiredFieldNames);
        }
    }
}
