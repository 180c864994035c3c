/*
 * Resolves a FameLevel record from the game's fame level records, either directly by level number
 * or by finding which level a fame point total falls in. Each level stores the minimum fame points
 * it needs, a color and gem, and the chef and up to five ingredients it unlocks.
 */
using Wellador;

namespace VeldaVel
{
	[System.Serializable]
	public class FameLevel
	{
		public string id;
		public string fameColor;
		public string fameGem;
		public int famePointsMin;
		
		public string chefUnlocked;
		public string ingredientUnlocked1;
		public string ingredientUnlocked2;
		public string ingredientUnlocked3;
		public string ingredientUnlocked4;
		public string ingredientUnlocked5;

		/// <summary>
		/// Level ids are the level numbers as strings, so level 3 is looked up as "3". A missing
		/// record logs an error and the method returns null.
		/// </summary>
		public static FameLevel GetFameLevel(JsonRecord<FameLevel> fameLevelRecords, uint currentFameLevel)
		{
			FameLevel fameLevel = null;
			string recordId = currentFameLevel.ToString();
			fameLevelRecords.GetRecordById(recordId).Match
			(
				(tFameLevel) => {
					fameLevel = tFameLevel;
				},
				() => {
					Debug.LogError("Could not get record from " + recordId);
				}
			);

			return fameLevel;
		}
		
		/*
			Get the fame level based on the current fame amount
		*/
		public static FameLevel GetFameLevelWithAmount(JsonRecord<FameLevel> fameLevelRecords, uint currentFameAmount)
		{
			FameLevel currentFameLevel = null;

			// The scan relies on the loaded keys coming in ascending level order, so the first
			// level whose minimum is above the amount sits just past the player's level.
			string[] recordKeys = fameLevelRecords.GetLoadedRecordKeys();
			foreach (string recordId in recordKeys)
			{
				fameLevelRecords.GetRecordById(recordId).Match
				(
					(fameLevel) => {
						if (currentFameAmount < fameLevel.famePointsMin)
						{
							// For minima 0, 100 and 250, an amount of 120 first fails level 3's
							// minimum, so this gives id 2 and level 2 is returned.
							int previousId = int.Parse(fameLevel.id) - 1;

							fameLevelRecords.GetRecordById(previousId.ToString()).Match
							(
								(previousFameLevel) => {
									currentFameLevel = previousFameLevel;
								},
								() => {
									Debug.LogError("Error in getting record for " + previousId);
								}
							);
						}
					},
					() => {
						Debug.LogError("Could not get record from " + recordId);
					}
				);

				// The first level found ends the scan; later keys are not examined.
				if (currentFameLevel != null)
				{
					break;
				}
			}

			// Fame at or past the top level's minimum is the top level.
			if (currentFameLevel == null)
			{
				fameLevelRecords.GetRecordById(recordKeys[recordKeys.Length - 1]).MatchSome(fameLevel => { currentFameLevel = fameLevel; });
			}

			return currentFameLevel;
		}
	}
}
