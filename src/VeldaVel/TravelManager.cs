/*
 * Starts chef travels and scores which postcards a traveling chef may send back. StartTravel
 * appends the traveler to the player's list and saves. The two-argument GeneratePostcards collects
 * postcard and recipe records from Game.instance and the player's received postcards, then passes
 * them to the five-argument overload, which holds the scoring and works on plain arrays. Each
 * postcard's score is the sum of its chance values for a matching chef and, for each recipe used,
 * a matching type, recipe id or geography. The score is capped at 100, and the results are
 * returned sorted from highest score to lowest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using RSG;
using Wellador;
using SafetyNet;
using Debug = Wellador.Debug;

namespace VeldaVel
{
    public class TravelManager : MonoBehaviour
    {

        /// <summary>
        /// Adds the traveler without checking for an existing entry for the same chef, then saves
        /// at once.
        /// </summary>
        public static void StartTravel(TravelingChef travelingChef)
        {
            Player player = Game.GetComponent<Player>();
            player.travelingChefs.Add(travelingChef);
            Player.Save(player);
        }

        public static GeneratedPostcard[] GeneratePostcards(string chefId, string[] recipeIds)
        {
            Postcard[] postcardRecords = null;

            Game.instance.postcardJsonRecords.GetAllRecords().Match
            (
                (records) => { postcardRecords = records.ToArray(); },
                () => { Debug.Log("Could not get all records for postcardJsonRecords."); }
            );

            Recipe[] recipeRecords = null;
            // With no recipe ids the recipe lookup is skipped and recipeRecords stays null, which
            // the overload treats as no recipe scoring.
            if (recipeIds != null && recipeIds.Length > 0)
            {
                Game.instance.recipeJsonRecords.GetRecordsByIds(recipeIds).Match
                (
                    (records) => { recipeRecords = records.ToArray(); },
                    () => { Debug.Log("Cannot get records by ids."); }
                );
            }
            
            PlayerPostcard[] receivedPostcards = Game.GetComponent<Player>().receivedPostcards.ToArray();
            return GeneratePostcards(chefId, recipeIds, receivedPostcards, postcardRecords, recipeRecords);
        }

        /// <summary>
        /// Scores every postcard record against the given chef and recipes. It returns postcards
        /// with a positive score, plus zero-score postcards from the "general" region, ordered by
        /// score from highest to lowest.
        /// </summary>
        public static GeneratedPostcard[] GeneratePostcards(string chefId, string[] recipeIds, PlayerPostcard[] receivedPostcards, Postcard[] postcardRecords, Recipe[] recipeRecords)
        {
            string log = string.Empty;

            // Maps recipe ids to records so that each used recipe id can be looked up;
            // Dictionary.Add throws if two records share an id.
            Dictionary<string, Recipe> recipeRecordsMap = new Dictionary<string, Recipe>();
            if (recipeRecords != null && recipeRecords.Length > 0)
            {
                foreach (Recipe recipeRecord in recipeRecords)
                {
                    recipeRecordsMap.Add(recipeRecord.id, recipeRecord);
                }

                foreach (string recipeId in recipeIds)
                {
                    log += recipeId + ",";
                }
            }
            DebugOverlay.Log("Chef: " + chefId + "; Recipes: " + log, true);
            
            List<GeneratedPostcard> generatedPostcards = new List<GeneratedPostcard>();
            Dictionary<string, int> matchChanceMap = new Dictionary<string, int>();

            foreach (Postcard postcardRecord in postcardRecords)
            {
                int calcPoints = 0;
                log = postcardRecord.id + " = (";

                // Chef points count only when the postcard names a chef, that chef is the
                // traveler, and the chance is positive.
                if (postcardRecord.chef != null && postcardRecord.chef != string.Empty && postcardRecord.chef == chefId && postcardRecord.chefChance > 0)
                {
                    int points = postcardRecord.chefChance;
                    Debug.Log("Added points from chefChance: " + points);
                    log += postcardRecord.chef + ",";
                    calcPoints += points;
                }
                
                // handle recipe criteria
                if (recipeRecords != null && recipeRecords.Length > 0)
                {
                    // iterate through each recipe used
                    foreach (string recipeId in recipeIds)
                    {
                        // Each entry in recipeIds is scored on its own, so two soup recipes
                        // against a postcard with recipe type soup and a chance of 30 add 60. A
                        // recipe id with no record throws KeyNotFoundException here.
                        Recipe recipeRecord = recipeRecordsMap[recipeId];

                        if (postcardRecord.recipeType != string.Empty)
                        {
                            // Each listed type that equals the recipe's type adds the full
                            // recipeTypeChance.
                            string[] recipeTypes = MiscUtils.ConvertStringToStringArray(postcardRecord.recipeType);
                            foreach (string recipeType in recipeTypes)
                            {
                                if (recipeRecord.type == recipeType && postcardRecord.recipeTypeChance > 0)
                                {
                                    int points = postcardRecord.recipeTypeChance;
                                    Debug.Log("Added points from recipeTypeChance: " + points + ". Thanks to " + recipeRecord.id);
                                    log += recipeRecord.type + ",";
                                    calcPoints += points;
                                }
                            }
                        }

                        if (postcardRecord.recipe != string.Empty)
                        {
                            // A postcard that lists this recipe's id adds recipeChance for each
                            // time the id appears in its list.
                            string[] recipeIdsInPostcardRecord = MiscUtils.ConvertStringToStringArray(postcardRecord.recipe);
                            foreach (string recipeIdInPostcardRecord in recipeIdsInPostcardRecord)
                            {
                                if (recipeRecord.id == recipeIdInPostcardRecord && postcardRecord.recipeChance > 0)
                                {
                                    int points = postcardRecord.recipeChance;
                                    Debug.Log("Added points from recipe hit: " + points + ". Thanks to " + recipeRecord.id);
                                    log += recipeRecord.id + ",";
                                    calcPoints += points;
                                }
                            }
                        }

                        

                        if (postcardRecord.recipeGeo != string.Empty)
                        {
                            // Geography matches add recipeGeoChance in the same way as recipe type
                            // matches.
                            string[] recipeGeos = MiscUtils.ConvertStringToStringArray(postcardRecord.recipeGeo);

                            foreach (string recipeGeo in recipeGeos)
                            {
                                if (recipeRecord.geography == recipeGeo && postcardRecord.recipeGeoChance > 0)
                                {
                                    int points = postcardRecord.recipeGeoChance;
                                    Debug.Log("Added points from recipe geo hit: " + points + ". Thanks to " + recipeRecord.id);
                                    calcPoints += points;
                                    log += recipeRecord.geography + ", ";
                                }
                            }
                        }
                        
                    }
                }

                // Caps the score at 100; for example, chef 50 plus recipe 40 plus geography 30
                // gives 120, which becomes 100.
                if (calcPoints > 100)
                {
                    calcPoints = 100;
                }

                log = log + ") " + calcPoints;

                // Only a positive score qualifies a postcard, except that zero-score postcards
                // from the "general" region are kept with a success chance of 0.
                if (calcPoints > 0)
                {
                    DebugOverlay.Log(log, false);
                    Wellador.Debug.Log(log);
                    generatedPostcards.Add(new GeneratedPostcard(postcardRecord, calcPoints));
                }
                else if (postcardRecord.region == "general")
                {
                    generatedPostcards.Add(new GeneratedPostcard(postcardRecord, calcPoints));
                }
            }

            // Sorts by successChance from highest to lowest. List.Sort is not stable, so postcards
            // with equal scores may come out in any order.
            generatedPostcards.Sort(
                delegate (GeneratedPostcard postcard1, GeneratedPostcard postcard2)
                {
                    if (postcard1.successChance > postcard2.successChance) return -1;
                    else if (postcard1.successChance < postcard2.successChance) return 1;
                    else return 0;
                }
            );

            log = string.Empty;
            if (generatedPostcards != null && generatedPostcards.Count > 0)
            {
                foreach(GeneratedPostcard postcard in generatedPostcards)
                {
                    log += postcard.postcard.id + ">";
                }
            }
            DebugOverlay.Log("Sorted: " + log, true);

            return generatedPostcards.ToArray();
        }
    }
}
