/*
 * Opens the options scene through SceneSwitcher when the attached Button, hooked up in Awake, is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldaVel
{
    [RequireComponent(typeof(Button))]
    public class OptionsButton : MonoBehaviour
    {
        private void Awake()
        {
            Button clickButton = gameObject.GetComponent<Button>();
            clickButton.onClick.AddListener(OnClicked);
        }

        private void OnClicked()
        {
            SceneSwitcher.SwitchToOptionsScene();
        }
    }
}
