// Unity stand-in: RectTransform. Every GameObject of the stand-in carries one as its transform, as
// the UI objects of the game's scenes do. Layout is not computed: the values set are kept.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }

        public Rect rect {
            get { return new Rect(0f, 0f, sizeDelta.x, sizeDelta.y); }
        }
    }
}
