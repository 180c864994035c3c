/*
 * Pairs an item id with the sprite shown for it on packing buttons.
 */
using UnityEngine;

namespace VeldaVel
{
    public class PackedItem
    {
        public string id;
        public Sprite sprite;

        public PackedItem(string id, Sprite sprite)
        {
            this.id = id;
            this.sprite = sprite;
        }
    }
}
