/*
 * Pairs a postcard with an integer success chance, both set once by the constructor.
 */
using UnityEngine;

namespace VeldaVel
{
	public class GeneratedPostcard {
		public Postcard postcard;
		public int successChance;

		public GeneratedPostcard(Postcard postcard, int successChance) {
			this.postcard = postcard;
			this.successChance = successChance;
		}
	}
}
