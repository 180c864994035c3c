/*
 * Shows a seven-day login reward track and pays out today's reward. ReceiveSceneParameters
 * supplies the 1-based current day and a close callback. Start loads the "daily_login" records
 * from the base scene bundle, and once they arrive SetupScene matches records to buttons and
 * stores today's record. Start then hides the loading overlay and plays the confetti and cheer
 * sound. OnCollectButtonClicked credits fame or gems from that stored record, saves the player,
 * unloads the scene and shows a notification whose OK button closes it and runs the callback.
 */
using UnityEngine;
using Wellador;
using Spine.Unity;
using UnityEngine.Events;
using Debug = Wellador.Debug;

namespace VeldaVel
{
	public class DailyLoginScene : SceneComponent
	{
		public LoginRewardButton[] loginRewardButtons;
		public Sprite eggSprite, fameSprite;
		public SkeletonGraphic confetti;

		private JsonRecord<DailyLogin> _dailyLoginRecords;
		/// <summary>
		/// 1-based day in the cycle. Day 1 maps to record index 0 and record id "1".
		/// </summary>
		private int _currentDayNumber;
		/// <summary>
		/// Set by SetupScene to the record whose index equals _currentDayNumber - 1. It stays null
		/// when no button matches that day.
		/// </summary>
		private DailyLogin _currentReward;
		private UnityAction _toCallOnSceneClosed;
		
		#region public methods

		public void OnCollectButtonClicked ()
		{
			string rewardText = null;
			Sprite rewardSprite = null;

			// Assign the reward first
			Player player = Game.GetComponent<Player> ();
			// Any rewardType other than "fame" is paid as gems, shown with the egg sprite and
			// inline sprite 0.
			if (_currentReward.rewardType == "fame")
			{
				player.currentFameCount += (uint)_currentReward.rewardQuantity;
				rewardText = "<sprite=1>";
				rewardSprite = fameSprite;
			}
			else
			{
				player.currentGemCount += (uint)_currentReward.rewardQuantity;
				rewardText = "<sprite=0>";
				rewardSprite = eggSprite;
			}

			// Save the new player above
			Player.Save (player);

			// The callback is copied into a local so the notification's close handler holds it
			// directly and does not read this component's field after the scene is unloaded.
			UnityAction toCallOnSceneClosed = _toCallOnSceneClosed;

			// Unload this scene
			SceneManager.UnloadScene ("DailyLoginScene");

			// Show the notification
			SfxManager sfxManager = Game.GetComponent<SfxManager> ();
			AudioClip sfx = sfxManager.GetPreloadedSfx (SfxList.TREASURE_MEDIUM);
			string[] stringIds = new string[] {"UI_CONGRATULATIONS", "UI_DAILY_LOGIN_MESSAGE", "UI_OK"};
			// There is one entry per string id, and only the message takes variables. A fame
			// reward of 50 inserts "50" and "<sprite=1>".
			LocalizationVariables[] variablesToInsert = new LocalizationVariables[] { null, new LocalizationVariables(_currentReward.rewardQuantity.ToString(), rewardText), null };
			NotificationScene.LocalizeThenCreateAndShow (stringIds, variablesToInsert, () => {
				SceneManager.UnloadScene("NotificationScene");
				if (toCallOnSceneClosed != null)
					toCallOnSceneClosed();
			}, null, rewardSprite, sfx, true, false);
		}

		#endregion

		#region public overrides

		public override void ReceiveSceneParameters (SceneParameters sceneParameters)
		{
			_currentDayNumber = GetSceneParameter<int> ("currentDayNumber", sceneParameters);
			_toCallOnSceneClosed = GetSceneParameter<UnityAction> ("toCallOnSceneClosed", sceneParameters);
		}

		#endregion

		#region private methods

		private void Start ()
		{
			string[] fieldsToCheck = new string[] { "eggSprite", "fameSprite", "confetti" };
			MiscUtils.AssertIfNullFields (this, fieldsToCheck);

			AssetBundleManager assetBundleManager = Game.GetComponent<AssetBundleManager> ();

			_dailyLoginRecords = new JsonRecord<DailyLogin> ();
			// The load is asynchronous, so buttons are filled only after the records arrive. On
			// failure the exception is only logged.
			_dailyLoginRecords.LoadAllRecordsFromFile (BundleType.BASE_SCENE_BUNDLE, "daily_login", assetBundleManager).Then (() => {

				SetupScene ();

				Game.instance.loadingOverlay.Hide ();

				// Show the confetti
				confetti.gameObject.SetActive(true);
				confetti.AnimationState.SetAnimation(0, "confetti_pop", false);
				SfxManager sfxManager = Game.GetComponent<SfxManager> ();
				AudioSource audioSource = Game.GetComponent<AudioSource> ();
				audioSource.PlayOneShot (sfxManager.GetPreloadedSfx (SfxList.CHEER));

			}).Catch (exception => {
				Debug.LogError (exception);
			});
		}

		private void SetupScene ()
		{
			int currentLoginRecordIndex = 0;
			foreach (LoginRewardButton loginRewardButton in loginRewardButtons)
			{
				// At most seven buttons are filled, one per record id "1" to "7". Any extra
				// buttons are left untouched.
				if (currentLoginRecordIndex >= 7)
					break;

				// Get and assign the record to its button
				DailyLogin dailyLogin = null;
				// MatchSome assigns only when a record with that id exists; otherwise dailyLogin
				// stays null.
				_dailyLoginRecords.GetRecordById ((currentLoginRecordIndex + 1).ToString())
					.MatchSome (record => {
						dailyLogin = record;
					});

				// Get the sprite based on the reward type
				Sprite rewardSprite = eggSprite;
				if (dailyLogin.rewardType == "fame")
				{
					rewardSprite = fameSprite;
				}

				// Determine the mode of the daily login reward
				bool isCollected = false;
				bool isCurrent = false;

				// 'Today'
				if (currentLoginRecordIndex == _currentDayNumber - 1)
				{
					// For day 3, index 2 is current, indices 0 and 1 are collected, and indices 3
					// to 6 are neither.
					isCurrent = true;
					_currentReward = dailyLogin;
				}
				// Past days
				else if (currentLoginRecordIndex < _currentDayNumber-1)
				{
					isCollected = true;
				}

				// Setup the button...
				loginRewardButton.Setup (rewardSprite, dailyLogin.rewardQuantity, isCurrent, isCollected);

				currentLoginRecordIndex++;
			}
		}

		#endregion
	}
}
