/*
 * Keeps the quiz questions for a session in a dictionary keyed by id, filling it from the player's
 * save first and from the question records second. LoadQuizzes runs those two loads in sequence,
 * then localizes the requested questions and preloads the sprites their quiz type needs, and
 * resolves its own promise only when every step succeeds. Saved entries go in first and later
 * lookups prefer the dictionary over the raw records, so saved progress fields survive the record
 * load. SaveQuizzes writes every dictionary entry back to the file the save load reads.
 */
using System;
using System.Collections.Generic;
using RSG;
using Wellador;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using Debug = Wellador.Debug;

namespace VeldaVel {
	public class Quizzes {
		/// <summary>
		/// Loaded questions by id, including any progress copied from the save.
		/// </summary>
		private Dictionary<string, QuizQuestion> _quizQuestions;
		private JsonRecord<QuizQuestion> _jsonRecord;

		public Quizzes () {
			_jsonRecord = new JsonRecord<QuizQuestion>();
			_quizQuestions = new Dictionary<string, QuizQuestion>();
		}

		public Dictionary<string, QuizQuestion> quizQuestions {
			get {
				return _quizQuestions;
			}
		}

		public JsonRecord<QuizQuestion> jsonRecord {
			get {
				return _jsonRecord;
			}
		}

		/// <summary>
		/// Any failure along the chain is logged and passed on as a rejection of the returned
		/// promise.
		/// </summary>
		public Promise LoadQuizzes (string[] quizQuestionIds, AssetBundleManager assetManager, QuizType quizType,  string languageToUse) {
			var quizLoadPromise = new Promise();

			// Sequence starts the record load only after the save load resolves, which lets the
			// record load skip ids already filled from the save.
			IPromise quizzesLoaded = Promise.Sequence(
				() => LoadQuizzesFromSave(assetManager),
				() => LoadQuizzesFromRecords(quizQuestionIds, assetManager)
			);

			quizzesLoaded.Then(() => LocalizeQuizQuestions(quizQuestionIds, assetManager, languageToUse)
			).Then(quizQuestions => SetupQuizAssets(quizQuestionIds, quizType, assetManager)
			).Then(() => quizLoadPromise.Resolve()
			).Catch((exception) => {
				Debug.LogError("There was an error loading the quizzes: " + exception);
				quizLoadPromise.Reject(exception);
			});

			return quizLoadPromise;
		}

		/// <summary>
		/// Turns each loaded question into a save object and writes the list to a file named after
		/// this class in lower case, the same name LoadQuizzesFromSave reads.
		/// </summary>
		public void SaveQuizzes () {
			List<QuizQuestionSave> quizQuestionSaves = new List<QuizQuestionSave>();

			foreach(QuizQuestion quizQuestion in _quizQuestions.Values) {
				QuizQuestionSave quizQuestionSave = SaveManager.CreateSaveObject<QuizQuestion, QuizQuestionSave>(SaveList.QUIZZES.ToString(), quizQuestion);

				quizQuestionSaves.Add(quizQuestionSave);
			}

			var saveFile = SaveManager.GenerateSaveFile<List<QuizQuestionSave>>(quizQuestionSaves);
			var fileName = this.GetType().Name.ToLower();
			SaveManager.SaveToFile<List<QuizQuestionSave>>(fileName, saveFile);
		}

		public Promise<QuizQuestion[]> LocalizeQuizQuestions(string[] quizQuestionIds, AssetBundleManager assetManager, string languageToUse) {
			QuizQuestion[] quizQuestions = FetchQuizQuestionsByIds(quizQuestionIds, assetManager);

			// Names of the question fields whose values are replaced by text in languageToUse.
			var keysToLocalize = new string[] {
				"hint1", "hint2", "hint3", "quizNumber", "ingrAnswer", "dishAnswer",
				"triviaQuestion", "triviaAnswer", "triviaChoice2", "triviaChoice3", "triviaChoice4"
			};

			return LocalizationManager.LocalizeDataObjects<QuizQuestion>(quizQuestions, keysToLocalize, assetManager, languageToUse);
		}

