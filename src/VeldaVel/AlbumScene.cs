/*
 * Shows an album of unlocked chefs: one chef's pose, name, title and biography, plus thumbnails of
 * the postcards that chef sent, split into a gold row and a normal row. Start loads pose sprites
 * and then postcard sprites in sequence. Only after both arrive does it draw the chef named by the
 * scene parameter (or the first chef), hide the loading overlay and maybe start a tutorial. Swipes
 * and the previous/next buttons step through chefs with wrap-around, or, while the postcard scene
 * is on top, through the current chef's postcards. The sprite dictionaries, chef index and shown
 * postcard type and index are state set here and read by the navigation methods.
 */
using System.Collections.Generic;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Wellador;
using Debug = Wellador.Debug;

namespace VeldaVel {
	public class AlbumScene : SceneComponent {

		public RectTransform detailsContainer;
		public TMP_Text chefNameLabel;
		public TMP_Text chefTitleLabel;
		public TMP_Text chefDescriptionLabel;
		public Image chefPoseImage;
		public Transform goldPostcardsContainer;
		public Transform postcardsContainer;
		public PostcardThumbnail postcardThumbnailPrefab;

		/// <summary>
		/// Index into player.unlockedChefs; it stays 0 when no chef is passed in, so the first
		/// unlocked chef is shown.
		/// </summary>
		private int _chefIndex;
		private Dictionary<string, Sprite> _posesSprites;
		private Dictionary<string, Sprite> _postcardSpriteDict;
		/// <summary>
		/// Chef id taken from the scene parameters; null means no chef was requested.
		/// </summary>
		private string _chefToShow;
		/// <summary>
		/// Type and position within that type's list of the current chef's postcards, used as the
		/// start point when swiping inside the postcard scene.
		/// </summary>
		private PostcardType _shownPostcardType;
		private int _shownPostcardIndex;

		public override void ReceiveSceneParameters(SceneParameters sceneParameters) {
			this._chefToShow = this.GetSceneParameter<string>("chefToShow", sceneParameters, true);
		}

		void Start() {
			var fieldsToAssert = new[] {
				"detailsContainer", "chefNameLabel", "chefTitleLabel", "chefDescriptionLabel", "chefPoseImage", "goldPostcardsContainer", "postcardsContainer"
			};
			MiscUtils.AssertIfNullFields(this, fieldsToAssert);
			
			var screenSwipeDetector = gameObject.GetComponent<ScreenSwipeDetector>();
			screenSwipeDetector.onSwipedHorizontally += OnSwipedHorizontally;

			Player player = Game.GetComponent<Player>();

			// Pose ids are kept in the same order as unlockedChefs.
			string[] chefPoseIds = new string[player.unlockedChefs.Count];
			int p = 0;
			foreach(string chefId in player.unlockedChefs) {
				chefPoseIds[p] = SkinManager.GetPoseIdForChef(chefId, "neutral");
				p++;
			}

			// The four fixed ids are fetched with the received postcards: "france_paris" is the
			// fallback picture in GetPostcardSprite, "blank" fills empty gold slots, and the two
			// borders frame normal and gold cards.
			List<string> postcardIds = new List<string>();
			postcardIds.Add("france_paris");
			postcardIds.Add("blank");
			postcardIds.Add("border_normal");
			postcardIds.Add("border_gold");
			foreach(PlayerPostcard postcard in player.receivedPostcards) {
				postcardIds.Add(postcard.id);
			}

			AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();
			
			// The postcard fetch is returned from the first callback, so the next Then waits for
			// it and receives the postcard sprites rather than the pose sprites.
			assetManager.FetchAssets<Sprite>(
				BundleType.CHEF_POSES_BUNDLE, chefPoseIds, false, true
			).Then(sprites => {
				this._posesSprites = MiscUtils.CreateSpriteDictionary<Sprite>(sprites);
				
				return assetManager.FetchAssets<Sprite>(
					BundleType.POSTCARDS_BUNDLE, postcardIds.ToArray(), false, false
				);
			}).Then(sprites => {
				this._postcardSpriteDict = MiscUtils.CreateSpriteDictionary<Sprite>(sprites);

				// A chef id that is not unlocked gives -1, which the guard below keeps out, so
				// details are not drawn.
				if(this._chefToShow != null) {
				 	this._chefIndex = GetIndexByChefId(this._chefToShow);
				}
				Debug.Log("Chef index is " + this._chefIndex);

				// The range check also covers an empty unlockedChefs list, where the default index
				// 0 would be out of range.
				if(_chefIndex >= 0 && _chefIndex < player.unlockedChefs.Count) {
					string currentChefId = player.unlockedChefs[_chefIndex];
					UpdateDetailsSection(currentChefId);
					UpdatePostcardsSection(currentChefId);
				}
				Game.instance.loadingOverlay.Hide();

				HandleTutorials();
			}).Catch(exception => {
				Debug.LogError(exception.ToString());
				Game.instance.loadingOverlay.Hide();
			});
		}

