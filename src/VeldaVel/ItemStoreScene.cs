/*
 * Runs the in-game store screen. Start sorts every store record into gem, theme, skin and
 * furniture lists and fetches each item's image sprite from asset bundles. It then shows the gems
 * tab and starts the first-visit tutorial, whose callback grants tutorial gems. ShowStoreCategory
 * is the one redraw path: it rebuilds the dropdown, picks the item list (furniture filtered by the
 * selected owned theme, skins by the selected unlocked chef), and reuses or creates
 * StoreItemButton children. Buy clicks go through OnBuyButtonClicked, which equips owned items,
 * plays a rewarded ad, or confirms before ContinueWithPurchase charges gems or runs an in-app
 * purchase. Closing unloads the store bundles.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using System.Linq;
using Wellador;
using Spine.Unity;
using SafetyNet;
using Debug = Wellador.Debug;

namespace VeldaVel
{
  /// <summary>
  /// ShowStoreCategory reads _spriteDictionary, which is set only when the sprite fetch started in
  /// Start resolves, so no category can be drawn before then.
  /// </summary>
  public class ItemStoreScene : MonoBehaviour
  {
    // #region Public Member Variables

    public StoreItemButton storeItemPrefab;
    public RectTransform buttonContainer;

    /// <summary>
    /// Shared by two tabs: furniture lists owned themes and skins lists unlocked chefs. It is
    /// hidden for the gems tab and every other tab.
    /// </summary>
    public TMP_Dropdown dropdown;
    public TMP_Text gemCountLabel;
    /// <summary>
    /// Shown in place of the dropdown, with localized text for the gems and rooms tabs.
    /// </summary>
    public TMP_Text noteLabel;
    /// <summary>
    /// Activated only when the first-time tutorial reward is granted.
    /// </summary>
    public SkeletonGraphic confetti;

    // #endregion

    // #region Private Member Variables

    bool _reloadBaseScene;
    /// <summary>
    /// The tab last drawn. OnDropdownChanged and ReloadShownCategory read it, and it is reset to
    /// NONE on close.
    /// </summary>
    StoreCategory _currentStoreCategory;
    /// <summary>
    /// Every store record as returned in Start. The category lists below are filled from the same
    /// records.
    /// </summary>
    List<StoreItem> _storeItems;
    List<StoreItem> _gemStoreItems;
    List<StoreItem> _themeStoreItems;
    List<StoreItem> _furnitureStoreItems;
    List<StoreItem> _skinStoreItems;
    /// <summary>
    /// The options currently in the dropdown, in the same order, so a dropdown index maps straight
    /// into this list through GetDropdownContent.
    /// </summary>
    List<TMP_Dropdown.OptionData> _dropdownContents;
    /// <summary>
    /// One entry per theme record (id and name) in record order, built once in Start. The furniture
    /// dropdown takes its owned entries from here.
    /// </summary>
    List<TMP_Dropdown.OptionData> _roomThemesList;

    /// <summary>
    /// Sprites looked up by each item's image name. An item whose image is missing here is skipped
    /// when drawing.
    /// </summary>
    Dictionary<string, Sprite> _spriteDictionary;
    Dictionary<string, Sprite> _collectibleSpriteDictionary;

    /// <summary>
    /// A position in the rebuilt furniture option list, not a theme id. The active theme is always
    /// moved to index 0, so the default 0 opens on the active theme, and the same index can point
    /// at another theme after the active theme changes.
    /// </summary>
    int _furnitureDropdownIndex;
    /// <summary>
    /// A position in the skins option list, which follows the order of player.unlockedChefs.
    /// </summary>
    int _skinsDropdownIndex;

    //#endregion



    // #region Monobehavior Methods

    void Start()
    {
      // These names are checked against the public fields, so they must follow any rename of those
      // fields.
      var requiredFields = new string[] {
        "storeItemPrefab",
        "buttonContainer",
        "dropdown",
        "gemCountLabel",
        "noteLabel",
        "confetti"
      };

      MiscUtils.AssertIfNullFields(this, requiredFields);

      // The lists are created before the records are read because the Match callback below appends
      // to them.
      _gemStoreItems = new List<StoreItem>();
      _themeStoreItems = new List<StoreItem>();
      _furnitureStoreItems = new List<StoreItem>();
      _skinStoreItems = new List<StoreItem>();
      _roomThemesList = new List<TMP_Dropdown.OptionData>();
      _dropdownContents = new List<TMP_Dropdown.OptionData>();

      UpdateGemCountLabel();
      // The listener is added once here; SetupDropdown only swaps the options.
      InitialSetupDropdown();

      var assetsToLoad = new List<string>();
      JsonRecord<StoreItem> storeRecords = Game.instance.storeRecords;
      Player player = Game.GetComponent<Player>();

      // When records are returned they are sorted into lists. Otherwise the error is logged, every
      // list stays empty, and the fetch below is asked for no assets.
      storeRecords.GetAllRecords().Match(
          (List<StoreItem> storeItems) =>
          {
              _storeItems = storeItems;

              foreach (StoreItem item in storeItems)
              {
                  // Categories are compared as exact lowercase strings. A record with any other
                  // category is shown in no tab.
                  switch (item.category)
                  {
                      case "gems":
                          {
                              _gemStoreItems.Add(item);
                              break;
                          }
                      case "theme":
                          {
                              _themeStoreItems.Add(item);
                              // Each theme also becomes a dropdown option, which the furniture tab
                              // later filters by ownership.
                              _roomThemesList.Add(new DropdownContent(id: item.id, text: item.name));
                              break;
                          }
                      case "skins":
                          {
                              _skinStoreItems.Add(item);
                              break;
                          }
                      case "furniture":
                          {
                              _furnitureStoreItems.Add(item);
                              break;
                          }
                  }

                  // This sits outside the switch, so every record's image is fetched, whatever its
                  // category.
                  assetsToLoad.Add(item.image);
              }
          },
          () =>
          {
              Debug.LogError("Cannot get the store records.");
          }
      );

      // OnCloseButtonClicked unloads these same four bundles.
      var bundleTypes = new string[]
      {
        BundleType.STORE_SCENE_BUNDLE,
        BundleType.BASE_DEFAULT_BUNDLE,
        BundleType.BASE_FOREST_BUNDLE,
        BundleType.CHEF_POSES_BUNDLE
      };

      AssetBundleManager assetBundleManager = Game.GetComponent<AssetBundleManager>();
      // If this fetch fails, the error is logged and the loading overlay hidden; no category is
      // shown.
      assetBundleManager.FetchAssets<Sprite>(bundleTypes, assetsToLoad.ToArray())
        .Then((Sprite[] sprites) =>
        {
          // ShowStoreCategory looks sprites up by storeItem.image, so the dictionary keys must
          // match the records' image names.
          _spriteDictionary = MiscUtils.CreateSpriteDictionary(sprites);
          Game.instance.loadingOverlay.Hide();
          // The overlay is hidden before the first draw, and the store always opens on the gems
          // tab.
          ShowStoreCategory(StoreCategory.GEMS);

          TutorialManager tutorialManager = Game.GetComponent<TutorialManager>();
          tutorialManager.StartTutorial(TutorialId.STORE_FIRST_TIME, () =>
          {
            // The configured tutorial reward is cast to uint and added, then saved at once so the
            // grant persists.
            player.currentGemCount += (uint)Game.instance.globalConfig.tutorialGems;
            Player.Save(player);
            UpdateGemCountLabel();
            confetti.gameObject.SetActive(true);
            // Plays confetti_pop once on track 0 without looping.
            confetti.AnimationState.SetAnimation(0, "confetti_pop", false);
          });
        })
        .Catch((Exception exception) =>
        {
          Debug.LogError(exception);
          Game.instance.loadingOverlay.Hide();
        });
    }

    void Update()
    {
      // Releasing Escape, which Unity also reports for the Android back button, closes the store
      // like the close button.
      if (Input.GetKeyUp(KeyCode.Escape))
      {
        OnCloseButtonClicked();
      }
    }

    // #endregion

    // #region Core Methods

    private void InitialSetupDropdown()
    {
      dropdown.onValueChanged.AddListener(OnDropdownChanged);
    }

    /// <summary>
    /// SetupDropdown runs first so that GetDropdownContent below reads the option list just built
    /// for this category.
    /// </summary>
    private void ShowStoreCategory(StoreCategory storeCategory)
    {
      _currentStoreCategory = storeCategory;
      SetupDropdown(storeCategory);

      Player player = Game.GetComponent<Player>();
      List<StoreItem> storeItems = null;
      TMP_Dropdown.OptionData selectedDropdownOption = null;
      DropdownContent dropdownContent = null;
      IAPManager iapManager = Game.GetComponent<IAPManager>();

      switch (storeCategory)
      {
        // Unowned themes come first, then owned ones.
        case StoreCategory.ROOMS:
          {
            storeItems = GetThemeStoreItems();
            break;
          }
        case StoreCategory.FURNITURE:
          {
            // The selected option's id is a theme record id. GetFurnitureStoreItems keeps
            // furniture whose second underscore part matches that id's second part.
            selectedDropdownOption = GetDropdownContent(index: _furnitureDropdownIndex);
            dropdownContent = selectedDropdownOption as DropdownContent;
            storeItems = GetFurnitureStoreItems(themeId: dropdownContent.id);
            break;
          }
        case StoreCategory.SKINS:
          {
            // With no unlocked chefs, storeItems stays null and every button stays hidden.
            if (player.unlockedChefs.Count > 0)
            {
              selectedDropdownOption = GetDropdownContent(index: _skinsDropdownIndex);
              dropdownContent = selectedDropdownOption as DropdownContent;
              // The id is lowercased because GetSkinStoreItems compares it with the second
              // underscore part of each skin's image name.
              storeItems = GetSkinStoreItems(chefId: dropdownContent.id.ToLower());
            }

            break;
          }
        default:
          {
            // Covers GEMS and any other value, such as NONE.
            storeItems = _gemStoreItems;
            break;
          }
      }

      // Every existing button is hidden first. The ones needed are re-activated below in order, so
      // leftovers from a longer list stay hidden.
      StoreItemButton[] storeItemButtons = buttonContainer.GetComponentsInChildren<StoreItemButton>();

      foreach (StoreItemButton storeItemButton in storeItemButtons)
      {
        storeItemButton.gameObject.SetActive(false);
      }

      // Counts the buttons drawn, not the items, so a skipped item does not use up a button slot.
      var counter = 0;
      if (storeItems != null && storeItems.Count > 0)
      {
        foreach (StoreItem storeItem in storeItems)
        {
          StoreItemButton storeItemButton = null;
          string storeItemButtonName = "StoreItemButton" + counter;

          if (!_spriteDictionary.ContainsKey(storeItem.image))
          {
            Debug.LogError("Store item " + storeItem.name + " is not in the sprite dictionary! Skipping!");
            continue;
          }

          // Grab the button object or grab and instantiate the prefab
          if (storeItemButtons != null && storeItemButtons.Length > 0 && counter < storeItemButtons.Length)
          {
            storeItemButton = storeItemButtons[counter];
            storeItemButton.gameObject.SetActive(true);
          }
          else
          {
            storeItemButton = Instantiate<StoreItemButton>(storeItemPrefab);
            storeItemButton.transform.SetParent(buttonContainer);
            storeItemButton.transform.localScale = new Vector3(1f, 1f, 1f);
            storeItemButton.name = storeItemButtonName;
          }

          // The default price text is the gem cost as a number.
          var cost = storeItem.gemCost.ToString();

          // For real-money gem packs the id is uppercased and mapped to a VirtualGood. The price
          // shown is "<ISO code> <localized price>" when store metadata exists, otherwise "USD"
          // followed by usdCost with no space.
          if (storeItem.category == "gems" && storeItem.id != "watch_ad")
          {
            VirtualGood virtualGood = MiscUtils.GetEnumByString<VirtualGood>(storeItem.id.ToUpper());
            Product productInfo = iapManager.GetProduct(virtualGood);
            if (productInfo != null && productInfo.metadata != null)
            {
              cost = productInfo.metadata.isoCurrencyCode + " " + productInfo.metadata.localizedPrice;
            }
            else
            {
              cost = "USD" + storeItem.usdCost;
            }
          }

          Debug.LogWarning("Getting " + storeItem.image);

          Sprite sprite = _spriteDictionary[storeItem.image];

          // Each button gets OnBuyButtonClicked as its click callback.
          storeItemButton.Setup(storeItem, cost, sprite, storeCategory, OnBuyButtonClicked);

          LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();
          AssetBundleManager assetBundleManager = Game.GetComponent<AssetBundleManager>();

          // Label checks run in order: watch-ad first, then equipped, then purchased. An item
          // matching none keeps whatever label Setup gives it. Each label is set later, when its
          // localized text resolves, on that iteration's own button.
          if (storeItem.category == "gems" && storeItem.id == "watch_ad")
          {
            if (Game.GetComponent<AdsManager>().HasLoadedVideo())
            {
              localizationManager.GetLocalizedText("UI_STORE_SCENE_WATCH", assetBundleManager)
                .Then((string str) => { storeItemButton.SetButtonLabel(str, isEnabled: true); });
            }
            else
            {
              localizationManager.GetLocalizedText("UI_STORE_SCENE_LOADING", assetBundleManager)
                .Then((string str) => { storeItemButton.SetButtonLabel(str, isEnabled: false); });
            }
          }
          else if (IsStoreItemEquipped(storeItem))
          {
            localizationManager.GetLocalizedText("UI_STORE_SCENE_EQUIPPED", assetBundleManager)
              .Then((string str) => { storeItemButton.SetButtonLabel(str, isEnabled: false); });
          }
          else if (IsStoreItemPurchased(storeItem))
          {
            // Owned furniture cannot be equipped, so it shows a disabled "bought" label. Owned
            // themes and skins show an enabled "equip" label.
            if (storeCategory == StoreCategory.FURNITURE)
            {
              localizationManager.GetLocalizedText("UI_STORE_SCENE_BOUGHT", assetBundleManager)
                .Then((string str) => { storeItemButton.SetButtonLabel(str, isEnabled: false); });
            }
            else
            {
              localizationManager.GetLocalizedText("UI_STORE_SCENE_EQUIP", assetBundleManager)
                .Then((string str) => { storeItemButton.SetButtonLabel(str, isEnabled: true); });
            }
          }

          counter++;
        }
      }
    }

    /// <summary>
    /// Each call resets the dropdown to shown and the note to hidden. Skins and furniture then
    /// rebuild the options; gems and every other tab hide the dropdown and show a localized note.
    /// </summary>
    private void SetupDropdown(StoreCategory storeCategory)
    {
      dropdown.gameObject.SetActive(true);
      noteLabel.gameObject.SetActive(false);

      LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();
      AssetBundleManager assetBundleManager = Game.GetComponent<AssetBundleManager>();

      Player player = Game.GetComponent<Player>();

      if (storeCategory == StoreCategory.SKINS)
      {
        // Setup options for skins
        dropdown.ClearOptions();
        _dropdownContents = new List<TMP_Dropdown.OptionData>();

        // One option per unlocked chef, in the player's order, taking its text from the chef
        // record's name.
        foreach (string chefId in player.unlockedChefs)
        {
          DropdownContent dropdownContent = null;
          Game.instance.chefRecords.GetRecordById(chefId)
            .MatchSome((Chef record) => { dropdownContent = new DropdownContent(record.id, record.name); });

          _dropdownContents.Add(dropdownContent);
        }

        dropdown.AddOptions(_dropdownContents);
        // Selecting the kept index can fire onValueChanged; OnDropdownChanged ignores an unchanged
        // index.
        dropdown.value = _skinsDropdownIndex;
      }
      else if (storeCategory == StoreCategory.FURNITURE)
      {
        // Setup options for furniture
        dropdown.ClearOptions();
        _dropdownContents = new List<TMP_Dropdown.OptionData>();

        foreach (TMP_Dropdown.OptionData optionData in _roomThemesList)
        {
          DropdownContent dropdownContent = (DropdownContent)optionData;
          // Only themes the player owns are listed. The active theme is inserted at the front.
          if (player.HasPurchasedTheme(dropdownContent.id))
          {
            // For example, an active theme "forest" is compared with the id
            // "collectible_forest_bg".
            if (("collectible_" + player.currentActiveTheme + "_bg") == dropdownContent.id)
            {
              _dropdownContents.Insert(0, dropdownContent);
            }
            else
            {
              _dropdownContents.Add(dropdownContent);
            }
          }
        }

        dropdown.AddOptions(_dropdownContents);
        // Setting value can fire onValueChanged; OnDropdownChanged ignores the index it already
        // keeps, so the category is not rebuilt again.
        dropdown.value = _furnitureDropdownIndex;
      }
      else if (storeCategory == StoreCategory.GEMS)
      {
        dropdown.gameObject.SetActive(false);
        noteLabel.gameObject.SetActive(true);
        // The note text is filled when the localized string resolves.
        localizationManager.GetLocalizedText("UI_STORE_SCENE_NOTE", assetBundleManager)
          .Then((string str) => { noteLabel.text = str; });
      }
      else
      {
        // Reached by ROOMS and any other tab, which show the "more rooms" note.
        dropdown.gameObject.SetActive(false);
        noteLabel.gameObject.SetActive(true);
        localizationManager.GetLocalizedText("UI_STORE_SCENE_MORE_ROOMS", assetBundleManager)
          .Then((string str) => { noteLabel.text = str; });
      }
    }

    void OnDropdownChanged(int dropdownIndex)
    {
      // For tabs other than furniture and skins no index is kept, and the tab is simply redrawn.
      switch (_currentStoreCategory)
      {
        case StoreCategory.FURNITURE:
          // Rebuilding the options and setting the kept index fires this again; the same index
          // needs no second rebuild.
          if (_furnitureDropdownIndex == dropdownIndex)
          {
            return;
          }
          // The new index is stored before the redraw, since ShowStoreCategory reads it.
          _furnitureDropdownIndex = dropdownIndex;
          break;
        case StoreCategory.SKINS:
          if (_skinsDropdownIndex == dropdownIndex)
          {
            return;
          }
          _skinsDropdownIndex = dropdownIndex;
          break;
      }

      ReloadShownCategory();
    }

    /// <summary>
    /// Does nothing for an equipped item. Owned themes and skins are equipped at once. The watch-ad
    /// item plays a rewarded video. Everything else goes to a confirmation dialog, or to a
    /// not-enough-gems dialog.
    /// </summary>
    void OnBuyButtonClicked(StoreItemButton storeItemButton)
    {
      var localizationManager = Game.GetComponent<LocalizationManager>();
      var assetBundleManager = Game.GetComponent<AssetBundleManager>();

      var storeItem = storeItemButton.storeItem;
      var hasPurchasedThemeOrFurnitureOrSkin = IsStoreItemPurchased(storeItem);
      var isEquipped = IsStoreItemEquipped(storeItem);

      if (isEquipped)
      {
        return;
      }

      Player player = Game.GetComponent<Player>();
      // The confirmation text shows the gem cost followed by a TextMeshPro inline sprite tag. Gem
      // packs replace it with "USD" plus usdCost, not the store-localized price.
      var cost = (storeItem.gemCost).ToString() + "<sprite=0>";
      var continueWithPurchase = false;

      if (storeItem.category == "gems")
      {
        cost = "USD" + storeItem.usdCost;

        // The ad plays only if CanShowVideoAd allows it. While it plays, the button shows a
        // disabled "loading" label.
        if (storeItem.id == "watch_ad")
        {
          var adsManager = Game.GetComponent<AdsManager>();
          if (!adsManager.CanShowVideoAd())
          {
            DebugOverlay.Log("AdsManager: ERROR. Cannot show video ad.", true);
            return;
          }

          localizationManager.GetLocalizedText("UI_STORE_SCENE_LOADING", assetBundleManager)
            .Then((string str) => { storeItemButton.SetButtonLabel(str, false); });

          // The first callback shows the reward notification. The second redraws the gems tab if
          // it is still open, which refreshes the watch button's label.
          adsManager.ShowVideoAd(() =>
          {
            var sfxManager = Game.GetComponent<SfxManager>();
            AudioClip sfx = sfxManager.GetPreloadedSfx(SfxList.TREASURE_MEDIUM);
            var rewardCount = (uint)Game.instance.globalConfig.adRewardGems;

            var localizationArr = new string[] {
              "UI_WATCH_SUCCESS_HEADER",
              "UI_WATCH_SUCCESS_MESSAGE",
              "UI_OK"
            };

            var localizationVarsArr = new LocalizationVariables[] {
              null,
              new LocalizationVariables(rewardCount.ToString()),
              null
            };

            // Gems are added and saved only when the notification's OK button is pressed, after
            // the notification scene is unloaded.
            NotificationScene.LocalizeThenCreateAndShow(localizationArr, localizationVarsArr, tToCallOnButton1Clicked: () =>
            {
              SceneManager.UnloadScene("NotificationScene");
              player.currentGemCount += rewardCount;
              Player.Save(player);
              UpdateGemCountLabel();
            }, audioClipToPlay: sfx);
          }, () =>
          {
            if (_currentStoreCategory == StoreCategory.GEMS)
            {
              ReloadShownCategory();
            }
          });
        }
        else
        {
          continueWithPurchase = true;
        }
      }
      else if (storeItem.category == "theme" || storeItem.category == "skins")
      {
        if (hasPurchasedThemeOrFurnitureOrSkin)
        {
          // A theme id's second underscore part is the theme name. A skin id splits into chef and
          // skin, so "a_b" equips skin "b" for chef "a".
          var splittedStoreItemId = storeItem.id.Split(new char[] { '_' });

          if (storeItem.category == "theme")
          {
            player.currentActiveTheme = splittedStoreItemId[1];
          }
          else
          {
            var chefId = splittedStoreItemId[0];
            var skinId = splittedStoreItemId[1];
            SkinManager.EquipSkinForChef(chefId, skinId);
          }

          // The tab is redrawn so its labels switch to equipped, and the base scene is marked for
          // reload on close.
          ReloadShownCategory();
          _reloadBaseScene = true;
          Player.Save(player);
        }
        else
        {
          continueWithPurchase = true;
        }
      }
      else if (storeItem.category == "furniture")
      {
        continueWithPurchase = true;
      }

      if (continueWithPurchase)
      {
        // Gem packs always confirm because they are paid with money. Other items need gems at
        // least equal to gemCost.
        if (storeItem.category == "gems" || player.currentGemCount >= storeItem.gemCost)
        {
          var localizationArr = new string[] {
            "UI_ARE_YOU_SURE",
            "UI_PURCHASE_STORE_ITEM_AT_COST",
            "UI_YES",
            "UI_NO"
          };

          // Only the first two strings take variables: the item name and the cost text.
          var localizationVarsArr = new LocalizationVariables[] {
            null,
            new LocalizationVariables(storeItem.name, cost),
          };

          NotificationScene.LocalizeThenCreateAndShow(localizationArr, localizationVarsArr, tToCallOnButton1Clicked: () =>
          {
            // The purchase runs before the notification scene is unloaded.
            ContinueWithPurchase(storeItem);
            SceneManager.UnloadScene("NotificationScene");
          });
        }
        else
        {
          var localizationArr = new string[] {
            "UI_NOTIF_NOT_ENOUGH_GEMS_HEADER",
            "UI_GO_TO_STORE_BUY_GEMS",
            "UI_OK",
            "UI_CANCEL"
          };

          NotificationScene.LocalizeThenCreateAndShow(localizationArr, tToCallOnButton1Clicked: () =>
          {
            SceneManager.UnloadScene("NotificationScene");
            // The "go to store" button switches to the gems tab.
            ShowStoreCategory(StoreCategory.GEMS);
          });
        }
      }
    }

    /// <summary>
    /// Gem packs go through in-app purchase and return early. Themes, furniture and skins are
    /// recorded as owned, the tab is redrawn, gemCost is deducted, and the player is saved.
    /// </summary>
    void ContinueWithPurchase(StoreItem storeItem)
    {
      var questManager = Game.GetComponent<QuestManager>();
      var iapManager = Game.GetComponent<IAPManager>();
      var player = Game.GetComponent<Player>();

      var splitedString = storeItem.id.Split(new char[] { '_' });
      var gemCost = storeItem.gemCost;

      if (storeItem.category == "gems")
      {
        Game.instance.loadingOverlay.Show(false);
        VirtualGood virtualGood = MiscUtils.GetEnumByString<VirtualGood>(storeItem.id.ToUpper());
        DebugOverlay.Log("Continuin with purchase of " + virtualGood, true);
        // On success, gemReceived is added, ads are turned off and the player is saved. On
        // failure, the overlay is hidden and an error dialog is shown.
        iapManager.PurchaseProduct(
          virtualGood,
          (string id) =>
          {
            Game.instance.loadingOverlay.Hide();
            player.currentGemCount += (uint)storeItem.gemReceived;
            player.gameOptions.areAdsDisabled = true;
            gemCost = 0;
            UpdateGemCountLabel();
            Player.Save(player);
          },
          (string reason) =>
          {
            Game.instance.loadingOverlay.Hide();
            var messageToShow = "There was an error with your purchase.";

            // Any other reason is appended, so "X" gives "There was an error with your
            // purchase.\nError code: X".
            if (reason != "UserCancelled" && reason != "Unknown")
            {
              messageToShow = messageToShow + "\nError code: " + reason;
            }

            NotificationScene.CreateAndShow(
              tTitleString: "ERROR!",
              tMainString: messageToShow,
              tButton1String: "OK",
              tButton2String: null,
              audioClipToPlay: null,
              tToCallOnButton1Clicked: null,
              tToCallOnButton2Clicked: null);
          }
        );
        // The return skips the deduction and save below; the purchase callbacks save on their own.
        return;
      }
      else if (storeItem.category == "theme")
      {
        // Buying a theme also makes it the active theme.
        player.currentActiveTheme = splitedString[1];
        player.purchasedThemes.Add(new BaseTheme(storeItem.id));
        ReloadShownCategory();
        _reloadBaseScene = true;
      }
      else if (storeItem.category == "furniture")
      {
        player.purchasedFurnitures.Add(new Furniture(id: storeItem.id));
        // Furniture and skin purchases are reported to the quest manager; theme purchases are not.
        questManager.HandleStoreQuest(storeItem);
        ReloadShownCategory();
        _reloadBaseScene = true;
      }
      else if (storeItem.category == "skins")
      {
        SkinManager.PurchaseSkin(splitedString[0], splitedString[1]);
        questManager.HandleStoreQuest(storeItem);
        ReloadShownCategory();
        _reloadBaseScene = true;
      }

      if (gemCost > 0)
      {
        // The gem count is unsigned, and OnBuyButtonClicked already checked it covers the cost.
        // For example, 120 gems and a cost of 50 leave 70.
        player.currentGemCount -= (uint)gemCost;
      }

      UpdateGemCountLabel();
      Player.Save(player);
      Debug.Log("Clicked " + storeItem.id);
    }

    void ReloadShownCategory()
    {
      // Redraws the current tab, re-reading ownership and equip state so the labels update.
      ShowStoreCategory(_currentStoreCategory);
    }

    /// <summary>
    /// A theme is equipped when its second id part equals the active theme. A skin is equipped when
    /// its skin part equals the chef's equipped skin. Furniture and all other categories give
    /// false.
    /// </summary>
    private bool IsStoreItemEquipped(StoreItem storeItem)
    {
      Player player = Game.GetComponent<Player>();
      var splittedStoreItemId = storeItem.id.Split(new char[] { '_' });

      switch (storeItem.category)
      {
        case "theme":
          return splittedStoreItemId != null && player.currentActiveTheme == splittedStoreItemId[1];
        case "furniture":
          {
            break;
          }
        case "skins":
          {
            var chefId = splittedStoreItemId[0];
            var skinId = splittedStoreItemId[1];

            if (skinId == SkinManager.GetEquippedSkinForChef(chefId))
            {
              return true;
            }

            break;
          }
      }

      return false;
    }

    /// <summary>
    /// Gem items and unknown categories give false, so they never show "equip" or "bought".
    /// </summary>
    private bool IsStoreItemPurchased(StoreItem storeItem)
    {
      Player player = Game.GetComponent<Player>();

      switch (storeItem.category)
      {
        case "theme":
          return player.HasPurchasedTheme(storeItem.id);
        case "furniture":
          return player.HasPurchasedFurniture(storeItem.id);
        case "skins":
          var chefIdAndSkinId = storeItem.id.Split(new char[] { '_' });
          return SkinManager.IsSkinPurchased(chefIdAndSkinId[0], chefIdAndSkinId[1]);
      }

      return false;
    }

    void UpdateGemCountLabel()
    {
      Player player = Game.GetComponent<Player>();
      gemCountLabel.text = player.currentGemCount.ToString();
    }

    /// <summary>
    /// The index must fall inside the option list that SetupDropdown built for the current tab.
    /// </summary>
    TMP_Dropdown.OptionData GetDropdownContent(int index)
    {
      return _dropdownContents[index];
    }

    List<StoreItem> GetThemeStoreItems()
    {
      var player = Game.GetComponent<Player>();
      var unownedList = new List<StoreItem>();
      var ownedList = new List<StoreItem>();

      foreach (var theme in _themeStoreItems)
      {
        if (player.HasPurchasedTheme(theme.id))
        {
          ownedList.Add(theme);
        }
        else
        {
          unownedList.Add(theme);
        }
      }

      // Unowned themes come first, then owned ones, each group in record order.
      return unownedList.Concat(ownedList).ToList<StoreItem>();
    }

    /// <summary>
    /// Furniture ids with fewer than two underscore parts are skipped. The rest match when their
    /// second part equals the theme id's second part, so "x_forest" matches
    /// "collectible_forest_bg". Unbought items are listed before bought ones.
    /// </summary>
    List<StoreItem> GetFurnitureStoreItems(string themeId)
    {
      DropdownContent baseTheme = null;
      foreach (TMP_Dropdown.OptionData item in _roomThemesList)
      {
        var dropdownContent = (DropdownContent)item;
        if (dropdownContent == null)
        {
          continue;
        }

        if (dropdownContent.id == themeId)
        {
          baseTheme = dropdownContent;
        }
      }

      // themeId must match an entry in _roomThemesList; the furniture dropdown is built from that
      // list.
      var themeName = baseTheme.id;
      Player player = Game.GetComponent<Player>();
      List<StoreItem> storeItemList = new List<StoreItem>();
      List<StoreItem> purchasedList = new List<StoreItem>();

      foreach (StoreItem item in _furnitureStoreItems)
      {
        var splittedString = item.id.Split(new char[] { '_' });
        if (splittedString.Length < 2)
        {
          continue;
        }

        if (splittedString[1] == themeName.Split(new char[] { '_' })[1])
        {
          if (player.HasPurchasedFurniture(item.id))
          {
            purchasedList.Add(item);
          }
          else
          {
            storeItemList.Add(item);
          }
        }
      }

      return storeItemList.Concat(purchasedList).ToList<StoreItem>();
    }

    /// <summary>
    /// Skins are matched on the second underscore part of their image name, not their id. For
    /// example, image "s_chefa_red" matches chef "chefa". An empty result is logged, and the empty
    /// list is returned.
    /// </summary>
    List<StoreItem> GetSkinStoreItems(string chefId)
    {
      var storeItemList = new List<StoreItem>();

      foreach (StoreItem item in _skinStoreItems)
      {
        Debug.LogWarning("Splititng " + item.image);
        var splittedString = item.image.Split(new char[] { '_' });
        if (splittedString.Length < 2)
        {
          continue;
        }

        if (splittedString[1] == chefId)
        {
          storeItemList.Add(item);
        }
      }

      if (storeItemList.Count <= 0)
      {
        Debug.LogError("Did not get any skin items!");
      }

      return storeItemList;
    }

    // #endregion

    #region Event Handlers

    public void OnCategoryButtonClicked(string categoryString)
    {
      // The string is uppercased into the enum name, so "rooms" gives ROOMS.
      StoreCategory storeCategory = MiscUtils.GetEnumByString<StoreCategory>(categoryString.ToUpper());
      ShowStoreCategory(storeCategory);
    }

    public void OnItemStoreButtonClicked(StoreItem storeItem)
    {
      var storeItemName = storeItem.name;
      Debug.LogError("Clicked: " + storeItemName);

      Player player = Game.GetComponent<Player>();

      // Adds the furniture without charging gems and saves. For a theme, only the active theme is
      // set from its second id part.
      if (storeItem.category == "furniture" && !player.HasPurchasedFurniture(storeItem.id))
      {
        var furniture = new Furniture(id: storeItem.id);
        player.purchasedFurnitures.Add(furniture);
        Player.Save(player);
      }
      else if (storeItem.category == "theme")
      {
        string[] splittedThemeId = storeItem.id.Split(new char[] { '_' });
        player.currentActiveTheme = splittedThemeId[1];
      }
    }

    public void OnCloseButtonClicked()
    {
      // The tab is cleared before leaving, so dropdown events during unload match no kept index.
      _currentStoreCategory = StoreCategory.NONE;

      if (_reloadBaseScene)
      {
        // The base scene is rebuilt only if something was equipped or bought. Otherwise only the
        // store scene is unloaded.
        SceneSwitcher.SwitchToBaseScene(null, true);
      }
      else
      {
        SceneManager.UnloadScene("ItemStoreScene");
      }

      // These are the same bundles Start fetched from.
      List<string> bundleTypeList = new List<string>() {
          BundleType.STORE_SCENE_BUNDLE,
          BundleType.BASE_DEFAULT_BUNDLE,
          BundleType.BASE_FOREST_BUNDLE,
          BundleType.CHEF_POSES_BUNDLE
      };

      var player = Game.GetComponent<Player>();

      // If the base scene is still open or is being reloaded, the bundle for its active theme is
      // kept loaded so the room can still draw.
      if (_reloadBaseScene || SceneManager.GetCurrentSceneName() == "BaseScene")
      {
        // For example, active theme "forest" keeps "base_forest_bundle". A name that is not in the
        // list is left as it is.
        bundleTypeList.Remove("base_" + player.currentActiveTheme + "_bundle");
      }

      // Unload shits here.
      AssetBundleManager assetBundleManager = Game.GetComponent<AssetBundleManager>();
      foreach (string bundleType in bundleTypeList)
      {
        assetBundleManager.UnloadAssetBundle(bundleType, true);
      }
    }

    #endregion
  }

  /// <summary>
  /// A dropdown option that also carries a record id, so a selected option maps back to a theme or
  /// chef record.
  /// </summary>
  class DropdownContent : TMP_Dropdown.OptionData
  {
    public string id;

    public DropdownContent(string id, string text)
    {
      this.id = id;
      this.text = text;
    }
  }
}
