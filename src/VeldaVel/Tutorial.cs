/*
 * Serializable data for one tutorial step, with its texts, image names and pointer coordinates.
 */
using System;
using RSG;

namespace VeldaVel {
	[System.Serializable]
	public class Tutorial {
		public string id;
		public string eventType;
		public string section;
		public string sylviePose;
		public string image;
		public string dialogue;
		public int pointerX;
		public int pointerY;
	}
}
