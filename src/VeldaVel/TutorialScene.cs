/*
 * Shows a tutorial as a sequence of pages, each pairing a chef pose sprite with a message.
 * ReceiveSceneParameters supplies the tutorial id and the end callback. Start asks TutorialManager
 * for the pages, fetches every pose sprite, and shows page zero once they arrive. Each
 * OnClickDetected advances one page, and after the last page the scene unloads and the callback
 * receives the tutorial id.
 */
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using Wellador;
using Debug = Wellador.Debug;

namespace VeldaVel
{
	public class TutorialPage
	{
		public string poseId;
		public string messageText;

		/// <summary>
		/// Copies the record's sylviePose and dialogue fields into a page.
		/// </summary>
		public TutorialPage(Tutorial tutorial)
		{
			poseId = tutorial.sylviePose;
			messageText = tutorial.dialogue;
		}

		public TutorialPage(string poseId, string messageText)
		{
			this.poseId = poseId;
			this.messageText = messageText;
		}
	}
	public class TutorialScene : SceneComponent
	{
		public Image chefPoseImage;
		public TMP_Text messageLabel;

		TutorialPage[] _tutorialPages;
		/// <summary>
		/// The index starts at zero by default, so the first page shown is page zero.
		/// </summary>
		int _tutorialPageIndex;
		private Dictionary<string, Sprite> _poseSpritesDict;
		private string _tutorialId;

		private UnityAction<string> _toCallOnSequenceEnded;

		public override void ReceiveSceneParameters(SceneParameters sceneParameters)
		{
            _tutorialId = GetSceneParameter<string>(
                "tutorialId", sceneParameters, false);
            _toCallOnSequenceEnded = GetSceneParameter<UnityAction<string>>(
                "toCallOnSequenceEnded", sceneParameters, false);
		}

		// Use this for initialization
		void Start()
		{
			// Assert that the required components are not null
			string[] requiredFieldNames = { "chefPoseImage", "messageLabel" };
            MiscUtils.AssertIfNullFields(this, requiredFieldNames);

            // Generate the tutorial sequence that will be shown to the user
            _tutorialPages = Game.GetComponent<TutorialManager>().GenerateTutorialPages(_tutorialId);

			// Get all the poses needed for the images
			string[] posesNeeded = new string[_tutorialPages.Length];
			int count = 0;
			foreach (var tutorialPage in _tutorialPages)
			{
				// One pose name per page, in page order, repeats included, so every pose the
				// sequence needs is requested in a single fetch.
				posesNeeded[count] = tutorialPage.poseId;
				count++;
			}

            // Fetch all the poses first
            AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();
			assetManager.FetchAssets<Sprite>(BundleType.CHEF_POSES_BUNDLE,
											 posesNeeded,
											 cacheAssets: false)
			.Then((Sprite[] poseSprites) =>
			{
					_poseSpritesDict
						= MiscUtils.CreateSpriteDictionary<Sprite>(poseSprites);
				Game.instance.loadingOverlay.Hide();
                StartTutorial();
			}).Catch((exception) =>
            {
                Debug.LogError("" + exception);
                Game.instance.loadingOverlay.Hide();
            });
		}

		void StartTutorial()
		{
			// Immediately show the first sprite
			ShowCurrentPage();
		}

		private void ShowCurrentPage()
		{
			TutorialPage currentPage = _tutorialPages[_tutorialPageIndex];
			Sprite correspondingSprite = null;
			// A page whose pose sprite was not loaded is skipped entirely. Both the image and the
			// text keep the previous page's content.
			if (!_poseSpritesDict.ContainsKey(currentPage.poseId))
			{
				return;
			}

			correspondingSprite = _poseSpritesDict[currentPage.poseId];
			chefPoseImage.sprite = correspondingSprite;
			messageLabel.text = currentPage.messageText;
		}

		private void CloseScene()
		{
			SceneManager.UnloadScene("TutorialScene");

            _toCallOnSequenceEnded(_tutorialId);
        }

		public void OnClickDetected()
		{
			_tutorialPageIndex++;

			// With three pages, the first two clicks show pages 1 and 2, and the third click makes
			// the index 3, which closes the scene.
			if (_tutorialPageIndex >= _tutorialPages.Length)
			{
				CloseScene();
			}
			else
			{
				ShowCurrentPage();
			}
		}
	}
}
