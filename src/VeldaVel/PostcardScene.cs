/*
 * Shows a received postcard: its picture and border, its name and country from the postcard
 * records, the chef pose, the fame earned, and sparkles for aspiration postcards.
 * ReceiveSceneParameters fills the private fields and Start applies them. The chef pose loads
 * asynchronously, and only after it arrives are the fame label, the loading overlay and the
 * optional confetti and sound handled. The optional end callback runs from OnDestroy, so the
 * opener learns the sequence has ended when this scene is destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using Spine.Unity;
using Wellador;
using Debug = Wellador.Debug;

namespace VeldaVel
{
    public class PostcardScene : SceneComponent
    {
        public Image postcardBorderImage;
        public Image postcardImage;

        public Image chefImage;
        public TMP_Text postcardNameLabel;
        public TMP_Text countryLabel;
        public TMP_Text fameCountLabel;

        public SkeletonGraphic sparkleSpine1;
        public SkeletonGraphic sparkleSpine2;
        public SkeletonGraphic confetti;

        private Sprite _postcardSprite;
        private Sprite _borderSprite;
        private PlayerPostcard _postcard;
        private string _chefId;
        private bool _playConfetti;

        private UnityAction _toCallOnSequenceEnded;

        /// <summary>
        /// The postcard must be present, since Start reads its id, poseId, isAspiration and fame.
        /// </summary>
        public override void ReceiveSceneParameters(SceneParameters sceneParameters)
        {
            _postcardSprite = GetSceneParameter<Sprite>("sprite", sceneParameters);
            _borderSprite = GetSceneParameter<Sprite>("borderSprite", sceneParameters);
            _postcard = GetSceneParameter<PlayerPostcard>("postcard", sceneParameters);
            _chefId = GetSceneParameter<string>("chefId", sceneParameters);
            _playConfetti = GetSceneParameter<bool>("playConfetti", sceneParameters);

            _toCallOnSequenceEnded = GetSceneParameter<UnityAction>("toCallOnSequenceEnded", sceneParameters, true);
        }

        void Start()
        {
            var nullFieldsToCheck = new string[]{
                "postcardBorderImage",
                "postcardImage",
                "postcardNameLabel",
                "countryLabel",
                "chefImage",
                "fameCountLabel",
                "sparkleSpine1",
                "sparkleSpine2",
                "confetti"
            };
            MiscUtils.AssertIfNullFields(this, nullFieldsToCheck);

            // The postcard image is already loaded from previous scene so we can just copy it
            postcardImage.sprite = _postcardSprite;

            postcardBorderImage.sprite = _borderSprite;

            // Name and country come from Game's postcard records by id. When the id is not found,
            // the labels keep their scene text and an error is logged.
            Game.instance.postcardJsonRecords.GetRecordById(_postcard.id).Match(
            delegate(Postcard record)
            {
                postcardNameLabel.text = record.name;
                countryLabel.text = record.country;
            },
            delegate()
            {
                Debug.LogError("Cannot get the postcard " + _postcard.id);
            });

            // The sparkles are set explicitly both on and off, so their state does not depend on
            // how the scene was saved.
            if (_postcard.isAspiration)
            {
                sparkleSpine1.gameObject.SetActive(true);
                sparkleSpine2.gameObject.SetActive(true);
            }
            else
            {
                sparkleSpine1.gameObject.SetActive(false);
                sparkleSpine2.gameObject.SetActive(false);
            }

            // This chef must be fetched from the bundle
            var assetBundleManager = Game.GetComponent<AssetBundleManager>();
            // The loading overlay stays up until this pose sprite has loaded. On failure the error
            // is only logged, and the overlay is not hidden here.
            assetBundleManager.FetchAsset<Sprite>(BundleType.CHEF_POSES_BUNDLE, _postcard.poseId)
            .Then(delegate(Sprite sprite)
            {
                var fameCount = _postcard.fame;
                if (fameCount > 0)
                {
                    // TextMeshPro rich text adds inline sprite 1 at size 32 after the number, so a
                    // fame of 5 shows "5" followed by that sprite.
                    fameCountLabel.text = fameCount.ToString() + " <size=32><sprite=1>";
                    fameCountLabel.gameObject.SetActive(true);
                }
                else
                {
                    // A fame of zero or less hides the label entirely.
                    fameCountLabel.gameObject.SetActive(false);
                }

                chefImage.sprite = sprite;
                Game.instance.loadingOverlay.Hide();

                if (_playConfetti)
                {
                    confetti.gameObject.SetActive(true);
                    // Plays on track 0 without looping, so the pop happens once.
                    confetti.AnimationState.SetAnimation(0, "confetti_pop", false);

                    var sfxManager = Game.GetComponent<SfxManager>();
                    var source = Game.GetComponent<AudioSource>();
                    source.PlayOneShot(sfxManager.GetPreloadedSfx(SfxList.TREASURE_MEDIUM));
                }
            })
            .Catch(delegate(Exception exception)
            {
                Debug.LogError(exception.ToString());
            });
        }

        /// <summary>
        /// Runs the caller's callback whenever the scene is destroyed, however it was closed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_toCallOnSequenceEnded != null)
            {
                _toCallOnSequenceEnded.Invoke();
            }
        }
    }
}
