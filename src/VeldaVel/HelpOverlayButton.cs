/*
 * Shows a set of help overlay objects when the attached Button is clicked, and hides them on a
 * later mouse-button release. The click only sets a flag, and Update shows the overlay from it.
 * Because hiding sits in the else branch, the frame that shows the overlay never also hides it.
 */
using UnityEngine;
using UnityEngine.UI;

using Wellador;

namespace VeldaVel
{
    public class HelpOverlayButton : MonoBehaviour
    {
        public Transform[] overlayElements;

        private bool _isShown;
        public bool isShown { get { return _isShown; } }

        private bool _isClicked;

        void Start()
        {
            string[] requiredFieldNames = new string[] { "overlayElements" };
            MiscUtils.AssertIfNullFields(this, requiredFieldNames);

            HideHelpOverlay();

            Button clickButton = GetComponent<Button>();
            clickButton.onClick.AddListener(OnHelpButtonClicked);
        }


        void Update()
        {
            // While the overlay is shown, any left mouse-button release, including one on the help
            // button itself, hides it.
            if (!_isShown && _isClicked)
            {
                ShowHelpOverlay();
                _isClicked = false;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                HideHelpOverlay();
            }
        }

        private void OnHelpButtonClicked()
        {
            // Clicks while the overlay is open set nothing, since that release already hides it in
            // Update.
            if (!_isShown)
            {
                _isClicked = true; 
            }
        }

        private void HideHelpOverlay()
        {
            foreach (Transform overlayElement in overlayElements)
            {
                overlayElement.gameObject.SetActive(false);
            }
            _isShown = false;
        }

        private void ShowHelpOverlay()
        {
            foreach (Transform overlayElement in overlayElements)
            {
                overlayElement.gameObject.SetActive(true);
            }
            _isShown = true;
        }
    }
}
