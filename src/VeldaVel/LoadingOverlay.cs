/*
 * A loading indicator that can be shown with or without its background image. Show asks the
 * label's LocalizableText2 to refresh on every call. SetText writes the label directly, as Game
 * does with the localized loading string.
 */
using Wellador;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace VeldaVel
{
    public class LoadingOverlay : MonoBehaviour
    {
        public Image backgroundImage;
        public TMP_Text loadingLabel;

        public void Show(bool showWithBackground = true)
        {
            gameObject.SetActive(true);

            if (showWithBackground)
            {
                backgroundImage.gameObject.SetActive(true);
            }
            else
            {
                backgroundImage.gameObject.SetActive(false);
            }

            // Needs a LocalizableText2 component on the label object.
            loadingLabel.GetComponent<LocalizableText2>().UpdateText();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void SetText(string str)
        {
            loadingLabel.text = str;
        }

        void Start()
        {
            string[] requiredFieldNames = new string[] { "backgroundImage", "loadingLabel"};
            MiscUtils.AssertIfNullFields(this, requiredFieldNames);
        }
    }
}
