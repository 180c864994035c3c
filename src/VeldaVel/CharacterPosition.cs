using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaVel
{
    /// <summary>
    /// A spot in the base room where one chef stands. AssignChef spawns the chef's Spine skeleton
    /// as a child, with a SkeletonAnimationFader so the chef can be faded out. A clickable chef
    /// opens the album at that chef once BaseScene enables clicking.
    /// </summary>
    public class CharacterPosition : MonoBehaviour
    {
        public bool isPlacementPriority;

        private string _assignedChef;
        private BaseScene _baseScene;
        private Button _chefButton;

        /// <summary>
        /// The id of the chef standing here, or null while the spot is free.
        /// </summary>
        public string assignedChef
        {
            get { return _assignedChef; }
        }

        public bool CanAssignChef(string chefId)
        {
            return _assignedChef == null;
        }

        /// <summary>
        /// Spawns the chef, named after chefId, at this spot. Only a clickable chef gets a button,
        /// and it stays disabled until enableClicking; the departing chef is not clickable.
        /// </summary>
        public void AssignChef(string chefId, SkeletonDataAsset skeletonDataAsset, BaseScene baseScene, bool isClickable)
        {
            _assignedChef = chefId;
            _baseScene = baseScene;

            var chefObject = new GameObject(chefId);
            chefObject.transform.SetParent(transform, false);

            var skeletonGraphic = chefObject.AddComponent<SkeletonGraphic>();
            skeletonGraphic.skeletonDataAsset = skeletonDataAsset;
            skeletonGraphic.Initialize(true);
            chefObject.AddComponent<Wellador.SkeletonAnimationFader>();

            if (isClickable)
            {
                _chefButton = chefObject.AddComponent<Button>();
                _chefButton.interactable = false;
                _chefButton.onClick.AddListener(OnChefClicked);
            }
        }

        public void enableClicking()
        {
            if (_chefButton != null)
            {
                _chefButton.interactable = true;
            }
        }

        public void disableClicking()
        {
            if (_chefButton != null)
            {
                _chefButton.interactable = false;
            }
        }

        /// <summary>
        /// Clicks count only while the base is the topmost scene, not through a pop-up on top.
        /// The base's root object carries the scene's name.
        /// </summary>
        private void OnChefClicked()
        {
            if (!_chefButton.interactable || Wellador.SceneManager.GetTopmostScene() != _baseScene.name)
            {
                return;
            }

            SceneSwitcher.SwitchToAlbumScene(_assignedChef);
        }
    }
}