		private void HandleTutorials() {
			TutorialManager tutorialManager = Game.GetComponent<TutorialManager>();

			// The first-time album tutorial starts only once, and only after content has been
			// drawn.
			if(!tutorialManager.HasFinishedTutorial(TutorialId.ALBUM_FIRST_TIME)) {
				tutorialManager.StartTutorial(TutorialId.ALBUM_FIRST_TIME, null);
			}
		}

		private void OnSwipedHorizontally(int direction) {
			Debug.Log("SWIPED "+direction);

			// A positive direction goes to the previous item and a negative one to the next; zero
			// moves nothing but still plays the whoosh sound.
			if(direction > 0) {
				Debug.Log("PREVIOUS");
				OnPreviousButtonClicked();
			}
			else if(direction < 0){
				Debug.Log("NEXT");
				OnNextButtonClicked();
			}

			AudioSource audioSource = gameObject.GetComponent<AudioSource>();
			var sfxManager = Game.GetComponent<SfxManager>();
			audioSource.PlayOneShot(sfxManager.GetPreloadedSfx(SfxList.WHOOSH));
		}

		/// <summary>
		/// Does nothing when no chef is unlocked, so the wrap below never indexes an empty list.
		/// </summary>
		public void OnPreviousButtonClicked() {
			Player player = Game.GetComponent<Player>();
			if(player.unlockedChefs.Count == 0) {
				return;
			}

			// With the postcard scene on top, the same input pages through postcards instead of
			// chefs. Example with 3 chefs at index 0: the index becomes -1, wraps to 2 and the
			// third chef is drawn.
			if(SceneManager.GetTopmostScene(true) != "PostcardScene") {
				_chefIndex--;
				if(_chefIndex < 0) {
					_chefIndex = player.unlockedChefs.Count-1;
				}
				string currentChefId = player.unlockedChefs[_chefIndex];
				UpdateDetailsSection(currentChefId);
				UpdatePostcardsSection(currentChefId);
			}
			else {
				SwitchShownPostcard(this._shownPostcardIndex-1);
			}
		}

		public void OnNextButtonClicked() {
			Player player = Game.GetComponent<Player>();
			if(player.unlockedChefs.Count == 0) {
				return;
			}

			if(SceneManager.GetTopmostScene(true) != "PostcardScene") {
				_chefIndex++;
				// Example with 3 chefs at index 2: the index becomes 3, is past the last position
				// 2, and wraps to 0.
				if(_chefIndex > player.unlockedChefs.Count-1) {
					_chefIndex = 0;
				}
				string currentChefId = player.unlockedChefs[_chefIndex];
				UpdateDetailsSection(currentChefId);
				UpdatePostcardsSection(currentChefId);
			}
			else { 
				Debug.LogError("That");
				SwitchShownPostcard(this._shownPostcardIndex+1);
			}
		}

