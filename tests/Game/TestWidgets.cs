/*
 * Tests single UI and input components by attaching them to new objects inside a started game.
 * Each test then feeds touches, keys or mouse input and runs frames. Add makes a named object,
 * parents it when a parent is given, and returns the new component. Touch feeds one touch and runs
 * one frame, so each call is one frame of input.
 */
using Lean.Touch;
using NUnit.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Wellador;

namespace VeldaVel.Tests
{
    /// <summary>
    /// Each test starts its own game in a new save folder before it builds its widgets.
    /// </summary>
    public class TestWidgets
    {
        static T Add<T>(string name, Transform parent = null) where T : Component
        {
            var gameObject = new GameObject(name);
            // A null parent leaves the object at the root.
            gameObject.transform.SetParent(parent);
            return gameObject.AddComponent<T>();
        }

        static void Touch(TouchPhase phase, float x, float y)
        {
            Input.FeedTouches(new UnityEngine.Touch { phase = phase, position = new Vector2(x, y) });
            Engine.RunFrame();
        }

        [Test]
        public void CloseButtonAndEscapeClosePopupsAndCallBack()
        {
            GameRunner.StartToBase(GameRunner.NewSaveFolder());
            // Clicking the options button opens OptionsScene; RunUntil allows up to ten seconds
            // for it.
            Add<OptionsButton>("optionsButton").GetComponent<Button>().onClick.Invoke();
            GameRunner.RunUntil(() => GameRunner.Find("OptionsScene") != null);

            // The close button that the scene file holds answers the back key.
            Add<ClosePopUpButton>("closeButton", GameRunner.Find("OptionsScene").transform).currentSceneName = "OptionsScene";
            // The back event's listener counts how often it fires.
            int backs = 0;
            var back = Add<BackButtonHandler>("back");
            back.toCallOnBack = new UnityEvent();
            back.toCallOnBack.AddListener(() => backs++);
            // A tenth of a second runs frames for the new components before Escape arrives.
            GameRunner.RunSeconds(0.1f);
            Input.FeedKeyUp(KeyCode.Escape);
            GameRunner.RunSeconds(0.5f);
            // One Escape release closes the popup, fires the back event once and plays the close
            // sound.
            Assert.That(GameRunner.Find("OptionsScene"), Is.Null);
            Assert.That(GameRunner.Topmost(), Is.EqualTo("TutorialScene"));
            Assert.That(backs, Is.EqualTo(1));
            Assert.That(Game.GetComponent<AudioSource>().lastOneShot.name, Is.EqualTo(SfxList.BUTTON_CLOSE));
        }

        [Test]
        public void HelpOverlayShowsOnTheNextFrameAndAClickHidesIt()
        {
            GameRunner.StartToBase(GameRunner.NewSaveFolder());
            var help = GameRunner.Find("BaseScene/helpOverlayButton").GetComponent<HelpOverlayButton>();
            var element = Add<Image>("arrow", help.transform.parent);
            // The arrow starts hidden so that showing it can be seen.
            element.gameObject.SetActive(false);
            help.overlayElements = new[] { element.transform };

            help.GetComponent<Button>().onClick.Invoke();
            // The overlay does not appear in the frame of the click, only after one more frame.
            Assert.That(element.gameObject.activeSelf, Is.False);
            Engine.RunFrame();
            Assert.That(help.isShown && element.gameObject.activeSelf, Is.True);

            // A click on the button while shown is ignored; the release hides the overlay.
            help.GetComponent<Button>().onClick.Invoke();
            // The release of mouse button 0 is what hides the overlay; the extra click before it
            // changes nothing.
            Input.FeedMouseButton(0, false, Vector3.zero);
            Engine.RunFrame();
            GameRunner.RunSeconds(0.2f);
            Assert.That(help.isShown || element.gameObject.activeSelf, Is.False);
        }

        [Test]
        public void IngredientIconShowsItsTooltipAboveItForTwoSeconds()
        {
            GameRunner.StartToBase(GameRunner.NewSaveFolder());
            var tooltip = Add<Image>("tooltip").gameObject.AddComponent<Tooltip>();
            var label = Add<TextMeshProUGUI>("label", tooltip.transform);
            // The tooltip's z of 5 is kept when it moves; only x and y follow the icon.
            tooltip.transform.position = new Vector3(0f, 0f, 5f);
            var icon = Add<Button>("ingrIcon1");
            icon.transform.position = new Vector3(10f, 20f, 0f);
            icon.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
            ((RectTransform)icon.transform).sizeDelta = new Vector2(100f, 100f);
            var imageWithTooltip = icon.gameObject.AddComponent<ImageWithTooltip>();
            imageWithTooltip.tooltip = tooltip;
            imageWithTooltip.SetTooltipText("Cheese");
            Engine.RunFrame();
            // Before any click the label is fully transparent.
            Assert.That(label.color.a, Is.EqualTo(0f));

            icon.onClick.Invoke();
            Assert.That(label.text, Is.EqualTo("Cheese"));
            Assert.That(tooltip.transform.position, Is.EqualTo(new Vector3(10f, 57.5f, 5f)));
            Assert.That(tooltip.GetComponent<Image>().color.a, Is.EqualTo(1f));
            GameRunner.RunSeconds(1.9f);
            Assert.That(label.color.a, Is.EqualTo(1f));
            // Visible at 1.9 s and hidden by 2.1 s, so the tooltip lasts two seconds.
            GameRunner.RunSeconds(0.2f);
            Assert.That(label.color.a, Is.EqualTo(0f));
            Assert.That(tooltip.GetComponent<Image>().color.a, Is.EqualTo(0f));
        }

