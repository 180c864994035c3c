/*
 * Shows a shared tooltip above this object when its Button is clicked, using the text set earlier
 * through SetTooltipText.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace VeldaVel
{
    public class ImageWithTooltip : MonoBehaviour
    {
        public Tooltip tooltip;

        private string _tooltipText;

        public void SetTooltipText(string tooltipText)
        {
            _tooltipText = tooltipText;
        }

        void Start()
        {
            Button button = gameObject.GetComponent<Button>();
            button.onClick.AddListener(OnClicked);
        }

        private void OnClicked()
        {
            tooltip.SetText(_tooltipText);

            float xPosition = transform.position.x;
            // Lifts the tooltip by three quarters of this rect's height in world units, and keeps
            // the tooltip's own z. A rect 100 units tall at lossy scale 0.5 lifts it by 37.5.
            float yPosition = transform.position.y + GetComponent<RectTransform>().rect.height * transform.lossyScale.y * 0.75f;
            float zPosition = tooltip.transform.position.z;

            tooltip.transform.position = new Vector3(xPosition, yPosition, zPosition);
            tooltip.Show(2f, 0.25f);
        }
    }
}
