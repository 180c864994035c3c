/*
 * Translates string ids into the current language, reading from the localized_strings JSON table
 * in pre_setup_bundle. Setup must run first: it parses the language settings used for font lookup
 * and creates the record store that GetLocalizedText and GetLocalizedTexts read from. A text is
 * picked by language id through LocalizedStrings, then its %s1 to %s3 placeholders are filled from
 * LocalizationVariables. LocalizeDataObjects skips the record store and parses the raw asset
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System;
using SafetyNet;
using RSG;

namespace Wellador {
	public class LocalizationManager : MonoBehaviour {
		public string currentLanguage = "enUS";
		public string fontToUse;
		public JsonRecord<LocalizedStrings> jsonRecords;
		/// <summary>
		/// Parallel to languageStrings by index. GetLanguageString("zhCN") returns "S. CHINESE",
		/// GetLanguageId maps it back, and an unknown value gives null.
		/// </summary>
		public string[] languageIds = new string[] {"enUS", "zhCN"};
		public string[] languageStrings  = new string[] {"ENGLISH", "S. CHINESE"};

		private JSONNode _languageJsonNode;

		public Promise<string> GetLocalizedText(string id, AssetBundleManager assetManager, LocalizationVariables variables = null) {
			var promise = new Promise<string>();
			// Loads the record through the asset manager, then reads it from the store by the same
			// id.
			jsonRecords.LoadRecordFromFile(id, "pre_setup_bundle", "localized_strings", assetManager, true).Then(() => {
				LocalizedStrings localizedStrings = null;
				jsonRecords.GetRecordById(id).MatchSome(tRecord => {
					localizedStrings = tRecord;
				});

				// currentLanguage must exactly match a LocalizedStrings field name, such as enUS
				// or zhCN.
				var translatedString = localizedStrings.GetStringByLanguageId(currentLanguage);
				if (variables != null) {
					translatedString = SubstituteVariables(translatedString, variables);
				}

				promise.Resolve(translatedString);
			}).Catch((exception) => {
				Debug.LogError(exception);
				promise.Reject(exception);
			});

			return promise;
		}

		public Promise<string[]> GetLocalizedTexts(string[] ids, AssetBundleManager assetManager, LocalizationVariables[] variables = null) {
			var promise = new Promise<string[]>();
			jsonRecords.LoadRecordsFromFile(ids, "pre_setup_bundle", "localized_strings", assetManager, true).Then(() => {
				var strings = new List<string>();
				var index = 0;
				foreach (var id in ids) {
					LocalizedStrings localizedStrings = null;
					jsonRecords.GetRecordById(id).MatchSome(tRecord => {
						localizedStrings = tRecord;
					});
					var translatedString = localizedStrings.GetStringByLanguageId(currentLanguage);
					// Variables pair with ids by position. For ids [a, b, c] and variables [v],
					// only a is substituted, and a null entry skips its id.
					if (variables != null && index < variables.Length) {
						var targetVariable = variables[index];
						if (targetVariable != null) {
							translatedString = SubstituteVariables(translatedString, targetVariable);
						}
					}

					strings.Add(translatedString);
					index++;
				}
				promise.Resolve(strings.ToArray());
			}).Catch((exception) => {
				Debug.LogError(exception.ToString());
				promise.Reject(exception);
			});

			return promise;	
		}

		public static Promise<T[]> LocalizeDataObjects<T>(T[] dataObjects, string[] fieldIds, AssetBundleManager assetManager, string languageToUse) {
			var promise = new Promise<T[]>();
			// Passed cacheAssets false, so this fetch adds no cache entry and the table is parsed
			// anew on every call.
			assetManager.FetchAsset<TextAsset>("pre_setup_bundle", "localized_strings", cacheAssets: false, errorOnNotFound: true).Then((textAsset) => {
				Debug.Log("Fetched localized strings");
				var localizedStringsJsonNode = JSON.Parse(textAsset.text);
				for (int i = 0; i < dataObjects.Length; i++) {
					var languages = new string[] { languageToUse, "enUS" };
					// Each element is replaced in place, so the caller's array holds the localized
					// objects and is also the resolved value.
					dataObjects[i] = JsonUtils.ReplaceWithLocalizedStrings<T>(dataObjects[i], fieldIds, localizedStringsJsonNode, languages);
				}
				promise.Resolve(dataObjects);
			}).Catch((exception) => {
				Debug.LogError("There was an error localizing the quiz: " + exception.ToString());
				promise.Reject(exception);
			});
			return promise;
		}

		//at highest level - call this localize
		//this method calls the other helper functions to convert field ids to localized strings based off those ids.
		public Promise LocalizeRecords<T>(JsonRecord<T> jsonRecord, string[] fieldIds, AssetBundleManager assetManager) {
			var promise = new Promise();

			// Localizes an array built from the records and resolves with no value. A None from
			// GetAllRecords rejects.
			jsonRecord.GetAllRecords().Match(records => {
				LocalizeDataObjects(records.ToArray(), fieldIds, assetManager, this.currentLanguage).Then((localized) => {
					promise.Resolve();
				}).Catch((exception) => {
					promise.Reject(exception);
				});
			}, () => {
				promise.Reject(new Exception("Error in localizing."));
			});

			return promise;
		}

		public string GetLanguageString(string id) {
			var idx = 0;
			foreach (var langId in languageIds) {
				if (langId == id) {
					return languageStrings[idx];
				}
				idx++;
			}
			return null;
		}

		public string GetLanguageId(string str) {
			var idx = 0;
			foreach (var langStr in languageStrings) {
				if (langStr == str) {
					return languageIds[idx];
				}	
				idx++;
			}
			return null;
		}

		public void Setup(TextAsset textAsset) {
			_languageJsonNode = JSON.Parse(textAsset.text);
			jsonRecords = new JsonRecord<LocalizedStrings>();
		}

		public void ChangeCurrentLanguage(string language) {
			currentLanguage = language;
			SetupFontToUse(currentLanguage);
		}

		public void SetupFontToUse(string language) {
			// Reads the "font" entry under the language key of the JSON given to Setup.
			fontToUse = _languageJsonNode[language]["font"];
		}
		
		public string SubstituteVariables(string str, LocalizationVariables variables) {
			if (variables == null) {
				return str;
			}
			
			// LocalizationVariables drops null arguments, so numbering follows only the values
			// given: (null, "5") makes "5" fill %s1. A placeholder without a value stays in the
			// text; for example, "Level %s1 of %s2" with ("5") gives "Level 5 of %s2".
			var variable1 = variables.GetVariableByNumber(1);
			if (variable1 != null) {
				str = str.Replace("%s1", variable1);
			}

			var variable2 = variables.GetVariableByNumber(2);
			if (variable2 != null) {
				str = str.Replace("%s2", variable2);
			}

			var variable3 = variables.GetVariableByNumber(3);
			if (variable3 != null) {
				str = str.Replace("%s3", variable3);
			}

			return str;
		}
	}
}
