using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Wellador
{
    public static class MiscUtils
    {
        #region Methods

        /// <summary>
        /// Logs an error for each named field of target that is null, such as an inspector
        /// reference that was never assigned. A destroyed UnityEngine.Object counts as null, as
        /// Unity's own == treats it.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="fieldNames"></param>
        public static void AssertIfNullFields(object target, string[] fieldNames)
        {
            Type targetType = target.GetType();
            foreach (string fieldName in fieldNames)
            {
                FieldInfo field = targetType.GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (field == null) {
                    Debug.LogError(targetType.Name + " has no field named " + fieldName);
                    continue;
                }

                object value = field.GetValue(target);
                bool isNull = value == null;
                if (value is UnityEngine.Object) {
                    isNull = (UnityEngine.Object)value == null;
                }

                if (isNull) {
                    Debug.LogError(targetType.Name + "." + fieldName + " is null. Assign it in the inspector.");
                }
            }
        }

        /// <summary>
        /// Upper-cases the first character of each space-separated word when it is a letter.
        /// Runs of spaces are kept, so "cheswick  the" becomes "Cheswick  The". Null and empty
        /// strings are returned as they are.
        /// </summary>
        /// <param name="str"></param>
        public static string CapitalizeFirstLetters(string str)
        {
            if (string.IsNullOrEmpty(str)) {
                return str;
            }

            string[] words = str.Split(' ');
            for (int i = 0; i < words.Length; i++)
            {
                string word = words[i];
                if (word.Length > 0 && char.IsLetter(word[0])) {
                    words[i] = char.ToUpperInvariant(word[0]) + word.Substring(1);
                }
            }

            return string.Join(" ", words);
        }

        /// <summary>
        /// Splits a comma-separated list and trims each entry, so "pastry, dessert" gives
        /// { "pastry", "dessert" }. Empty entries are dropped, and null or "" gives an empty array.
        /// </summary>
        /// <param name="str"></param>
        public static string[] ConvertStringToStringArray(string str)
        {
            List<string> entries = new List<string>();
            if (str == null) {
                return entries.ToArray();
            }

            foreach (string entry in str.Split(','))
            {
                string trimmed = entry.Trim();
                if (trimmed != string.Empty) {
                    entries.Add(trimmed);
                }
            }

            return entries.ToArray();
        }

        /// <summary>
        /// Shuffles the array in place (Fisher-Yates). A null array is left alone.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="array"></param>
        public static void ShuffleArray<T>(T[] array)
        {
            if (array == null) {
                return;
            }

            for (int i = array.Length - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T temp = array[i];
                array[i] = array[j];
                array[j] = temp;
            }
        }

        /// <summary>
        /// Parses the exact name of a member of the enum T. An unknown name throws.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumString"></param>
        public static T GetEnumByString<T>(string enumString)
        {
            return (T)Enum.Parse(typeof(T), enumString);
        }

        /// <summary>
        /// Maps each asset to its name. Null entries are skipped, and of several assets with the
        /// same name only the first is kept.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assets"></param>
        public static Dictionary<string, T> CreateSpriteDictionary<T>(T[] assets) where T : UnityEngine.Object
        {
            Dictionary<string, T> dictionary = new Dictionary<string, T>();
            if (assets == null) {
                return dictionary;
            }

            foreach (T asset in assets)
            {
                if (asset == null || dictionary.ContainsKey(asset.name)) {
                    continue;
                }
                dictionary.Add(asset.name, asset);
            }

            return dictionary;
        }

        /// <summary>
        /// Every member of the enum T, ordered by value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static T[] ConvertEnumToArray<T>()
        {
            return (T[])Enum.GetValues(typeof(T));
        }

        #endregion
    }
}
