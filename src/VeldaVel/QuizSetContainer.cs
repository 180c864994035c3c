/*
 * Drives one quiz tile. Setup draws the tile's title, answered count, reward or unlock cost and
 * icon from a quiz set and the player's records, and OnContainerClicked either opens the quiz or
 * walks the player through buying it with gems. Setup keeps the set, its id, its type and its gem
 * cost in fields that the click handler and GoToQuizScene read later. The fame icon serves two
 * roles: it shows the earned total on completed tiles and the unlock cost on locked ones. Its
 * starting position is kept across repeated Setup calls so the tile can be set up again.
 */
using System;
using UnityEngine;
using TMPro;
using Wellador;
using UnityEngine.UI;

namespace VeldaVel
{
  public class QuizSetContainer : MonoBehaviour
  {
  #region Public Fields

    public Image quizIconImage;
    public Image medalImage;
    public GameObject fameCountImageGO;
    public GameObject gemCountImageGO;
    public TMP_Text quizTitleLabel;
    public TMP_Text quizTypeLabel;
    public TMP_Text fameCountLabel;
    public TMP_Text gemCountLabel;
    public TMP_Text doneLabel;

  #endregion

  #region Private Fields

    private string _quizNumberId;
    private string _quizType;
    private int _gemCost;
    private QuizSet _quizSet;
    private Vector3? _originalFameIconPos;

  #endregion

  #region Private Functions

    private void Start()
    {
      // Assert inspector-assigned fields
      string[] inspectorAssignedFields = new string[]
      {
        "quizIconImage",
        "quizTitleLabel",
        "quizTypeLabel",
        "fameCountLabel",
        "gemCountLabel",
        "fameCountImageGO",
        "gemCountImageGO",
        "doneLabel",
        "medalImage"
      };

      MiscUtils.AssertIfNullFields(this, inspectorAssignedFields);
    }

  #endregion

  #region Public Functions

    public void Setup(QuizSet quizSet, Player player, AssetBundleManager assetManager, bool isCompleted)
    {
      _quizNumberId = quizSet.id;
      _quizType = quizSet.quizType;
      _gemCost = quizSet.gemUnlock;
      _quizSet = quizSet;

      quizTitleLabel.text = quizSet.quizName;

      doneLabel.gameObject.SetActive(false);

      // reset
      medalImage.gameObject.SetActive(false);

      // The fame icon's position is recorded once, on the first Setup. Completed tiles move it
      // onto the gem icon's spot, and other tiles put it back at this starting position.
      if(_originalFameIconPos == null)
      {
        _originalFameIconPos = fameCountImageGO.transform.localPosition;
        Wellador.Debug.LogWarning("###### " + _originalFameIconPos);
      }

      int numOfQuestionsAnswered = 0;
      uint totalFameRewardsEarned = 0;

      // The answered count and the earned fame come from the player's finished-question list for
      // this id. A quiz with no entry shows 0 answered and sums to 0.
      if(player.finishedQuizQuestionMap.ContainsKey(_quizNumberId))
      {
        numOfQuestionsAnswered = player.finishedQuizQuestionMap[_quizNumberId].Count;
        foreach(FinishedQuizQuestion question in player.finishedQuizQuestionMap[_quizNumberId])
        {
          totalFameRewardsEarned += question.fameRewardsEarned;
        }
      }

      // The denominator is fixed at 10, and the count sits inside a rich-text color tag. Four
      // answered questions show (4/10) after the category.
      quizTypeLabel.text = quizSet.category + "<color=#F88A00FF> (" + numOfQuestionsAnswered.ToString() + "/10)</color>";

      if(isCompleted)
      {
        // The medal depends on the summed fame earned. Its sprite name is medal_ followed by the
        // enum name in lower case, and the medal stays hidden when the type is NONE or the fetch
        // fails.
        MedalType medalType = quizSet.GetMedalType(totalFameRewardsEarned);

        if(medalType != MedalType.NONE)
        {
          string medalSpriteName = "medal_" + medalType.ToString().ToLower();
          assetManager.FetchAsset<Sprite>("common_bundle", medalSpriteName, true, true)
            .Then(sprite => {            
              medalImage.sprite = sprite;
              medalImage.gameObject.SetActive(true);
            })
            .Catch(exception => {
              Wellador.Debug.Log("Error loading " + medalSpriteName + " asset.");
            });
        }

        // On completed tiles the gem label shows the earned fame total. The fame icon is moved
        // onto the gem icon's spot, and the gem icon and the fame label are hidden, so the total
        // appears beside the fame icon.
        gemCountLabel.text = totalFameRewardsEarned.ToString();
        gemCountLabel.gameObject.SetActive(true);

        doneLabel.gameObject.SetActive(true);
        fameCountImageGO.SetActive(true);
        fameCountImageGO.transform.localPosition = gemCountImageGO.transform.localPosition;

        fameCountLabel.gameObject.SetActive(false);
        gemCountImageGO.SetActive(false);
      }
      else
      {
        gemCountImageGO.SetActive(false);
        gemCountLabel.gameObject.SetActive(false);
        fameCountImageGO.transform.localPosition = _originalFameIconPos.Value;

        // A locked paid set shows its gem cost through the fame label and icon. A free set, or one
        // already bought, hides both.
        if(quizSet.gemUnlock > 0 && !player.purchasedQuizSets.Contains(quizSet.id))
        {
          fameCountLabel.text = quizSet.gemUnlock.ToString();
          fameCountLabel.gameObject.SetActive(true);
          fameCountImageGO.SetActive(true);
        }
        else
        {
          fameCountLabel.gameObject.SetActive(false);
          fameCountImageGO.SetActive(false);
        }
      }


      // Only the recipe and ingredient icon types pick a bundle. Any other type passes an empty
      // bundle name along with the icon name.
      string bundleToFetchFrom = string.Empty;
      string spriteToFetch = quizSet.quizIcon;

      if(quizSet.quizIconType == "recipe")
      {
        bundleToFetchFrom = BundleType.RECIPES_BUNDLE;
      }
      else if(quizSet.quizIconType == "ingredient")
      {
        bundleToFetchFrom = BundleType.INGREDIENTS_BUNDLE;
      }

      assetManager.FetchAsset<Sprite>(bundleToFetchFrom, spriteToFetch, true, true)
        .Then(sprite => {
          quizIconImage.sprite = sprite;          
          quizIconImage.preserveAspect = true;
        })
        .Catch(exception => {
          Wellador.Debug.LogError("There was an error fetching quiz icon budget: " + exception);
        });
    }

