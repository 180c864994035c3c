/*
 * Fills one filter button by setting its child text label to the category name. When a callback is
 * given, it also adds a click listener that plays the shared choose sound from the Game object and
 * then passes the name on.
 */
using Wellador;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

namespace VeldaVel
{
    public class CategoryFilterButton : MonoBehaviour
    {
        public void Setup(string str, UnityAction<string> toCallOnClicked)
        {
            if (toCallOnClicked != null)
            {
                Button button = gameObject.GetComponentInChildren<Button>();
                button.onClick.AddListener(() =>
                {
                    var sfxManager = Game.GetComponent<SfxManager>();
                    var audioSource = Game.GetComponent<AudioSource>();

                    audioSource.PlayOneShot(sfxManager.GetPreloadedSfx(SfxList.BUTTON_CHOOSE));

                    toCallOnClicked(str);
                });
            }

            // The label is set even when no callback is given.
            TMP_Text text = gameObject.GetComponentInChildren<TMP_Text>();
            text.text = str;
        }

        void Start()
        {
        }
    }
}
