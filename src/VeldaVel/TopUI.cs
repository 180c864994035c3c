using UnityEngine;
using Wellador;
using TMPro;
using UnityEngine.UI;

/// This is the UI that appears at the top of the base scene.

namespace VeldaVel
{
  /// <summary>
  /// The top bar. It mirrors the player's fame and gem counts and the fame level card, and updates
  /// through player events.
  /// </summary>
  public class TopUI : MonoBehaviour
  {
  #region Public Fields

    public TMP_Text fameCountLabel;
    public TMP_Text gemCountLabel;
    public TMP_Text fameLevelLabel;
    public Image fameLevelIcon;

  #endregion

  #region Public Functions

    /// <summary>
    /// The argument is a fame level number, looked up with GetFameLevel. Start passes
    /// currentFameLevel and onLeveledUp passes the new level.
    /// </summary>
    public void UpdateFameLevel(uint level)
    {
      JsonRecord<FameLevel> fameLevelRecords = Game.instance.fameLevelRecords;
      FameLevel fameLevel = FameLevel.GetFameLevel(fameLevelRecords, level);

      fameLevelLabel.text = fameLevel.id;

      AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();

      string cardAssetName = "cardicon_" + fameLevel.fameGem;

      // Check that the fame level it'll change to is not the same as the one that's here right now
      if(fameLevelIcon.sprite.name != cardAssetName)
      {
        assetManager.FetchAsset<Sprite>("common_bundle", cardAssetName, true, true)
          .Then(sprite => {
            fameLevelIcon.sprite = sprite;
          })
          .Catch(exception => {
            Wellador.Debug.LogError("Could not get the cardAsset " + cardAssetName + " from common_bundle.");
          });
      }
    }

  #endregion

  #region Private Functions

    private void Start()
    {
      // Assert inspector-assigned fields
      string[] inspectorAssignedFields = new string[]
      {
        "fameCountLabel",
        "gemCountLabel",
        "fameLevelLabel",
        "fameLevelIcon"
      };

      MiscUtils.AssertIfNullFields(this, inspectorAssignedFields);

      Player player = Game.GetComponent<Player>();
      fameCountLabel.text = player.currentFameCount.ToString();
      gemCountLabel.text = player.currentGemCount.ToString();

      // The handlers are unsubscribed in OnDestroy, as the player outlives this bar.
      player.currentFameCountChanged += OnFameCountChanged;
      player.currentGemCountChanged += OnGemCountChanged;
      player.onLeveledUp += UpdateFameLevel;

      UpdateFameLevel(player.currentFameLevel);
    }

    private void OnFameCountChanged(uint amount)
    {
      fameCountLabel.text = amount.ToString();
    }

    private void OnGemCountChanged(uint amount)
    {
      gemCountLabel.text = amount.ToString();
    }

    private void OnDestroy()
    {
      Player player = Game.GetComponent<Player>();
      if (player != null)
      {
        player.currentFameCountChanged -= OnFameCountChanged;
        player.currentGemCountChanged -= OnGemCountChanged;
        player.onLeveledUp -= UpdateFameLevel;
      }
    }

  #endregion

  #region UI Callbacks

    public void OnGemClicked()
    {
      SceneSwitcher.SwitchToItemStoreScene();
    }

    public void OpenOptionsScene()
    {
      SceneSwitcher.SwitchToOptionsScene();
    }

    public void ReturnToBase()
    {
      SceneSwitcher.SwitchToBaseScene(null, true);
    }

  #endregion
  }
}
