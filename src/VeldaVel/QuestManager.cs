/*
 * Advances the player's ongoing quests in response to game events. Each Handle method gets the
 * quests of the relevant types from GetQuestsOfType and adds one to progress on those whose
 * questConditional matches the event, where the type requires a match. It calls Player.Save only
 * when at least one quest advanced. Nothing here compares progress against a goal. The remaining
 * members report whether a quest id is already ongoing, parse a type name, and test whether the
 * player's fame level lies within a quest's bounds.
 */
using System;
using System.Collections.Generic;
using Wellador;
using UnityEngine;

namespace VeldaVel
{
	public class QuestManager : MonoBehaviour
	{
		public QuestManager() {
		}

		/// <summary>
		/// Runs once per invented recipe, so inventing three recipes adds 3 to an INVENT_GENERAL
		/// quest. Type and geography quests gain one for each recipe whose type or geography equals
		/// their conditional.
		/// </summary>
		public void HandleInventQuest(Recipe[] inventedRecipes) {
			Player player = Game.GetComponent<Player>();

			bool playerStateChanged = false;

			foreach(Recipe recipe in inventedRecipes) {
				foreach(var ongoingQuest in GetQuestsOfType(QuestType.INVENT_GENERAL)) {
					if(ongoingQuest != null) {
						ongoingQuest.progress++;
						playerStateChanged = true;
					}
				}
				foreach(var ongoingQuest in GetQuestsOfType(QuestType.INVENT_TYPE)) {
					if(ongoingQuest != null && ongoingQuest.questConditional == recipe.type) {
						ongoingQuest.progress++;
						playerStateChanged = true;
					}
				}
				foreach(var ongoingQuest in GetQuestsOfType(QuestType.INVENT_GEO)) {
					if(ongoingQuest != null && ongoingQuest.questConditional == recipe.geography) {
						ongoingQuest.progress++;
						playerStateChanged = true;
					}
				}
			}

			// Saving once after all loops gives one save per call, and none when no quest matched.
			if(playerStateChanged) {
				Player.Save(player);
			}
		}

		/// <summary>
		/// Follows the same pattern per postcard: TRAVEL_CHEF compares the conditional with
		/// postcard.sender, and TRAVEL_LOCATION compares it with postcard.id.
		/// </summary>
		public void HandleTravelQuest(PlayerPostcard[] postcards) {
			bool playerStateChanged = false;

			foreach(PlayerPostcard postcard in postcards) {
				foreach(var ongoingQuest in GetQuestsOfType(QuestType.TRAVEL_GENERAL)) {
					if(ongoingQuest != null) {
						ongoingQuest.progress++;
						playerStateChanged = true;
					}
				}
				foreach(var ongoingQuest in GetQuestsOfType(QuestType.TRAVEL_CHEF)) {
					if(ongoingQuest != null && ongoingQuest.questConditional == postcard.sender) {
						ongoingQuest.progress++;
						playerStateChanged = true;
					}
				}
				foreach(var ongoingQuest in GetQuestsOfType(QuestType.TRAVEL_LOCATION)) {
					if(ongoingQuest != null && ongoingQuest.questConditional == postcard.id) {
						ongoingQuest.progress++;
						playerStateChanged = true;
					}
				}
			}

			if(playerStateChanged) {
				Player player = Game.GetComponent<Player>();
				Player.Save(player);
			}
		}

		/// <summary>
		/// The question itself is not inspected; each QUIZ_QUESTION quest gains one per call.
		/// </summary>
		public void HandleQuizQuestionQuest(QuizQuestion quizQuestion) {
			bool playerStateChanged = false;
			foreach(var ongoingQuest in GetQuestsOfType(QuestType.QUIZ_QUESTION)) {
				ongoingQuest.progress++;
				playerStateChanged = true;
			}

			if(playerStateChanged) {
				Player player = Game.GetComponent<Player>();
				Player.Save(player);
			}
		}

		/// <summary>
		/// The quiz set's contents are not used; each QUIZ_QUIZ quest gains one per call.
		/// </summary>
		public void HandleQuizSetQuest(QuizSet quizSet) {
			bool playerStateChanged = false;
			foreach(var ongoingQuest in GetQuestsOfType(QuestType.QUIZ_QUIZ)) {
				ongoingQuest.progress++;
				playerStateChanged = true;
			}

			if(playerStateChanged) {
				Player player = Game.GetComponent<Player>();
				Player.Save(player);
			}
		}

		public void HandleStoreQuest(StoreItem storeItem) {
			bool playerStateChanged = false;

			// Categories are compared exactly. Only furniture and skins count, and any other
			// category changes nothing and skips the save.
			if(storeItem.category == "furniture") {
				foreach(var ongoingQuest in GetQuestsOfType(QuestType.STORE_FURNITURE)) {
					ongoingQuest.progress++;
					playerStateChanged = true;
				}
			}
			if(storeItem.category == "skins") {
				foreach(var ongoingQuest in GetQuestsOfType(QuestType.STORE_SKIN)) {
					ongoingQuest.progress++;
					playerStateChanged = true;
				}
			}

			if(playerStateChanged) {
				Player player = Game.GetComponent<Player>();
				Player.Save(player);
			}
		}

		/// <summary>
		/// Returns a new array, but the quest objects in it are the ones held in
		/// player.ongoingQuests, so changing progress on them changes the player's saved state.
		/// </summary>
		private OngoingQuest[] GetQuestsOfType(QuestType questType) {
			Player player = Game.GetComponent<Player>();
			List<OngoingQuest> quests = new List<OngoingQuest>();

			foreach(OngoingQuest ongoingQuest in player.ongoingQuests) {
				if(ongoingQuest != null && ongoingQuest.questType == questType) {
					quests.Add(ongoingQuest);
				}
			}
			return quests.ToArray();
		}

		/// <summary>
		/// Matches by exact id and expects every entry in ongoingQuests to be non-null.
		/// </summary>
		public bool IsAlreadyOngoing(string questId) {
			Player player = Game.GetComponent<Player>();

			foreach(OngoingQuest ongoingQuest in player.ongoingQuests) {
				if(ongoingQuest.id == questId) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Uppercases the input first, so a lowercase name such as invent_general is looked up as
		/// INVENT_GENERAL.
		/// </summary>
		public static QuestType ConvertQuestTypeString(string questType) {
			return MiscUtils.GetEnumByString<QuestType>(questType.ToUpper());
		}

		/// <summary>
		/// Inclusive at both ends after casting the bounds to uint; for example, min 2 and max 5
		/// accept levels 2 through 5.
		/// </summary>
		public bool IsWithinFameReq(OngoingQuest ongoingQuest) {
			Player player = Game.GetComponent<Player>();
			return (player.currentFameLevel >= (uint)ongoingQuest.fameReqMin && player.currentFameLevel <= (uint)ongoingQuest.fameReqMax);
		}

		/// <summary>
		/// Applies the same inclusive test to a Quest's own fame bounds.
		/// </summary>
		public bool IsWithinFameReq(Quest quest) {
			Player player = Game.GetComponent<Player>();
			return (player.currentFameLevel >= (uint)quest.fameReqMin && player.currentFameLevel <= (uint)quest.fameReqMax);
		}
	}
}
