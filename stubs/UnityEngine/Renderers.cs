// Unity stand-in: renderers, animation and cameras are not rebuilt. They keep the values set on
// them and draw nothing.
namespace UnityEngine
{
    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Animator : Behaviour
    {
        string _lastTrigger;

        public void SetTrigger(string name)
        {
            _lastTrigger = name;
        }

        public void Rebind()
        {
            _lastTrigger = null;
        }
    }

    public class Camera : Behaviour
    {
        static Camera _main;

        /// <summary>The scene's main camera: a blank one, as a scene file would hold.</summary>
        public static Camera main {
            get {
                if (_main == null) {
                    _main = Engine.MakeBlankRoot("Main Camera").GetComponent<Camera>();
                }
                return _main;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(new Vector3(position.x, position.y, 0f), new Vector3(0f, 0f, 1f));
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            return position;
        }
    }
}
