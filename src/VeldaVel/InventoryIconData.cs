/*
 * Data for one inventory entry: name, sprite, tooltip text, searchable strings and selected state.
 * It also keeps a back link to the InventoryIcon that last displayed it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldaVel
{
    public class InventoryIconData
    {
        public string name;

        public Sprite sprite;
        public string[] searchableStrings;
        public bool isSelected;
        public string tooltipString;
        /// <summary>
        /// Set by InventoryIcon.SetInventoryIconData, and null until an icon shows this data.
        /// </summary>
        public InventoryIcon inventoryIconParent;

        public InventoryIconData(string name, string tooltipString, Sprite sprite, string[] searchableStrings, bool isSelected)
        {
            this.name = name;
            this.tooltipString = tooltipString;
            this.sprite = sprite;
            this.searchableStrings = searchableStrings;
            this.isSelected = isSelected;
        }

        public void SetInventoryIconParent(InventoryIcon inventoryIconParent)
        {
            this.inventoryIconParent = inventoryIconParent;
        }
    }
}
