/*
 * Quiz set record with unlock costs, display icon, medal thresholds, and the ingredients and chef
 * that the set unlocks; GetMedalType maps a score to a medal.
 */
using Wellador;

namespace VeldaVel
{
	public class QuizSet
	{
		public string id;
		public string quizId;
		public string quizName;
		public string quizType;
		public string category;
		public int pointsUnlock;
		public int gemUnlock;

		public string quizIconType;
		public string quizIcon;

		public uint pointsBronze;
		public uint pointsSilver;
		public uint pointsGold;

		public string	ingredientUnlocked1;
		public string	ingredientUnlocked2;
		public string	ingredientUnlocked3;
		public string	ingredientUnlocked4;
		public string	ingredientUnlocked5;
		public string	chefUnlocked;

		/// <summary>
		/// Thresholds are checked from gold down, so the highest one met wins. With bronze 10,
		/// silver 20 and gold 30, a score of 25 gives SILVER and a score of 5 gives NONE.
		/// </summary>
		public MedalType GetMedalType(uint fameAmount)
		{
			MedalType medalType = MedalType.NONE;

			if (fameAmount >= pointsGold)
			{
				medalType = MedalType.GOLD;
			}
			else if (fameAmount >= pointsSilver)
			{
				medalType = MedalType.SILVER;
			}
			else if (fameAmount >= pointsBronze)
			{
				medalType = MedalType.BRONZE;
			}

			return medalType;
		}
	}
}
