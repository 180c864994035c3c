/*
 * Looks up inspector-assigned audio clips by name and caches each clip it finds in a dictionary
 * created in Start. GetPreloadedSfx needs Start to have run first, since the dictionary is null
 * until then, and it returns null when no clip name matches.
 */
using UnityEngine;
using System.Collections.Generic;
using Wellador;

namespace VeldaVel
{
	public class SfxManager : MonoBehaviour
	{
		#region Public Variables
		public AudioClip[] preloadedSfx;
		#endregion

		#region Private Variables

		private Dictionary<string, AudioClip> _preloadedSfxDict;

		#endregion

		#region Public Methods

		public AudioClip GetPreloadedSfx(string sfxId) {
			AudioClip sfxClip = null;

			if(_preloadedSfxDict.ContainsKey(sfxId)) {
				sfxClip = _preloadedSfxDict[sfxId];
			}

			// The array is scanned even after a cache hit, and the first clip with a matching name
			// is returned.
			foreach(AudioClip a in preloadedSfx) {
				if(a.name == sfxId) {
					if(!_preloadedSfxDict.ContainsKey(sfxId)) {
						_preloadedSfxDict.Add(sfxId, a);
					}
					return a;
				}
			}
				
			return null;
		}

		#endregion

		#region Private Methods

		private void Start() {
			_preloadedSfxDict = new Dictionary<string, AudioClip>();
		}

		#endregion
	}
}
