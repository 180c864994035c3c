/*
 * Shows an on-screen log in debug builds, opened by three clicks on a button within a three-second
 * window. The static Log writes through the single live instance, newest line first, and does
 * nothing before Start runs or in other builds. A PromiseTimer that Update advances each frame
 * times the click window.
 */
using System.Collections.Generic;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DebugOverlay : MonoBehaviour {
	private static DebugOverlay _instance;

	public TMP_Text debugLabel;
	public Button openButton;
	public GameObject debugContainer;

	private PromiseTimer _promiseTimer;
	private int _numOfClicks;
	private bool _startedTimer;

	public static void Log(string str, bool logToDebugLog = true) {
		if (_instance == null) {
			return;
		}

		// Prepends, e.g. "(12.35) Loaded", so the newest entry sits on top.
		_instance.debugLabel.text = "(" + Time.realtimeSinceStartup.ToString("f2") + ") " + str + "\n" + _instance.debugLabel.text;
		if (logToDebugLog) {
			Wellador.Debug.Log("DebugOverlay: " + str);
		}
	}

	private void Start() {
		if (!Debug.isDebugBuild) {
			Destroy(this.gameObject);
			return;
		}
		
		_instance = this;
		
		List<string> fieldNames = new List<string>() {
			"debugLabel", "openButton", "debugContainer"
		};
		
		Wellador.MiscUtils.AssertIfNullFields(this, fieldNames.ToArray());
		
		DontDestroyOnLoad(this);
		
		_promiseTimer = new PromiseTimer();
		
		openButton.onClick.AddListener(this.OnClickedOpenButton);
		
		debugContainer.SetActive(false);
		
		// Runs after _instance is set, or its own Log call would return early.
		ClearText();
	}
	
	private void Update() {
		if (_promiseTimer != null) {
			_promiseTimer.Update(Time.deltaTime);
		}
	}

	public void OnClickedOpenButton() {
		_numOfClicks++;
		
		Wellador.Debug.Log("Clicked debug overlay open button.");
		
		// Clicks one to three fall in the window that the first click opens. When the timer ends
		// it resets the count, so slower clicks start over.
		if (_numOfClicks >= 3) {
			Wellador.Debug.Log("Opening DebugOverlay");
			debugContainer.SetActive(true);
		}
		
		if (!_startedTimer) {
			Wellador.Debug.Log("Timer started.");
			_startedTimer = true;	
			_promiseTimer.WaitFor(3).Then(() => {
				Wellador.Debug.Log("Timer ended.");
				_startedTimer = false;
				_numOfClicks = 0;
			});
		}
	}

	public void CloseDebugOverlay() {
		debugContainer.SetActive(false);
	}

	public void ClearText() {
		debugLabel.text = string.Empty;
		Log("Cleared.");
	}
}
