/*
 * Shows a notification with a title, a message, one or two buttons, an optional icon, a sound and
 * optional sunburst or confetti effects. Callers either pass finished text to CreateAndShow, or
 * pass localization ids to LocalizeThenCreateAndShow, which resolves them first and then calls
 * CreateAndShow. CreateAndShow packs every argument into scene parameters and queues the scene.
 * ReceiveSceneParameters copies those parameters into private fields, and Start applies them to
 * the serialized UI references. A button with no callback closes the notification itself, while a
 * button given a callback leaves closing to that callback.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using Wellador;
using Debug = Wellador.Debug;

namespace VeldaVel
{
    public class NotificationScene : SceneComponent
    {
        public TMP_Text titleLabel;
        public TMP_Text mainLabel;

        public Image iconImage;
        public Button button1;
        public Button button2;

        public GameObject sunburst;
        public GameObject confetti;

        private string _titleString;
        private string _mainString;
        private Sprite _iconSprite;

        private bool _enableSunburst;
        private bool _enableConfetti;

        private AudioClip _audioClipToPlay;

        private string _button1String;
        private string _button2String;

        private UnityAction _toCallOnButton1Clicked;
        private UnityAction _toCallOnButton2Clicked;

        /// <summary>
        /// The texts come back in the order of ids: index 0 is the title, 1 the message, 2 the
        /// first button and 3 the second. For example, three ids (a header, a message and an OK
        /// label) give texts.Length 3, so button2String stays null and Start later hides the second
        /// button. Failures of the localization promise are only logged, so no notification
        /// appears.
        /// </summary>
        public static void LocalizeThenCreateAndShow(string[] ids, LocalizationVariables[] variables = null, UnityAction tToCallOnButton1Clicked = null, UnityAction tToCallOnButton2Clicked = null, Sprite tIconSprite = null, AudioClip audioClipToPlay = null, bool enableSunburst = false, bool enableConfetti = false)
        {
            var assetManager = Game.GetComponent<AssetBundleManager>();
            var localizationManager = Game.GetComponent<LocalizationManager>();

            localizationManager.GetLocalizedTexts(ids, assetManager, variables)
            .Then(delegate(string[] texts)
            {
                string button1String = null;
                if (texts.Length >= 3)
                {
                    button1String = texts[2];
                }

                string button2String = null;
                if (texts.Length >= 4)
                {
                    button2String = texts[3];
                }

                CreateAndShow(texts[0], texts[1], button1String, tToCallOnButton1Clicked, button2String, tToCallOnButton2Clicked, tIconSprite, audioClipToPlay, enableSunburst, enableConfetti);
            })
            .Catch(delegate(Exception exception)
            {
                Debug.LogError(exception);
            });
        }

        public static void CreateAndShow(string tTitleString, string tMainString, string tButton1String, UnityAction tToCallOnButton1Clicked = null, string tButton2String = null, UnityAction tToCallOnButton2Clicked = null, Sprite tIconSprite = null, AudioClip audioClipToPlay = null, bool enableSunburst = false, bool enableConfetti = false)
        {
            // The anonymous object's property names are the keys read back in
            // ReceiveSceneParameters. Renaming a property here needs the same change there, or
            // that value will not reach the scene.
            var sceneParams = new SceneParameters(
                new
                {
                    titleString = tTitleString,
                    mainString = tMainString,
                    toCallOnButton1Clicked = tToCallOnButton1Clicked,
                    button1String = tButton1String,
                    toCallOnButton2Clicked = tToCallOnButton2Clicked,
                    button2String = tButton2String,
                    iconSprite = tIconSprite,
                    audioClipToPlay = audioClipToPlay,
                    enableSunburst = enableSunburst,
                    enableConfetti = enableConfetti
                }
            );

            // Queued with the PUSH load type under the same scene name that CloseNotificationScene
            // and callers later pass to UnloadScene.
            SceneManager.QueueScene("NotificationScene", sceneParams, null, LoadSceneType.PUSH);
        }

        /// <summary>
        /// Start reads these fields, so this must run first. The title, message and first button
        /// label are read without the trailing true argument. The icon, sound, second label, effect
        /// flags and both callbacks are read with it, and these are the values CreateAndShow lets
        /// callers leave at their defaults.
        /// </summary>
        public override void ReceiveSceneParameters(SceneParameters sceneParameters)
        {
            _titleString = GetSceneParameter<string>("titleString", sceneParameters);
            _mainString = GetSceneParameter<string>("mainString", sceneParameters);
            _iconSprite = GetSceneParameter<Sprite>("iconSprite", sceneParameters, true);
            _audioClipToPlay = GetSceneParameter<AudioClip>("audioClipToPlay", sceneParameters, true);
            _button1String = GetSceneParameter<string>("button1String", sceneParameters);
            _button2String = GetSceneParameter<string>("button2String", sceneParameters, true);
            _enableSunburst = GetSceneParameter<bool>("enableSunburst", sceneParameters, true);
            _enableConfetti = GetSceneParameter<bool>("enableConfetti", sceneParameters, true);
            _toCallOnButton1Clicked = GetSceneParameter<UnityAction>("toCallOnButton1Clicked", sceneParameters, true);
            _toCallOnButton2Clicked = GetSceneParameter<UnityAction>("toCallOnButton2Clicked", sceneParameters, true);
        }

        // Use this for initialization
        void Start()
        {
            // The serialized fields are listed by name, so renaming one of them means updating
            // this list too.
            var nullFieldsToCheck = new string[]{
                "titleLabel",
                "mainLabel",
                "iconImage",
                "button1",
                "button2",
                "sunburst",
                "confetti"
            };
            MiscUtils.AssertIfNullFields(this, nullFieldsToCheck);

            // The first button is always shown, even when its label is null. Only the second
            // button is hidden when it has no label.
            button1.GetComponentInChildren<TMP_Text>().text = _button1String;
            if (_button2String != null)
            {
                button2.GetComponentInChildren<TMP_Text>().text = _button2String;
            }
            else
            {
                button2.gameObject.SetActive(false);
            }

            // Without a callback, a button closes the notification. With one, closing is left to
            // the callback, as QuestsScene does by unloading this scene inside its own callbacks.
            if (_toCallOnButton1Clicked != null)
            {
                button1.onClick.AddListener(_toCallOnButton1Clicked);
            }
            else
            {
                button1.onClick.AddListener(CloseNotificationScene);
            }

            if (_toCallOnButton2Clicked != null)
            {
                button2.onClick.AddListener(_toCallOnButton2Clicked);
            }
            else
            {
                button2.onClick.AddListener(CloseNotificationScene);
            }

            // With an icon, GetComponent must find an Animator on iconImage, or SetTrigger is
            // called on null. With no icon, the parent of iconImage is hidden, which also hides
            // anything else under that parent.
            if (_iconSprite != null)
            {
                iconImage.sprite = _iconSprite;
                // preserveAspect keeps sprites of any shape from being stretched to fit the image
                // rect.
                iconImage.preserveAspect = true;

                var animator = iconImage.GetComponent<Animator>();
                animator.SetTrigger("EnterTrigger");
            }
            else
            {
                iconImage.transform.parent.gameObject.SetActive(false);
            }

            titleLabel.text = _titleString;
            mainLabel.text = _mainString;

            // Both effect objects are only switched on here and never switched off.
            if (_enableSunburst && sunburst != null)
            {
                sunburst.SetActive(true);
            }

            if (_enableConfetti && confetti != null)
            {
                confetti.SetActive(true);
            }

            // PlayOneShot on Game's shared AudioSource plays the clip alongside anything already
            // playing on that source.
            if (_audioClipToPlay != null)
            {
                var source = Game.GetComponent<AudioSource>();
                source.PlayOneShot(_audioClipToPlay);
            }
        }

        /// <summary>
        /// Default handler for a button given no callback. It unloads by the same name
        /// CreateAndShow queued.
        /// </summary>
        void CloseNotificationScene()
        {
            SceneManager.UnloadScene("NotificationScene");
        }

        /// <summary>
        /// Clears the listeners added in Start, including any caller callbacks, once the scene is
        /// destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            button1.onClick.RemoveAllListeners();
            button2.onClick.RemoveAllListeners();
        }
    }
}