		/// <summary>
		/// Collects sprite ids by quiz type. Ingredient quizzes need each question's ingredient,
		/// dish quizzes need the dish image and every non-empty dishIngr1 to dishIngr5, and any
		/// other type needs the trivia image. The promise resolves once every fetch completes and
		/// rejects if any fails.
		/// </summary>
		public IPromise SetupQuizAssets (string[] quizQuestionIds, QuizType currentQuizType, AssetBundleManager assetManager) {
			var promise = new Promise();

			List<IPromise<Sprite[]>> spriteAssets = new List<IPromise<Sprite[]>>(); 
			List<string> dishSpriteIds = new List<string>();
			List<string> ingredientSpriteIds = new List<string>();

			QuizQuestion[] quizQuestions = FetchQuizQuestionsByIds(quizQuestionIds, assetManager);

			foreach(QuizQuestion quizQuestion in quizQuestions) {
				if(currentQuizType == QuizType.INGREDIENT) {
					ingredientSpriteIds.Add(quizQuestion.ingr);
				}
				else if(currentQuizType == QuizType.DISH) {
					dishSpriteIds.Add(quizQuestion.dishImage);

					if(quizQuestion.dishIngr1 != null && quizQuestion.dishIngr1 != string.Empty) {
						ingredientSpriteIds.Add(quizQuestion.dishIngr1);
					}

					if(quizQuestion.dishIngr2 != null && quizQuestion.dishIngr2 != string.Empty) {
						ingredientSpriteIds.Add(quizQuestion.dishIngr2);
					}

					if(quizQuestion.dishIngr3 != null && quizQuestion.dishIngr3 != string.Empty) {
						ingredientSpriteIds.Add(quizQuestion.dishIngr3);
					}

					if(quizQuestion.dishIngr4 != null && quizQuestion.dishIngr4 != string.Empty) {
						ingredientSpriteIds.Add(quizQuestion.dishIngr4);
					}

					if(quizQuestion.dishIngr5 != null && quizQuestion.dishIngr5 != string.Empty) {
						ingredientSpriteIds.Add(quizQuestion.dishIngr5);
					}
				}
				else {
					dishSpriteIds.Add(quizQuestion.triviaImage);
				}
			}

			if(currentQuizType == QuizType.INGREDIENT) {
				var bundles = new string[] { BundleType.INGREDIENTS_BUNDLE };
				spriteAssets.Add(assetManager.FetchAssets<Sprite>(bundles, ingredientSpriteIds.ToArray(), true, true));
			}
			else if(currentQuizType == QuizType.DISH) {
				spriteAssets.Add(assetManager.FetchAssets<Sprite>(BundleType.DISHES_BUNDLE, dishSpriteIds.ToArray(), true, true));

				var bundles = new string[] { BundleType.INGREDIENTS_BUNDLE };
				spriteAssets.Add(assetManager.FetchAssets<Sprite>(bundles, ingredientSpriteIds.ToArray(), true, true));
			}
			else {
				spriteAssets.Add(assetManager.FetchAssets<Sprite>(BundleType.QUIZ_TRIVIA_BUNDLE, dishSpriteIds.ToArray(), true, true));
			}
			
			Promise<Sprite[]>.All(spriteAssets.ToArray())
				.Then(spriteSets => {
					promise.Resolve();
				})
				.Catch(exception => {
					Debug.LogError("There was an erorr loading the photo sprites.");
					promise.Reject(exception);
				});
			
			return promise;
		}

