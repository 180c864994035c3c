/*
 * Displays one inventory entry and reports clicks as select or deselect requests. Setup wires the
 * callbacks and tooltip. SetInventoryIconData can then rebind the icon to new data, linking that
 * data back to this icon and copying its selected state. OnClicked never changes the state itself;
 * it only calls back.
 */
using Wellador;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace VeldaVel
{
    public class InventoryIcon : MonoBehaviour
    {
        private bool _isSelected;
        public bool isSelected { get { return _isSelected; } }

        public Image ingredientImage;
        public GameObject selectedIcon;

        private InventoryIconData _inventoryIconData;
        public InventoryIconData inventoryIconData { get { return _inventoryIconData; } }
        private UnityAction<InventoryIconData> _toCallOnIconSelected;
        private UnityAction<InventoryIconData> _toCallOnIconDeselected;
        private bool _useFlagIcon;

        public void Setup(Tooltip tooltip, UnityAction<InventoryIconData> toCallOnIconSelected, UnityAction<InventoryIconData> toCallOnIconDeselected = null, bool useFlagIcon = false)
        {
            _toCallOnIconSelected = toCallOnIconSelected;
            _toCallOnIconDeselected = toCallOnIconDeselected;
            _useFlagIcon = useFlagIcon;

            ImageWithTooltip imageWithTooltip = GetComponent<ImageWithTooltip>();
            // Needs an ImageWithTooltip on the same object, which is given the tooltip passed
            // here.
            imageWithTooltip.tooltip = tooltip;
        }

        public void SetInventoryIconData(InventoryIconData inventoryIconData)
        {
            this._inventoryIconData = inventoryIconData;
            this.ingredientImage.sprite = _inventoryIconData.sprite;
            this.ingredientImage.preserveAspect = true;

            ImageWithTooltip imageWithTooltip = GetComponent<ImageWithTooltip>();
            imageWithTooltip.SetTooltipText(inventoryIconData.tooltipString);

            inventoryIconData.SetInventoryIconParent(this);

            // The data's isSelected is only read here; Select and Deselect change this icon, not
            // the data.
            if (inventoryIconData.isSelected)
            {
                this.Select();
            }
            else
            {
                this.Deselect();
            }
        }

        public void Select()
        {
            _isSelected = true;
            if (_useFlagIcon)
            {
                selectedIcon.SetActive(true);
            }
            else if (ingredientImage != null)
            {
                // Dims the image to black at alpha 150 of 255; Deselect restores opaque white.
                // With useFlagIcon, the flag object is toggled instead.
                ingredientImage.color = new Color32(0, 0, 0, 150);
            }
        }

        public void Deselect()
        {
            _isSelected = false;

            if (_useFlagIcon)
            {
                selectedIcon.SetActive(false);
            }
            else if (ingredientImage != null)
            {
                ingredientImage.color = new Color32(255, 255, 255, 255);
            }
        }

        void Start()
        {
            string[] requiredFieldNames = new string[] { "ingredientImage", "selectedIcon" };
            MiscUtils.AssertIfNullFields(this, requiredFieldNames);
        }

        public void OnClicked()
        {
            var sfxManager = Game.GetComponent<SfxManager>();
            var audioSource = Game.GetComponent<AudioSource>();

            audioSource.PlayOneShot(sfxManager.GetPreloadedSfx(SfxList.BUTTON_CLOSE));

            if (!_isSelected)
            {
                // The selected callback is called without a null check. For an already selected
                // icon with no deselect callback, a click only plays the sound.
                _toCallOnIconSelected(this.inventoryIconData);
            }
            else if (_toCallOnIconDeselected != null)
            {
                _toCallOnIconDeselected(this.inventoryIconData);
            }
        }
    }
}
