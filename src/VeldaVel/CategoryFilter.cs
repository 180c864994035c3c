/*
 * Builds a panel of category buttons from a list of names and switches it between shown and
 * hidden. Setup spawns one CategoryFilterButton per name under this object and stores a single
 * click callback. Each button calls back into ToCallOnButtonClicked, which hides the panel before
 * passing the name on. The panel starts hidden in Start, and OnTriggered flips visibility using
 * the tracked _isShown flag.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using Wellador;

namespace VeldaVel
{
    public class CategoryFilter : MonoBehaviour
    {
        public CategoryFilterButton categoryFilterButtonPrefab;

        private bool _isShown;
        private UnityAction<string> _toCallOnButtonClicked;
        /// <summary>
        /// Names that already have buttons, kept across all Setup calls; it is checked for
        /// duplicates only when ensureUnique is true.
        /// </summary>
        private List<string> _categories = new List<string>();

        /// <summary>
        /// With ensureUnique, repeated category names make only one button, kept at first
        /// occurrence, also across calls: a later call adds buttons only for new names.
        /// </summary>
        public void Setup(string[] categories, UnityAction<string> toCallOnButtonClicked, bool ensureUnique = true)
        {
            foreach (var str in categories)
            {
                if (ensureUnique && _categories.Contains(str))
                {
                    continue;
                }
                InstantiateButton(str);
                _categories.Add(str);
            }

            // The callback is replaced on every call and read at click time, so buttons from
            // earlier calls also reach the newest callback.
            _toCallOnButtonClicked = toCallOnButtonClicked;
        }

        void Start()
        {
            string[] requiredFieldNames = new string[] { "categoryFilterButtonPrefab" };
            MiscUtils.AssertIfNullFields(this, requiredFieldNames);

            Hide();
        }

        private void InstantiateButton(string str)
        {
            CategoryFilterButton button = Instantiate(categoryFilterButtonPrefab) as CategoryFilterButton;
            button.name = "FilterButton-" + str;
            button.Setup(str, ToCallOnButtonClicked);
            button.transform.SetParent(transform);
            button.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            _isShown = false;
        }

        public void Show()
        {
            gameObject.SetActive(true);
            _isShown = true;
        }

        public void ToCallOnButtonClicked(string str)
        {
            // Hiding comes first, so the panel closes even when no callback was set.
            Hide();
            Wellador.Debug.LogError("Clicked.");
            if (_toCallOnButtonClicked != null)
            {
                _toCallOnButtonClicked(str);
            }
        }

        public void OnTriggered()
        {
            if (_isShown)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }
    }
}
