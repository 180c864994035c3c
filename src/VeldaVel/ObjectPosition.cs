using UnityEngine;

namespace VeldaVel
{
    /// <summary>
    /// A spot in the base room that shows a recipe or ingredient picture. Both fields are set in
    /// the inspector; BaseScene fills priority spots first.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class ObjectPosition : MonoBehaviour
    {
        public bool isPlacementPriority;
        public ObjectPositionType objectPositionType;

        public void AssignSprite(Sprite sprite)
        {
            GetComponent<SpriteRenderer>().sprite = sprite;
        }
    }
}
