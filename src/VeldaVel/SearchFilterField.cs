using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using TMPro;
using Wellador;
using DuoVia.FuzzyStrings; // Uses DiceCoefficient See: https://answers.unity.com/questions/625218/compare-strings-with-c-sharp-algorithm-like-that-b.html

namespace VeldaVel
{
  /// <summary>
  /// Filters inventory icons by a fuzzy Dice coefficient match against each icon's searchable
  /// strings and hands the matches to the callback.
  /// </summary>
  public class SearchFilterField : MonoBehaviour
  {
  #region Private Fields

    private TMP_InputField _searchInputField;
    private UnityEngine.Events.UnityAction<InventoryIconData[]> _toCallOnFinishedSearch;
    private InventoryIconData[] _inventoryIconDataArray;
    /// <summary>
    /// A threshold of 1.0 accepts only exact bigram matches unless a caller overrides it.
    /// </summary>
    private const float DEFAULT_COEFFICIENT = 1.0f;


  #endregion

  #region Public Functions

    public void Setup(InventoryIconData[] inventoryIconDataArray, UnityAction<InventoryIconData[]> toCallOnFinishedSearch)
    {
      _inventoryIconDataArray = inventoryIconDataArray;
      _toCallOnFinishedSearch = toCallOnFinishedSearch;
    }

    public void ManualSearch(string str, float coefficientOverride = -1f)
    {
      // The query is lowercased to match the searchable strings, which are lowercased before
      // comparison.
      _searchInputField.text = str.ToLower();
      OnSearchInputSubmitted(coefficientOverride);
    }

  #endregion

  #region Private Functions

    private void Start()
    {
      _searchInputField = gameObject.GetComponent<TMP_InputField>();
    }

  #endregion

  #region UI Callbacks

    public void OnSearchInputSubmitted() // Callback for when the Search Field is submitted (enter)     
    {
      OnSearchInputSubmitted(-1f);
    }

    public void OnSearchInputSubmitted(float coefficientOverride = -1f) // Callback for when the Search Field is submitted (enter)     
    {
      if(_searchInputField.wasCanceled) // This means the Back button was pressed, we don't really want to do any search here
      {
        return;
      }

      if(_inventoryIconDataArray == null || _inventoryIconDataArray.Length <= 0) // If inventory icon does not exists, don't do any search
      {
        return;
      }

      SfxManager sfxManager = Game.GetComponent<SfxManager>();
      AudioSource audioSource = Game.GetComponent<AudioSource>();
      audioSource.PlayOneShot(sfxManager.GetPreloadedSfx(SfxList.BUTTON_CHOOSE));

      // The text is read from the display component, which can carry zero-width spaces, so those
      // are trimmed off before matching.
      string submittedSearchString = _searchInputField.textComponent.text;

      submittedSearchString = submittedSearchString.Trim(new char[] {'\u200B'}).ToLower();

      Wellador.Debug.LogError("Submitted [" + submittedSearchString + "] With length: " + submittedSearchString.Length);

      // An empty query passes null rather than an empty array, meaning show everything.
      if(submittedSearchString == string.Empty || String.IsNullOrEmpty(submittedSearchString)) // If nothing is typed in the search, display all icons again
      {
        _toCallOnFinishedSearch(null);
        return;
      }

      // Otherwise, search among all ids
      List<InventoryIconData> searchResult = new List<InventoryIconData>();

      // DEBUG
      string allCloseResults = string.Empty;

      foreach (InventoryIconData inventoryIconData in _inventoryIconDataArray)
      {        
        foreach(string searchableStr in inventoryIconData.searchableStrings)
        {
          string lowerCaseSearchableStr = searchableStr.ToLower();

          double coefficient = submittedSearchString.DiceCoefficient(lowerCaseSearchableStr);

          Wellador.Debug.LogWarning("Search coefficient for " + lowerCaseSearchableStr + " is " + coefficient);
          float coefficientToUse = DEFAULT_COEFFICIENT;

          // Any override above -1 replaces the default, and that includes 0, which matches
          // everything.
          if(coefficientOverride > -1f)
          {
            coefficientToUse = coefficientOverride;
          }

          // if the coefficient is greater or equal than the required coefficient, we consider it a valid match
          if(coefficient >= coefficientToUse)
          {
            allCloseResults += lowerCaseSearchableStr + "; ";

            // Each icon is added at most once even when several of its strings match, and the
            // results keep inventory order.
            if(!searchResult.Contains(inventoryIconData)) // Even if we search multiple strings for the same inventory, we want each result in our search results only once.
            {
              searchResult.Add(inventoryIconData);
            }
          }
        }
      }

      Wellador.Debug.LogError("CLOSE RESULTS: " + allCloseResults);

      _toCallOnFinishedSearch(searchResult.ToArray());
    }
  #endregion
  }

}
