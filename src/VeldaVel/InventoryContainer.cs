using UnityEngine;
using UnityEngine.Events;
using Wellador;

namespace VeldaVel
{
    public class InventoryContainer : MonoBehaviour
    {
        public InventoryIcon iconPrefab;

        private InventoryIconData[] _inventoryIconDataArray;
        public InventoryIconData[] inventoryIconDataArray { get { return _inventoryIconDataArray; } }

        // sometimes this container is used to hold previously selected items and newly selected items.
        // in this case, we need to reset the previously selected items by clearing the array.
        // however, if we do this, then the next time we call a new set of data, any previously
        // unselected icons will not be updated. As a result, we always store the maximum number of icons seen
        // and cycle through that.
        private int _maxIconCount;

        private UnityAction<InventoryIconData> _toCallOnIconSelected;
        private UnityAction<InventoryIconData> _toCallOnIconDeselected;
        private Tooltip _tooltip;
        private bool _useFlagIcon;

        /// <summary>
        /// Settings are kept and handed to each icon when UpdateContents first creates it; icons
        /// already created keep their earlier settings.
        /// </summary>
        public void Setup(Tooltip tooltip, UnityAction<InventoryIconData> toCallOnIconSelected, UnityAction<InventoryIconData> toCallOnIconDeselected = null, bool useFlagIcon = false)
        {
            _tooltip = tooltip;
            _toCallOnIconSelected = toCallOnIconSelected;
            _toCallOnIconDeselected = toCallOnIconDeselected;
            _useFlagIcon = useFlagIcon;
        }

        /// <summary>
        /// The count only grows. Example: showing 8 items, then 3, keeps 8 slots so slots 4 to 8
        /// are hidden rather than left stale.
        /// </summary>
        public void SetInventoryIcons(InventoryIconData[] inventoryIconData)
        {
            _inventoryIconDataArray = inventoryIconData;
            if (inventoryIconData.Length > _maxIconCount)
            {
                _maxIconCount = inventoryIconData.Length;
            }
        }

        /// <summary>
        /// SetInventoryIcons must run first, or the data array is null.
        /// </summary>
        public void UpdateContents()
        {
            for (int iconIndex = 0; iconIndex < _maxIconCount; iconIndex++)
            {
                Wellador.Debug.LogWarning("iconIndex is " + iconIndex);

                // Children are found by a 1-based name. Example: slot 0 is
                // "InventionIngredientIcon1". Renaming them would create duplicates.
                string idName = "InventionIngredientIcon" + (iconIndex + 1).ToString();

                Transform child = transform.Find(idName);
                InventoryIcon inventoryIcon = null;
                if (child == null)
                {
                    inventoryIcon = Instantiate(iconPrefab) as InventoryIcon;

                    inventoryIcon.transform.SetParent(gameObject.transform);
                    inventoryIcon.transform.localScale = new Vector3(1f, 1f, 1f);
                    inventoryIcon.gameObject.name = idName;
                    inventoryIcon.Setup(_tooltip, _toCallOnIconSelected, _toCallOnIconDeselected, _useFlagIcon);

                }
                else
                {
                    inventoryIcon = child.GetComponent<InventoryIcon>();
                }

                // Activated first so reused icons hidden by an earlier, shorter list come back;
                // slots past the data are hidden again.
                inventoryIcon.gameObject.SetActive(true);
                if (iconIndex < _inventoryIconDataArray.Length)
                {
                    var data = _inventoryIconDataArray[iconIndex];
                    inventoryIcon.SetInventoryIconData(data);
                }
                else
                {
                    inventoryIcon.gameObject.SetActive(false);
                }
            }
        }

        void Start()
        {
            string[] requiredFieldNames = new string[] { "iconPrefab" };
            MiscUtils.AssertIfNullFields(this, requiredFieldNames);
        }
    }
}
