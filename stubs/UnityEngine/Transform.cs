// Unity stand-in: Transform, the hierarchy and position of a GameObject. Find takes names and
// "a/b" paths and also finds inactive children; on a placeholder a missing child is made blank,
// but for the numbered slots the game creates itself.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position {
            get { return _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition); }
            set {
                if (_parent == null) {
                    localPosition = value;
                } else {
                    Vector3 scale = _parent.lossyScale;
                    Vector3 offset = value - _parent.position;
                    localPosition = new Vector3(Divide(offset.x, scale.x), Divide(offset.y, scale.y), Divide(offset.z, scale.z));
                }
            }
        }

        public Vector3 lossyScale {
            get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
        }

        /// <summary>
        /// A placeholder straight under a scene's root answers with a blank frame between them, made
        /// the first time the code asks: a scene file holds such frames, and a field's frame is
        /// never the scene itself.
        /// </summary>
        public Transform parent {
            get {
                if (_parent != null && gameObject.isPlaceholder && _parent.gameObject.isSceneRoot) {
                    GameObject frame = Placeholders.MakeChild(_parent.gameObject, gameObject.name + "Frame");
                    SetParent(frame.transform, false);
                }
                return _parent;
            }
            set { SetParent(value); }
        }

        internal Transform parentInternal { get { return _parent; } }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            if (_parent != null) {
                _parent.children.Remove(this);
            } else {
                Engine.roots.Remove(gameObject);
            }
            _parent = newParent;
            if (_parent != null) {
                _parent.children.Add(this);
            } else {
                gameObject.sceneName = Engine.activeScene;
                Engine.roots.Add(gameObject);
            }
            if (worldPositionStays) {
                position = worldPosition;
            }
            if (gameObject.activeInHierarchy) {
                Engine.Activate(gameObject);
            }
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/')) {
                Transform next = null;
                foreach (Transform child in current.children) {
                    if (child.gameObject.name == part && !child.destroyed) {
                        next = child;
                        break;
                    }
                }
                if (next == null) {
                    // A numbered name is a slot the game creates and fills itself (Postcard0,
                    // InventionIngredientIcon1): the scene holds none, so it is not made blank.
                    if (!current.gameObject.isPlaceholder || char.IsDigit(part[part.Length - 1])) {
                        return null;
                    }
                    next = Placeholders.MakeChild(current.gameObject, part).transform;
                }
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        internal void CopyValuesFrom(Transform source)
        {
            localPosition = source.localPosition;
            localScale = source.localScale;
            if (this is RectTransform rect && source is RectTransform sourceRect) {
                rect.sizeDelta = sourceRect.sizeDelta;
                rect.anchorMin = sourceRect.anchorMin;
                rect.anchorMax = sourceRect.anchorMax;
            }
        }

        static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }
    }
}