		/// <summary>
		/// Index wraps within the current chef's gold or normal list, chosen by the type last set.
		/// </summary>
		private void SwitchShownPostcard(int postcardIndex) {
			var player = Game.GetComponent<Player>();
			
			// Rebuilds both lists on each call from the current chef's postcards, in the same
			// order UpdatePostcardsSection used when it numbered the thumbnails, so indexes line
			// up.
			var normalPostcards = new List<PlayerPostcard>();
			var goldPostcards = new List<PlayerPostcard>();
			foreach(PlayerPostcard playerPostcard in player.receivedPostcards) {
				if(playerPostcard.sender != player.unlockedChefs[_chefIndex]) {
					continue;
				}
				if(playerPostcard.isAspiration) {
					goldPostcards.Add(playerPostcard);
					continue;
				}
				normalPostcards.Add(playerPostcard);
			}
			
			PlayerPostcard postcardToShow = null;
			if(this._shownPostcardType == PostcardType.GOLD) {
				// Example with 3 gold postcards: index 3 wraps to 0 and index -1 wraps to 2.
				if(postcardIndex >= goldPostcards.Count)  {
					postcardIndex = 0;
				}
				else if(postcardIndex < 0) {
					postcardIndex = goldPostcards.Count-1;
				}

				postcardToShow = goldPostcards[postcardIndex];
			}
			else {
				if(postcardIndex >= normalPostcards.Count)  {
					postcardIndex = 0;
				}
				else if(postcardIndex < 0) {
					postcardIndex = normalPostcards.Count-1;
				}

				postcardToShow = normalPostcards[postcardIndex];
			}

			// With a single postcard in the list, any swipe wraps back to the same index, so the
			// scene is not reloaded.
			if(postcardIndex == this._shownPostcardIndex) {
				DebugOverlay.Log("The same. Returning.", true);
				return;
			}

			var postcardSprite = GetPostcardSprite(postcardToShow);
			var borderSprite = this._postcardSpriteDict["border_normal"];
			if(postcardToShow.isAspiration) {
				borderSprite = this._postcardSpriteDict["border_gold"];
			}
			var senderName = postcardToShow.sender;

			this._shownPostcardIndex = postcardIndex;
			// The open postcard scene is unloaded before the new one is shown, so only one stays
			// on top.
			Wellador.SceneManager.UnloadScene("PostcardScene");
			SceneSwitcher.ShowPostcardScene(postcardToShow, postcardSprite, borderSprite, senderName);
		}

		/// <summary>
		/// Linear search giving the first position of chefId in unlockedChefs, or -1 when it is not
		/// there.
		/// </summary>
		private int GetIndexByChefId(string chefId) {
			Player player = Game.GetComponent<Player>();

			int i = 0;
			foreach(string unlockedChefId in player.unlockedChefs) {
				if(unlockedChefId == chefId) {
					return i;
				}
				i++;
			}

			return -1;
		}

