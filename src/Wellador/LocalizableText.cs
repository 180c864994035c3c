/*
 * Fills a TextMeshPro text from a template whose numbered placeholders are replaced by localized
 * strings. On the first Setup call the component swaps in the font named by the localization
 * manager. It then asks the manager for the texts of the given ids and, once that promise
 * resolves, puts them into the template, writes the result and runs the optional done callback.
 */
using System;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DuoVia.FuzzyStrings;

namespace Wellador
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class LocalizableText : MonoBehaviour
    {
        /// <summary>
        /// Set after the first font attempt even when the font was not found, so later Setup calls
        /// never look it up again.
        /// </summary>
        bool _isFontSetup;

        public void Setup(string str, string localizationStringId, LocalizationManager localizationManager, AssetBundleManager assetManager, Action toCallOnDone=null) {
            string[] localizationStringIds = { localizationStringId };
            Setup(str, localizationStringIds, localizationManager, assetManager, toCallOnDone);
        }

        public void Setup(string str, string[] localizationStringIds, LocalizationManager localizationManager, AssetBundleManager assetManager, Action toCallOnDone=null) {
            if (!_isFontSetup) {
                SetupFont(localizationManager);
                _isFontSetup = true;
            }

            localizationManager.GetLocalizedTexts(localizationStringIds, assetManager)
            .Then((localized) => {

                // Placeholders are numbered from 1 in the order of the returned texts: template
                // "%s1: %s2" with texts ["Score", "10"] becomes "Score: 10".
                int localizedIndex = 1;
                foreach (string localizedText in localized) {
                    string matchString = "%s" + localizedIndex;
                    str = str.Replace(matchString, localizedText);
                    ++localizedIndex;
                }

                TMP_Text tmpText = gameObject.GetComponent<TMP_Text>();
                tmpText.SetText(str);

                if (toCallOnDone != null) {toCallOnDone(); }
            })
            .Catch((exception) => {
                Debug.LogError(exception.ToString());
            });
        }

        void SetupFont(LocalizationManager localizationManager) {
            string fontToUse = localizationManager.fontToUse;
            TextMeshProUGUI textMeshProUGUI = gameObject.GetComponent<TextMeshProUGUI>();
            // The font must be a TMP font asset under a Fonts folder inside Resources, named
            // exactly as fontToUse; otherwise the current font stays.
            TMP_FontAsset fontToAssign = Resources.Load("Fonts/" + fontToUse, typeof(TMP_FontAsset)) as TMP_FontAsset;

            if (fontToAssign == null) {
                Debug.LogError("Could not find font " + fontToUse);
                return;
            }
            textMeshProUGUI.font = fontToAssign;
        }
    }
}
