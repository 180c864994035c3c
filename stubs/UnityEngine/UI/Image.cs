// Unity stand-in: UnityEngine.UI.Image keeps its sprite; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        public bool preserveAspect { get; set; }
    }
}
