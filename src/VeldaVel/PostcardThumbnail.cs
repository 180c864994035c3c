/*
 * A postcard thumbnail with an image, a border and one click handler; gold postcards get fixed
 * sizes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace VeldaVel
{
    public class PostcardThumbnail : MonoBehaviour
    {
        public Image postcardImage;
        public Image postcardBorder;

        public void SetOnClickListener(UnityAction toCallOnClicked)
        {
            // Clearing first leaves the new handler as the only one added from code when the
            // thumbnail is reused.
            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(toCallOnClicked);
        }

        public void SetupSprites(PostcardType postcardType, Sprite postcardSprite, Sprite borderSprite)
        {
            postcardImage.sprite = postcardSprite;
            postcardBorder.sprite = borderSprite;

            // Only GOLD sets sizes here (image 80 by 100, border 80 by 110). Other types keep
            // whatever sizes the rects already have.
            if (postcardType == PostcardType.GOLD)
            {
                postcardImage.GetComponent<RectTransform>().sizeDelta = new Vector2(80f, 100f);
                postcardBorder.GetComponent<RectTransform>().sizeDelta = new Vector2(80f, 110f);
            }
        }

        void Start()
        {
            string[] requiredFieldNames = new string[] { "postcardImage", "postcardBorder" };
            Wellador.MiscUtils.AssertIfNullFields(this, requiredFieldNames);
        }
    }
}
