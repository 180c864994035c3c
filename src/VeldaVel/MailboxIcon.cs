/*
 * Switches a mailbox image between full and empty sprites and shows an indicator while full. Each
 * setter returns early when already in that state, so repeated calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace VeldaVel
{
    public class MailboxIcon : MonoBehaviour
    {
        public Sprite spriteFull;
        public Sprite spriteEmpty;

        public GameObject indicatorContainer;

        /// <summary>
        /// Starts false, so a first SetToEmpty returns at once and leaves the sprite and indicator
        /// as they are in the scene.
        /// </summary>
        private bool _isFull;
        public bool isFull { get { return _isFull; } }

        public void SetToFull()
        {
            if (_isFull)
            {
                return;
            }

            _isFull = true;
            indicatorContainer.SetActive(true);
            gameObject.GetComponent<Image>().sprite = spriteFull;
        }

        public void SetToEmpty()
        {
            if (!_isFull)
            {
                return;
            }

            _isFull = false;
            indicatorContainer.SetActive(false);
            gameObject.GetComponent<Image>().sprite = spriteEmpty;
        }

        void Start()
        {
            string[] requiredFieldNames = new string[] { "spriteFull", "spriteEmpty", "indicatorContainer" };
            Wellador.MiscUtils.AssertIfNullFields(this, requiredFieldNames);
        }
    }
}
