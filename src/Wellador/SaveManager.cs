/*
 * Saves and loads selected public fields of an object. It copies them into a struct snapshot,
 * wraps that with a timestamp in SaveFile, and writes it with BinaryFormatter to
 * persistentDataPath/<id>.mck. The struct type O decides which fields move in both directions: on
 * save they go from the instance into a new O, and on load from the stored O back into the
 * instance passed in. Every method taking a save id lowercases it, so "Slot1" and "slot1" share a
 * file. File reads and writes catch and log their errors.
 */
using RSG;
using SafetyNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;


using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Wellador {
	public class SaveManager {
		/// <summary>
		/// dateSaved uses the local clock's default string form. A loaded file with a null
		/// dateSaved is treated as absent.
		/// </summary>
		public static SaveFile<O> GenerateSaveFile<O>(O objectSave) where O : new() {
			var saveFile = new SaveFile<O>() {
				dateSaved = DateTime.Now.ToString(),
				data = objectSave
			};
			return saveFile;
		}
		
		/// <summary>
		/// Returns default(O) when copying fails. For example, if O holds score and level, a T
		/// lacking either field yields that default.
		/// </summary>
		public static O CreateSaveObject<T, O>(string saveId, T instance) where O:new() {
			saveId = saveId.ToLower();
			
			string[] fieldsToCopy = null;
			GetFieldsToCopy<O>().Match(fields => {
				fieldsToCopy = fields;
			}, () => {
				Debug.LogError("Could not get the fields to save for " + saveId);
			});

			Debug.Log("Fields to save is " + String.Join(", ", fieldsToCopy));
			O objectSave = default(O);
			CopyFields(instance, new O(), fieldsToCopy).Match(save => {
				objectSave = save;
			}, () => {
				Debug.LogError("Error in populating save data");
			});
			return objectSave;
		}
		
		public static void SaveClassObjectToFile<T, O>(string saveId, T instance) where T : new() where O: new() {
			saveId = saveId.ToLower();
			
			var objectSave = CreateSaveObject<T, O>(saveId, instance);

			var saveFile = GenerateSaveFile<O>(objectSave);
			
			if (SaveToFile(saveId, saveFile)) {
				Debug.Log("Saved successful: " + saveId);
			}
		}

		/// <summary>
		/// For a reference-type T, the passed instance is updated in place and also returned. For a
		/// value type, only the returned copy carries the loaded fields.
		/// </summary>
		public static Option<T> LoadClassObjectFromFile<T, O>(string saveId, T instance) {
			saveId = saveId.ToLower();
			
			var saveFile = LoadFromFile<O>(saveId);
			
			string[] fieldsToCopy = null;
			GetFieldsToCopy<O>().Match(fields => {
				fieldsToCopy = fields;
			}, () => {
				Debug.LogError("Could not get the fields to save for " + saveId);
			});
			
			// A missing or unreadable file gives a blank SaveFile, whose dateSaved is null.
			if (fieldsToCopy == null || saveFile.dateSaved == null) {
				return Option<T>.None();
			}

			CopyFields(saveFile.data, instance, fieldsToCopy).Match((tInstance) => {
				instance = tInstance;
			}, () => {
				Debug.LogError("Error in copying fields to instance");
				instance = default(T);
			});
			
			if (instance == null) {
				return Option<T>.None();
			}
			
			Debug.Log("Load successful: " + saveId + " with fields " + String.Join(", ", fieldsToCopy));

			return Option<T>.Some(instance);
		}

		public static Option<string[]> GetFieldsToCopy<T>() {
			// Only a struct is accepted, so O cannot be a class. Its public fields, not its
			// properties, name what is copied.
			if (!typeof(T).IsValueType) {
				Debug.LogError("Type should be a struct!");
				return Option<string[]>.None();
			}

			var retValue = new List<string>();
			var fields = typeof(T).GetFields();
			foreach (var field in fields) {
				retValue.Add(field.Name);
			}
			return Option<string[]>.Some(retValue.ToArray());
		}

		/// <summary>
		/// Each name is read from a field, else a property, on the source, and written the same way
		/// on the target. The first name missing on either side returns None, but earlier names may
		/// already be written to a reference-type target.
		/// </summary>
		public static Option<K> CopyFields<L, K>(L source, K target, string[] fieldsToCopy) {
			foreach (var fieldName in fieldsToCopy) {
				object value = null;
				Type sourceType = source.GetType();
				FieldInfo sourceField = sourceType.GetField(fieldName);
				if (sourceField != null) {
					value = sourceField.GetValue(source);
				}
				else {
					PropertyInfo sourceProperty = sourceType.GetProperty(fieldName);
					if (sourceProperty != null) {
						value = sourceProperty.GetValue(source, null);
					}
					else {
						Debug.LogWarning("Cannot get the field value for " + fieldName);
						return Option<K>.None();
					}
				}

				Type targetType = target.GetType();
				FieldInfo targetField = targetType.GetField(fieldName);
				if (targetField != null) {
					// Boxing first lets SetValue change a struct target; setting on the unboxed
					// variable would alter only a temporary copy.
					object boxedTarget = target;
					targetField.SetValue(boxedTarget, value);
					target = (K)boxedTarget;
				}
				else {
					PropertyInfo targetProperty = targetType.GetProperty(fieldName);
					if (targetProperty != null) {
						object boxedTarget = target;
						targetProperty.SetValue(boxedTarget, value, null);
						target = (K)boxedTarget;
					}
					else {
						Debug.LogWarning("Could not copy to " + fieldName);
						return Option<K>.None();
					}
				}
			}

			return Option<K>.Some(target);
		}
		
		public static void ClearSave(string saveId) {
			saveId = saveId.ToLower();
			
			string filePath = Application.persistentDataPath + "/" + saveId + ".mck";
			Debug.Log("Checking if filepath exists " + filePath);
			//check if it exists first
			if (File.Exists(filePath)) {
				try {
					File.Delete(filePath);
					Debug.Log("Cleared save: " + saveId);
				}
				catch (Exception e) {
					Debug.LogError("Error " + e.ToString());
					return;
				}
			}
			else {
				Debug.LogWarning("Cannot delete save: " + saveId + " because it does not exist!");
			}
		}

		public static bool HasExistingSave(string saveId) {
			saveId = saveId.ToLower();
			try {
				string filePath = Application.persistentDataPath + "/" + saveId + ".mck";
				Debug.Log("Checking if filepath exists " + filePath);
				return File.Exists(filePath);
			}
			catch (Exception e) {
				Debug.LogError("Error " + e.ToString());
				return false;
			}
		}
		
		public static bool SaveToFile<T>(string saveId, SaveFile<T> saveFile) {
			saveId = saveId.ToLower();
			
			Debug.Log("To save: " + saveId + "; " + saveFile.dateSaved + " at " + Application.persistentDataPath);
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			try {
				//save to our current one first
				using FileStream fileStream = File.Create(Application.persistentDataPath + "/" + saveId + ".mck");

				binaryFormatter.Serialize(fileStream, saveFile);
				fileStream.Close();
			}
			catch (Exception e) {
				Debug.LogError("Error " + e.ToString());
				return false;
			}
			Debug.Log("Save success!");
			return true;
		}

		public static SaveFile<T> LoadFromFile<T>(string saveId) {
			saveId = saveId.ToLower();
			
			// Returned unchanged when the file is missing or deserialization fails.
			SaveFile<T> save = new SaveFile<T>();
			if (File.Exists(Application.persistentDataPath + "/" + saveId + ".mck")) {
				try {
					BinaryFormatter binaryFormatter = new BinaryFormatter();
					using FileStream fileStream = File.Open(Application.persistentDataPath + "/" + saveId + ".mck", FileMode.Open);

					save = (SaveFile<T>)binaryFormatter.Deserialize(fileStream);
					fileStream.Close();
					
					Debug.Log("Loaded: " + saveId + "; " + save.dateSaved);
				}
				catch (Exception e) {
					Debug.LogError("Error " + e.ToString());
				}
			}
			else {
				Debug.Log("Save file " + saveId + " could not be found!");
			}

			return save;
		}
	}
}
