/*
 * Shows one store item as a button and reports presses to the caller. Setup fills the labels and
 * the icon, sizes the icon by category, and resets the color, the gem icon and interactability, so
 * the same button can be set up again. SetButtonLabel later replaces the cost text with a status
 * text. Start connects the click to a handler that passes this button, and its storeItem property
 * gives the caller the item.
 */
using UnityEngine;
using Wellador;
using UnityEngine.UI;
using TMPro;

namespace VeldaVel
{
  public class StoreItemButton : MonoBehaviour
  {
    #region Public Fields

    public TMP_Text nameLabel;
    public TMP_Text descriptionLabel;
    public TMP_Text gemCostLabel;
    public Button button;
    public Image iconImage;
    public Image gemIconImage;

    #endregion

    #region Private Fields

    private StoreItem _storeItem;
    private UnityEngine.Events.UnityAction<StoreItemButton> _toCallOnClicked;

    #endregion

    #region Public Functions

    public StoreItem storeItem
    {
      get
      {
        return _storeItem;
      }
    }

    public void Setup(StoreItem storeItem, string gemCost, Sprite sprite, StoreCategory category, UnityEngine.Events.UnityAction<StoreItemButton> toCallOnClicked)
    {
      _toCallOnClicked = toCallOnClicked;
      _storeItem = storeItem;
      iconImage.sprite = sprite;
      nameLabel.text = storeItem.name;
      descriptionLabel.text = storeItem.description;
      
      gemCostLabel.text = gemCost;

      Vector2 intendedImageSize;
      // Skins get a 150 by 150 icon, and every other category gets 85 by 85.
      if(category == StoreCategory.SKINS)
      {
        intendedImageSize = new Vector2(150f,150f);
      }
      else
      {
        intendedImageSize = new Vector2(85f,85f);
      }

      gemIconImage.gameObject.SetActive(true);
      // The gem icon is shown with a 15-unit right text margin. Gem products hide the icon and set
      // the margin to zero.
      gemCostLabel.margin = new Vector4(0f, 0f, 15f, 0f);
      if(category == StoreCategory.GEMS)
      {
        HideGemIconImage();
      }

      // Reset //
      button.GetComponent<Image>().color = new Color(0.97f, 0.54f, 0f, 1f);
      iconImage.GetComponent<RectTransform>().sizeDelta = intendedImageSize;
      button.interactable = true;
    }

    /// <summary>
    /// Always hides the gem icon so the text stands alone. When isEnabled is false the button
    /// becomes non-interactable.
    /// </summary>
    public void SetButtonLabel(string str, bool isEnabled = true)
    {
      gemCostLabel.text = str;
      HideGemIconImage();

      if(!isEnabled)
      {
        button.interactable = false;
      }
      else
      {
        button.interactable = true;
      }
    }

    #endregion

    #region Private Functions

    private void Start()
    {
      string[] inspectorAssignedFields = new string[]
      {
        "iconImage",
        "button",
        "gemIconImage"
      };

      MiscUtils.AssertIfNullFields(this, inspectorAssignedFields);

      button.onClick.AddListener(OnBuyButtonClicked);
    }

    #endregion

    #region UI Callbacks

    private void OnBuyButtonClicked()
    {
      // Calls the callback stored by Setup, so Setup must run before the first click.
      _toCallOnClicked(this);
    }

    #endregion

    #region Helpers

    private void HideGemIconImage()
    {
      // Reset
      gemCostLabel.margin = Vector4.zero;
      gemIconImage.gameObject.SetActive(false);
    }

    #endregion
  }

}
