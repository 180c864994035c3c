using UnityEngine;

namespace VeldaVel
{
    /// <summary>
    /// A piece of furniture, or the floor, in the base room. Its GameObject is named after the
    /// furniture, and it lists the chef and picture spots that sit on it.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class BaseObject : MonoBehaviour
    {
        public CharacterPosition[] characterPositions = new CharacterPosition[0];
        public ObjectPosition[] objectPositions = new ObjectPosition[0];

        /// <summary>
        /// Shows the furniture sprite. The floor has no sprite of its own and passes null, which
        /// keeps the sprite the scene gave it.
        /// </summary>
        public void Setup(Sprite sprite)
        {
            if (sprite != null)
            {
                GetComponent<SpriteRenderer>().sprite = sprite;
            }
        }
    }
}
