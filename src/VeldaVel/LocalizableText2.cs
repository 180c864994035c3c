using UnityEngine;
using TMPro;
using RSG;
using Wellador;

namespace VeldaVel
{
  // Usage: 
  // 1) Attach this to a game object
  // 2) Assign a value to `localizedStringId` that is in the localization bundle 
  // 3) Make sure that a content of `fontToUse` is also assigned in the localization bundle 
  // 4) Bask in the glory of the resulting localized text!

  [RequireComponent(typeof(TMP_Text))]
  public class LocalizableText2 : MonoBehaviour
  {

  #region Public Fields

    /// <summary>
    /// Required, and Start asserts it is not null.
    /// </summary>
    public string localizedStringId;

  #endregion

  #region Private Fields

    private string _currentLanguage;

  #endregion  

  #region Public Functions

    public void UpdateText()
    {
      LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();

      // If there are no changes to the language since it's last check, return
      if(_currentLanguage != null && localizationManager.currentLanguage == _currentLanguage)
      {
        return;
      }

      _currentLanguage = localizationManager.currentLanguage;
      
      if(localizedStringId != null && localizedStringId != string.Empty)
      {

        TMP_Text textLabel = this.gameObject.GetComponent<TMP_Text>();
        AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();

        localizationManager.GetLocalizedText(localizedStringId, assetManager)
          .Then(str => {
            textLabel.text = str;
          })
          .Catch(exception => {
            Wellador.Debug.LogError(exception);
          });
      }

      // The font is applied even when the id is empty.
      SetupFont(localizationManager);
    }

  #endregion

  #region Private Functions

    private void Start()
    {
      // Assert inspector-assigned fields
      string[] inspectorAssignedFields = new string[]
      {
        "localizedStringId"
      };

      MiscUtils.AssertIfNullFields(this, inspectorAssignedFields);

      UpdateText();
    }

    private void SetupFont(LocalizationManager localizationManager)
    {
      string fontToUse = localizationManager.fontToUse;

      // This needs a TextMeshProUGUI, not just any TMP_Text.
      TextMeshProUGUI textLabel = this.gameObject.GetComponent<TextMeshProUGUI>();

      TMP_FontAsset fontAsset = Resources.Load("Fonts/" + fontToUse, typeof(TMP_FontAsset)) as TMP_FontAsset;

      if(fontAsset == null)
      {
        Wellador.Debug.LogError("Could not find font " + fontToUse);
        return;
      }

      textLabel.font = fontAsset;
    }

  #endregion
  }
}