        [Test]
        public void InputManagerReportsTheFirstTouchAndItsReleaseWithDurationAndDistance()
        {
            GameRunner.StartToBase(GameRunner.NewSaveFolder());
            var input = Add<InputManager>("input");
            var detector = input.gameObject.AddComponent<ColliderTouchDetector>();
            detector.Setup(input);
            int presses = 0, releases = 0;
            input.onFirstTouchPressed += () => presses++;
            input.onRemainingTouchReleased += () => releases++;
            Engine.RunFrame();

            // Two Began touches in separate frames count as a single press, the first.
            Touch(TouchPhase.Began, 10f, 10f);
            Touch(TouchPhase.Began, 50f, 50f);
            GameRunner.RunSeconds(1f);
            // Ending at 13,14 after starting at 10,10 gives a distance of 5 (3 by 4). The Ended
            // touch at 60,60 adds no release.
            Touch(TouchPhase.Ended, 13f, 14f);
            Touch(TouchPhase.Ended, 60f, 60f);
            Assert.That(presses, Is.EqualTo(1));
            Assert.That(releases, Is.EqualTo(1));
            Assert.That(input.distanceOfLastTouch, Is.EqualTo(5f).Within(1e-4));
            // Frames last 1/30 s. One frame for the second touch, 30 for the second of running and
            // 1 for the ending touch make 32/30 s.
            Assert.That(input.durationOfLastTouch, Is.EqualTo(32f / 30f).Within(1e-3));

            // With two fingers down, lifting one is no release; lifting the other is.
            var held = new UnityEngine.Touch { phase = TouchPhase.Stationary, position = new Vector2(0f, 0f) };
            Touch(TouchPhase.Began, 0f, 0f);
            Input.FeedTouches(held, new UnityEngine.Touch { phase = TouchPhase.Began, position = new Vector2(30f, 40f) });
            Engine.RunFrame();
            Input.FeedTouches(held, new UnityEngine.Touch { phase = TouchPhase.Ended, position = new Vector2(30f, 40f) });
            Engine.RunFrame();
            Assert.That(releases, Is.EqualTo(1));
            // Lifting the last finger at 3,4 after it began at 0,0 is the second release, again
            // with distance 5.
            Touch(TouchPhase.Ended, 3f, 4f);
            Assert.That(releases, Is.EqualTo(2));
            Assert.That(input.distanceOfLastTouch, Is.EqualTo(5f).Within(1e-4));
        }

        [Test]
        public void CameraDragMovesHorizontallyWithDampingAndSizeKeepsSquare()
        {
            GameRunner.StartToBase(GameRunner.NewSaveFolder());
            var camera = Add<LeanCameraHorizontal>("camera");
            camera.transform.localPosition = new Vector3(0f, 3f, 0f);
            // Dragging 10 right and 5 up moves the camera left, never vertically; y goes from 3 to
            // 0.
            Touch(TouchPhase.Began, 100f, 100f);
            Touch(TouchPhase.Moved, 110f, 105f);
            // Damping leaves the camera only part way to -10 after one frame; two seconds later it
            // is within 0.01 of it.
            Assert.That(camera.transform.localPosition.x, Is.LessThan(0f).And.GreaterThan(-10f));
            Assert.That(camera.transform.localPosition.y, Is.EqualTo(0f));
            GameRunner.RunSeconds(2f);
            Assert.That(camera.transform.localPosition.x, Is.EqualTo(-10f).Within(0.01));

            // After a frame, PreserveOverride makes the height equal the width, so 80 by 20
            // becomes 80 by 80.
            var square = Add<PreserveOverride>("square");
            ((RectTransform)square.transform).sizeDelta = new Vector2(80f, 20f);
            Engine.RunFrame();
            Assert.That(((RectTransform)square.transform).sizeDelta, Is.EqualTo(new Vector2(80f, 80f)));
        }
    }
}
