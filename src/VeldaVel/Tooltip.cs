/*
 * Fades a tooltip's background and label in, counts down in Update, and fades them out when the
 * time runs out or when Hide is called. Start finds the label and the image and hides them at
 * once.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Wellador;

namespace VeldaVel
{
  public class Tooltip : MonoBehaviour
  {
  #region Private Fields
    private TMP_Text _tooltipLabel;
    private Image _bgImage;

    // Duration
    private bool _isTimerRunning;
    /// <summary>
    /// Seconds left before Update hides the tooltip. Each Show call resets it.
    /// </summary>
    private float _currentTime;

  #endregion

  #region Public Functions

    public void SetText(string str)
    {
      _tooltipLabel.text = str;
    }

    public void Show(float secondsBeforeHiding, float showDuration = 0.25f)
    {
      // Until Start has found the components, Show and Hide do nothing.
      if(_bgImage == null || _tooltipLabel == null)
      {
        return;
      }

      _bgImage.CrossFadeAlpha(1f, showDuration, false);
      _tooltipLabel.CrossFadeAlpha(1f, showDuration, false);

      _isTimerRunning = true;
      _currentTime = secondsBeforeHiding;
    }

    public void Hide(float hideDuration = 0.25f)
    {
      if(_bgImage == null || _tooltipLabel == null)
      {
        return;
      }
      _isTimerRunning = false;
      _bgImage.CrossFadeAlpha(0f, hideDuration, false);
      _tooltipLabel.CrossFadeAlpha(0f, hideDuration, false);
    }

  #endregion

  #region Private Functions

    private void Start()
    {
      _tooltipLabel = GetComponentInChildren<TMP_Text>();
      _bgImage = GetComponent<Image>();
      Hide(0.0f);
    }

    private void Update()
    {
      if(_isTimerRunning)
      {
        _currentTime -= Time.deltaTime;
        if(_currentTime < 0f)
        {
          Hide(0.25f);
        }
      }
    }

  #endregion
  }
}
