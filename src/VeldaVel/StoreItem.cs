/*
 * Plain data for one store entry: its names, image, description, money price and gem amounts.
 */
using RSG;
using Wellador;

namespace VeldaVel {
	public class StoreItem {
		public string id;
		public string category;
		public string gsShortCode;
		public string name;
		public string image;
		public string description;
		public string usdCost;
		public int gemReceived;
		public int gemCost;
	}
}
