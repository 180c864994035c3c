using UnityEngine;
using System;
using System.Reflection;
using SimpleJSON;

namespace Wellador
{
    public class JsonUtils
    {
        #region Methods

        /// <summary>
        /// Read the json node and serialize it to the given type.
        /// Automatically adds the node id under the key 'id' if not passed as null.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="node"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static T SerializeJson<T>(JSONNode node, string id = null)
        {
            // Changes the passed node: the id overwrites any existing "id" field and stays there
            // afterwards.
            if (id != null) {
                node["id"] = id;
            }

            // The node is converted back to text for JsonUtility, so only fields it can
            // deserialize are filled.
            T parsedObject = JsonUtility.FromJson<T>(node.ToString());
            return parsedObject;
        }

        /// <summary>
        /// Replace the values of the given object which are mentioned in the
        /// string parameter fieldIds.
        /// The values are replaced by their localized equivalent.
        /// The localized strings are parsed as JSONNode constructs.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="toReplace"></param>
        /// <param name="localizedStrings"></param>
        /// <param name="fieldIds"></param>
        public static T ReplaceWithLocalizedStrings<T>(T toReplace, string[] fieldIds, JSONNode localizedStrings, string language)
        {
            string[] languages = new string [] { language };
            return ReplaceWithLocalizedStrings<T>(toReplace, fieldIds, localizedStrings, languages);
        }

        /// <summary>
        /// Replace the values of the given object which are mentioned in the
        /// string parameter fieldIds.
        /// The values are replaced by their localized equivalent.
        /// The localized strings are parsed as JSONNode constructs.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="toReplace"></param>
        /// <param name="localizedStrings"></param>
        /// <param name="fieldIds"></param>
        public static T ReplaceWithLocalizedStrings<T>(T toReplace, string[] fieldIds, JSONNode localizedStrings, string[] languages)
        {
            // Fields are applied in order. A failed field returns default(T), and the object keeps
            // its earlier state.
            foreach (string fieldId in fieldIds)
            {
                T returned = ReplaceWithLocalizedString<T>(toReplace, fieldId, localizedStrings, languages);
                if (!Equals(returned, default(T))) {
                    toReplace = returned;
                }
            }

            return toReplace;
        }

        /// <summary>
        /// Replace the value of the type T mentioned in field fieldId with the localized string equivalent.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="toReplace"></param>
        /// <param name="fieldId"></param>
        /// <param name="localizedStrings"></param>
        private static T ReplaceWithLocalizedString<T>(T toReplace, string fieldId, JSONNode localizedStrings, string language)
        {
            string[] languages = new string[] { language };
            return ReplaceWithLocalizedString<T>(toReplace, fieldId, localizedStrings, languages);
        }

        /// <summary>
        /// Replace the value of the type T mentioned in field fieldId with the localized string equivalent.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="toReplace"></param>
        /// <param name="fieldId"></param>
        /// <param name="localizedStrings"></param>
        private static T ReplaceWithLocalizedString<T>(T toReplace, string fieldId, JSONNode localizedStrings, string[] languages)
        {
            Type tType = typeof(T);
            
            if (toReplace == null) {
                return default(T);
            }

            // Return a FieldInfo object by searching for the name of the field defined for the current Type
            FieldInfo field = tType.GetField(fieldId);
            if (field == null) {
                Debug.LogError("Could not GetField field id: " + fieldId);
                return default(T);
            }
           
            object value    = field.GetValue(toReplace);
            if (value == null) {
                return default(T);
            }

            // "as string" gives null for a non-string field, which is how that case is told apart
            // from an empty string.
            string key      = value as string; 
            if (key == string.Empty) {
                Debug.LogWarning("String value for " + fieldId + " is empty");
                return default(T);
            }
            if (key == null) {
                Debug.LogWarning("Could not get string value for " + fieldId);
                return default(T);
            }

            JSONNode localizedJSONNode      = localizedStrings[key];
            if (localizedJSONNode == null) {
                Debug.LogWarning("Could not get the node for fieldId: " + fieldId + " with key: " + key);
                return default(T);
            }
            string localizedString          = null;

            // Languages are tried in order and the first non-empty entry wins. With {"de", "en"}
            // and an empty "de" entry, "en" is used.
            foreach (string language in languages)
            {
                JSONNode jsonNodeOfLanguage = localizedJSONNode[language];
                if (jsonNodeOfLanguage != null && jsonNodeOfLanguage != string.Empty) {
                    localizedString = jsonNodeOfLanguage;
                    break;
                }
            }

            if (localizedString == null) {
                localizedString = key;
                Debug.LogWarning("Could not get the string of " + key + " for given languages.");
            }

          
            // Boxing lets SetValue also change a struct T. The unboxed copy carries the new value.
            object tempObj  = toReplace;
            field.SetValue(tempObj, localizedString);    
            toReplace       = (T)tempObj;

            return toReplace;
        }

        #endregion
    }
}
