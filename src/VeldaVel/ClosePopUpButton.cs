/*
 * Closes a pop-up by unloading the scene named in currentSceneName. This happens on a click of the
 * attached Button or when Escape is released in any frame, and both paths play the close sound
 * first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Wellador;

namespace VeldaVel
{
    [RequireComponent(typeof(Button))]
    public class ClosePopUpButton : MonoBehaviour
    {
        public string currentSceneName;
        public AudioSource audioSource;

        private void Awake()
        {
            Button clickButton = gameObject.GetComponent<Button>();
            clickButton.onClick.AddListener(OnClicked);
        }

        private void OnClicked()
        {
            ClosePopUp();
        }

        private void Update()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                ClosePopUp();
            }
        }

        private void ClosePopUp()
        {
            // With no audioSource assigned, the one on the Game object is used and kept for later
            // closes.
            if (audioSource == null)
            {
                audioSource = Game.GetComponent<AudioSource>();
            }
            var sfxManager = Game.GetComponent<SfxManager>();
            audioSource.PlayOneShot(sfxManager.GetPreloadedSfx(SfxList.BUTTON_CLOSE));
            Wellador.SceneManager.UnloadScene(currentSceneName);
        }
    }
}
