/*
 * Serializable record of one daily login reward: its id, reward type and quantity.
 */
using Wellador;

namespace VeldaVel
{
	[System.Serializable]
	public class DailyLogin
	{
		public string id;
		public string rewardType;
		public int rewardQuantity;
	}
}
