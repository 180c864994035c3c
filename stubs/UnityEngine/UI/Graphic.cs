// Unity stand-in: UnityEngine.UI.Graphic, the base of images and texts. Nothing is drawn: the
// color is kept and CrossFadeAlpha sets the alpha at once.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            Color current = color;
            color = new Color(current.r, current.g, current.b, alpha);
        }
    }
}
