/*
 * Fills one quest row from a quest definition and the player's progress on it, and hands the row's
 * button press back to the caller. Setup writes the title, the reward counts and a progress text,
 * chooses between a claim and an abandon button, fetches that button's localized label, and loads
 * an icon from an asset bundle or from Resources. It stores the quest, the callback and the button
 * kind, which OnButtonClicked reads later, so Setup must run before the button does anything.
 */
using UnityEngine;
using TMPro;
using Wellador;
using UnityEngine.UI;
using UnityEngine.Events;

namespace VeldaVel
{
  public class QuestContainer : MonoBehaviour
  {
  #region Public Fields

    public Image iconImage;
    public TMP_Text nameLabel;
    public TMP_Text gemCountLabel;
    public TMP_Text fameCountLabel;
    public TMP_Text progressLabel;
    public Button questButton;
    public TMP_Text questButtonLabel;

  #endregion

  #region Private Fields

    /// <summary>
    /// Set by Setup. OnButtonClicked passes it the stored quest, and when it is null clicks do
    /// nothing.
    /// </summary>
    private UnityAction<Quest> _toCallOnButtonClicked;
    private Quest _currentQuest;
    private QuestButtonType _buttonType;

  #endregion

  #region Public Functions    

    public void Setup(Quest quest, OngoingQuest ongoingQuest, UnityAction<Quest> toCallOnButtonClicked)
    {
      nameLabel.text = quest.title;
      gemCountLabel.text = quest.rewardGemQuantity.ToString();
      fameCountLabel.text = quest.rewardFameQuantity.ToString();      

      // Only the displayed number is clamped. Progress 7 with a quantity of 5 reads 5/5, and
      // progress 3 reads 3/5.
      int currentProgress = ongoingQuest.progress;
      int questQuantity = quest.questQuantity;

      if(currentProgress > questQuantity)
      {
        currentProgress = questQuantity;
      }

      progressLabel.text = currentProgress + "/" + questQuantity;

      _currentQuest = quest;
      _toCallOnButtonClicked = toCallOnButtonClicked;
      _buttonType = QuestButtonType.NONE;

      // The button kind uses the unclamped progress. Reaching or passing the quantity (7 against
      // 5) gives CLAIM, and anything lower (3 against 5) gives ABANDON.
      if(ongoingQuest.progress >= quest.questQuantity)
      {
        _buttonType = QuestButtonType.CLAIM;
      }
      else
      {
        _buttonType = QuestButtonType.ABANDON;
      }

      LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();
      AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();

      string localizationId = null;
      switch(_buttonType)
      {
        case QuestButtonType.CLAIM:
          localizationId = "UI_CLAIM";
          break;
        case QuestButtonType.CLAIMED:
          localizationId = "UI_CLAIMED";
          break;
        case QuestButtonType.ABANDON:
          localizationId = "UI_ABANDON";
          break;
      }

      // The label text arrives when the localization promise resolves, so the old text stays until
      // then. On failure only the id is logged.
      if(localizationId != null)
      {
        localizationManager.GetLocalizedText(localizationId, assetManager)
          .Then(str => {
            return questButtonLabel.text = str;
          })
          .Catch(exception => {
            Wellador.Debug.LogError("Could not get the localized text for " + localizationId);
          });
      }
      else
      {
        questButtonLabel.text = "UI_ERROR";
      }

      // Setup icon
      string bundleToCheck = null;
      string iconToCheck = null;
      bool isHardcoded = false;
      // Bundle-backed types use the quest's icon as the asset name. The chef type wraps it, so an
      // icon of x becomes chef_x_portrait. An unknown icon type leaves both names null and the
      // current sprite as it is.
      switch(_currentQuest.iconType)
      {
        case "ingredient":
          bundleToCheck = BundleType.INGREDIENTS_BUNDLE;
          iconToCheck = _currentQuest.icon;
          break;
        case "recipe":
          bundleToCheck = BundleType.RECIPES_BUNDLE;
          iconToCheck = _currentQuest.icon;
          break;
        case "chef":
          bundleToCheck = BundleType.CHEF_ICONS_BUNDLE;
          iconToCheck = "chef_" + _currentQuest.icon + "_portrait";
          break;
        case "icon":
          isHardcoded = true;
          // Here the icon value picks a fixed Resources path, and travel and plane share one
          // image. An unlisted value leaves iconToCheck null, so nothing is loaded.
          switch(_currentQuest.icon)
          {
            case "invent":
                iconToCheck = "Images/base_icon_invent";
            break;
            case "travel":
                iconToCheck = "Images/ui_map_icon_plane";
            break;
            case "plane":
                iconToCheck = "Images/ui_map_icon_plane";
            break;
            case "quiz":
                iconToCheck = "Images/ui_map_icon_quest";
            break;
            case "gem":
                iconToCheck = "Images/ui_map_micon_gem";
            break;
          }
          break;
      }

      if(!isHardcoded && bundleToCheck != null)
      {
        assetManager.FetchAsset<Sprite>(bundleToCheck, iconToCheck)
          .Then(sprite => {
            // A null sprite from the bundle is ignored, and the row keeps the image it already
            // had.
            if(sprite != null)
            {
              iconImage.sprite = sprite;
            }
          });
      }
      else if(iconToCheck != null) // Quick and dirty hardcode
      {
        Sprite sprite = Resources.Load<Sprite>(iconToCheck);
        iconImage.sprite = sprite;
      }
    }

  #endregion

  #region Private Functions

    private void Start()
    {
      string[] inspectorAssignedFields = new string[]
      {
        "nameLabel",
        "iconImage",
        "gemCountLabel",
        "fameCountLabel",
        "progressLabel",
        "questButton",
        "questButtonLabel"
      };

      MiscUtils.AssertIfNullFields(this, inspectorAssignedFields);
    }

  #endregion

  #region UI Callbacks
    
    public void OnButtonClicked()
    {
      // A CLAIMED row, or one set up without a callback, ignores the press.
      if(_buttonType == QuestButtonType.CLAIMED || _toCallOnButtonClicked == null)
      {
        return;
      }

      _toCallOnButtonClicked(_currentQuest);
    }
  #endregion

  }
}