    public void OnContainerClicked()
    {
      AudioSource audioSource = gameObject.GetComponent<AudioSource>();
      SfxManager sfxManager = Game.GetComponent<SfxManager>();
      audioSource.PlayOneShot(sfxManager.GetPreloadedSfx(SfxList.BUTTON_CHOOSE));

      Player player = Game.GetComponent<Player>();

      // Free sets and sets already bought go straight to the quiz without a prompt.
      if(_gemCost == 0 || player.purchasedQuizSets.Contains(_quizSet.id))
      {
        GoToQuizScene();
        return;
      }


      LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();
      AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();

      // With too few gems the player sees a notification whose confirm button closes it and opens
      // the item store. The entries of localized follow the order of ids.
      if(player.currentGemCount < _gemCost)
      {
        string[] ids = new string[]
        {
          "UI_NOTIF_NOT_ENOUGH_GEMS_HEADER",
          "UI_NOTIF_NOT_ENOUGH_GEMS_MESSAGE",
          "UI_OK",
          "UI_CANCEL"
        };

        localizationManager.GetLocalizedTexts(ids, assetManager)
          .Then(localized => {
            NotificationScene.CreateAndShow(localized[0], localized[1], localized[2], () =>
            {
              SceneManager.UnloadScene("NotificationScene");

              SceneSwitcher.SwitchToItemStoreScene();
            }, localized[3]);
          })
          .Catch(exception => {
            Wellador.Debug.LogError("Error getting the localized texts." + exception);
          });        
   
        return;
      }

      // Declared before the lambda so the lambda captures it. When Yes is chosen, the lambda
      // reassigns it to the success texts.
      string[] notificationIds = null;
      UnityEngine.Events.UnityAction actionOnSelected = () =>
      {
        SceneManager.UnloadScene("NotificationScene");

        notificationIds = new string[]
        {
          "UI_SUCCESS",
          "UI_QUIZ_UNLOCK_SUCCESS_MESSAGE",
          "UI_OK"
        };

        // Gems are deducted, the purchase is recorded and the player is saved only after the
        // success notice is confirmed. The earlier balance check means that, for example, 30 gems
        // and a cost of 20 leave 10.
        NotificationScene.LocalizeThenCreateAndShow(notificationIds, null, () =>
        {
          // Unlock the quiz
          player.currentGemCount -= (uint) _gemCost;
          player.AddPurchasedQuizSets(_quizSet.id);
          Player.Save(player);
          SceneManager.UnloadScene("NotificationScene");

          // Then take player to the quiz
          GoToQuizScene();
        });
      };

      notificationIds = new string[]
      {
        "UI_QUIZ_UNLOCK_HEADER",
        "UI_QUIZ_UNLOCK_MESSAGE",
        "UI_YES",
        "UI_NO"
      };

      // Only the message entry takes a variable, the gem cost. The array lines up index by index
      // with notificationIds.
      LocalizationVariables[] notificationVars = new LocalizationVariables[]
      {
        null,
        new LocalizationVariables(_gemCost.ToString()),
        null,
        null
      };

      NotificationScene.LocalizeThenCreateAndShow(notificationIds, notificationVars, actionOnSelected);
    }

    /// <summary>
    /// Reads the fields stored by Setup, so Setup must have run first.
    /// </summary>
    private void GoToQuizScene()
    {
      // Go to the Quiz Scene
      SceneSwitcher.SwitchToQuizScene(_quizSet, _quizNumberId, _quizType);
    }

  #endregion
  }

}