		/// <summary>
		/// Returns one entry per id, in input order: the dictionary entry if present, otherwise the
		/// record, otherwise null with a warning. The fixed length and order are what let
		/// LoadQuizzesFromSave pair results with saves by index.
		/// </summary>
		private QuizQuestion[] FetchQuizQuestionsByIds(string[] quizQuestionIds, AssetBundleManager assetManager) {
			Func<string, QuizQuestion> retrieveFromQuizQuestions = (id) => {
				QuizQuestion quizQuestion = null;

				if(this._quizQuestions.ContainsKey(id)) {
					quizQuestion = this._quizQuestions[id];
				}

				return quizQuestion;
			};

			Func<string, QuizQuestion> getFromRecord = (id) => {
				QuizQuestion quizQuestion = null;

				this._jsonRecord.GetRecordById(id).Match(
					tRecord => quizQuestion = tRecord, 
					() => Debug.LogWarning("Could not fetch the quiz question for " + id + " are you sure it is in the record?")
				);

				return quizQuestion;
			};

			List<QuizQuestion> quizQuestions = new List<QuizQuestion>();

			foreach(string id in quizQuestionIds) {
				QuizQuestion quizQuestion = retrieveFromQuizQuestions(id);

				if(quizQuestion == null) {
					quizQuestion = getFromRecord(id);
				}

				quizQuestions.Add(quizQuestion);
			}
			
			return quizQuestions.ToArray();
		}

		private Promise LoadQuizzesFromRecords (string[] quizQuestionIds, AssetBundleManager assetManager) {
			var promise = new Promise();

			this._jsonRecord.LoadRecordsFromFile(
				quizQuestionIds, 
				BundleType.QUIZ_SCENE_BUNDLE, 
				"quiz_questions",
				assetManager,
				true

			).Then(() => {
				QuizQuestion[] quizQuestions = FetchQuizQuestionsByIds(quizQuestionIds, assetManager);

				foreach(QuizQuestion quizQuestion in quizQuestions) {
					// Questions already filled from the save are kept as they are, so their
					// progress fields are not replaced by record data.
					if(_quizQuestions.ContainsKey(quizQuestion.id)) {
						continue;
					}
					_quizQuestions.Add(quizQuestion.id, quizQuestion);
				}
				promise.Resolve();
			}).Catch(exception => promise.Reject(exception));

			return promise;
		}

		private Promise LoadQuizzesFromSave (AssetBundleManager assetManager) {
			var promise = new Promise();

			// Only these progress fields come from the save; every other field comes from the
			// record.
			var fieldsToCopy = new [] {
				"id", "fameRewardDeductions", "hintsPurchased", "answerHistory"
			};
			
			var fileName = this.GetType().Name.ToLower();
			var saveFile = SaveManager.LoadFromFile<List<QuizQuestionSave>>(fileName);
			// A missing or empty save is not an error: the promise resolves at once and the record
			// load fills everything.
			if(saveFile.data == null || saveFile.data.Count <= 0) {
				Debug.Log("SaveFile.data is either null or empty!");
				promise.Resolve();
				return promise;
			}
			
			List<QuizQuestionSave> quizQuestionSaves = saveFile.data;
			// Ids are collected in save order so that quizQuestions[q] below matches
			// quizQuestionSaves[q].
			List<string> savedIds = new List<string>();

			for(int q = 0; q < quizQuestionSaves.Count; q++) {
				QuizQuestionSave quizQuestionSave = quizQuestionSaves[q];
				savedIds.Add(quizQuestionSave.id);
			}
			
			this._jsonRecord.LoadRecordsFromFile(
				savedIds.ToArray(), 
				BundleType.QUIZ_SCENE_BUNDLE, 
				"quiz_questions",
				assetManager,
				true

			).Then(() => {
				QuizQuestion[] quizQuestions = FetchQuizQuestionsByIds(savedIds.ToArray(), assetManager);

				for(int q = 0; q < quizQuestionSaves.Count; q++) {
					QuizQuestionSave quizQuestionSave = quizQuestionSaves[q];
					QuizQuestion quizQuestion = quizQuestions[q];

					// Copies the saved values onto the record object, and only a successful copy
					// is added to the dictionary. Dictionary.Add needs each id once, so the save
					// must not repeat an id.
					var result = SaveManager.CopyFields<QuizQuestionSave, QuizQuestion>(quizQuestionSave, quizQuestion, fieldsToCopy);

					result.Match(
						tQuizQuestion => this._quizQuestions.Add(tQuizQuestion.id, tQuizQuestion), 
						() => Debug.LogError("Error copying fields.")
					);
				}
				promise.Resolve();
			}).Catch(exception => promise.Reject(exception));

			return promise;
		}
	}
}