		private void UpdatePostcardsSection(string chefId) {
			Player player = Game.GetComponent<Player>();

			int j = 0;
			// Hides every normal thumbnail named Postcard0, Postcard1 and so on, left over from
			// the previous chef. The scan stops at the first missing name, so it relies on names
			// running without gaps from 0.
			while(true) {
				Transform postcardTransform = postcardsContainer.Find("Postcard"+j);
				if(postcardTransform == null) {
					break;
				}
				postcardTransform.gameObject.SetActive(false);
				j++;
			}
			
			// Makes sure three gold slots exist and resets each to a blank card with a gold border
			// and no click action. Slots the current chef has no gold postcard for stay blank.
			for(int k = 0; k < 3; k++) {
				PostcardThumbnail goldPostcardThumbnail = null;
				Transform goldPostcardTransform = goldPostcardsContainer.Find("GoldPostcard"+k);

				if(goldPostcardTransform == null) {
					goldPostcardThumbnail = Instantiate<PostcardThumbnail>(postcardThumbnailPrefab);
					goldPostcardThumbnail.name = "GoldPostcard"+k;
					goldPostcardThumbnail.transform.SetParent(goldPostcardsContainer);
					goldPostcardThumbnail.transform.localScale = new Vector3(1,1,1);
				}
				else {
					goldPostcardThumbnail = goldPostcardTransform.GetComponent<PostcardThumbnail>();
				}
				var blankSprite = this._postcardSpriteDict["blank"];
				var borderGoldSprite = this._postcardSpriteDict["border_gold"];
				goldPostcardThumbnail.SetupSprites(PostcardType.GOLD, blankSprite, borderGoldSprite);
				goldPostcardThumbnail.GetComponent<Button>().onClick.RemoveAllListeners();
			}

			int normalIndex = 0;
			int goldIndex = 0;
			// Each of this chef's postcards reuses the slot with its running index in its own row,
			// or a new instance when no slot exists. Gold ones go into the gold slots and normal
			// ones are parented to the normal row.
			foreach(PlayerPostcard postcard in player.receivedPostcards) {
				if(postcard.sender != chefId) {
					continue;
				}

				PostcardThumbnail postcardThumbnail = null;
				Transform postcardTransform = null;
				if(postcard.isAspiration) {
					postcardTransform = goldPostcardsContainer.Find("GoldPostcard"+goldIndex);
				} 
				else {
					postcardTransform = postcardsContainer.Find("Postcard"+normalIndex);
				}
				if(postcardTransform != null) {
					postcardThumbnail = postcardTransform.gameObject.GetComponent<PostcardThumbnail>();
					postcardThumbnail.gameObject.SetActive(true);
				}

				if(postcardThumbnail == null) {
					postcardThumbnail = Instantiate<PostcardThumbnail>(postcardThumbnailPrefab);
					postcardThumbnail.name = "Postcard"+normalIndex;
				}
				Sprite postcardSprite = GetPostcardSprite(postcard);
				Sprite borderSprite = this._postcardSpriteDict["border_normal"];
				PostcardType postcardType = PostcardType.NORMAL;
				if(postcard.isAspiration) {
					postcardType = PostcardType.GOLD;
					borderSprite = this._postcardSpriteDict["border_gold"];
				}
				postcardThumbnail.SetupSprites(postcardType, postcardSprite, borderSprite);
				// Copied into a per-iteration local so each click handler keeps its own index;
				// goldIndex and normalIndex keep changing after the closure is made.
				int shownIndex = postcard.isAspiration ? goldIndex : normalIndex;
				postcardThumbnail.SetOnClickListener(delegate() {
					this._shownPostcardType = postcardType;
					this._shownPostcardIndex = shownIndex;
					AudioSource audioSource = gameObject.GetComponent<AudioSource>();
					var sfxManager = Game.GetComponent<SfxManager>();
					audioSource.PlayOneShot(sfxManager.GetPreloadedSfx(SfxList.BUTTON_CHOOSE));

					SceneSwitcher.ShowPostcardScene(postcard, postcardSprite, borderSprite, chefId);
				});
				// Shown type and index end up as those of this chef's last postcard in the list,
				// until a thumbnail's click sets them to its own as the start point for swipes.
				if(postcard.isAspiration) {
					this._shownPostcardType = PostcardType.GOLD;
					this._shownPostcardIndex = goldIndex;
					
					goldIndex++;
				}
				else {
					this._shownPostcardType = PostcardType.NORMAL;
					this._shownPostcardIndex = normalIndex;

					postcardThumbnail.transform.SetParent(postcardsContainer);
					postcardThumbnail.transform.localScale = new Vector3(1,1,1);
					normalIndex++;
				}
			}
		}

		private void UpdateDetailsSection(string chefId) {
			// Looked up by the same neutral pose id used for the fetch in Start.
			Sprite avatarSprite = this._posesSprites[SkinManager.GetPoseIdForChef(chefId, "neutral")];
			if(avatarSprite != null) {
				chefPoseImage.sprite = avatarSprite;

				Game.instance.chefRecords.GetRecordById(chefId).Match(
					chef => {
						chefNameLabel.text = chef.name;
						chefTitleLabel.text = chef.title;
						chefDescriptionLabel.text = chef.biography;
					}, 
					() => Debug.LogError("Could not get the record for " + chefId)
				);
			}
			// Forces the layout to rebuild now so the container fits the new label texts in this
			// frame.
			LayoutRebuilder.ForceRebuildLayoutImmediate(detailsContainer);
		}

		/// <summary>
		/// Returns the postcard's own sprite when one was loaded under its id, otherwise the
		/// "france_paris" sprite.
		/// </summary>
		private Sprite GetPostcardSprite(PlayerPostcard postcard) {
			Sprite postcardSprite = null;

			if(this._postcardSpriteDict.ContainsKey(postcard.id)) {
				postcardSprite = this._postcardSpriteDict[postcard.id];
			}
			else {
				postcardSprite = this._postcardSpriteDict["france_paris"];
			}

			return postcardSprite;
		}
	}
}
