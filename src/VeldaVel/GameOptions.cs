/*
 * Serializable player options; setting isSoundOn mutes or restores all audio through the global
 * AudioListener volume.
 */
using System;
using UnityEngine;

namespace VeldaVel
{
    [Serializable]
    public class GameOptions
    {
        public bool areAdsDisabled;

        [SerializeField]
        private bool _isSoundOn = true;
        public bool isSoundOn
        {
            get
            {
                return _isSoundOn;
            }
            set
            {
                _isSoundOn = value;
                if (_isSoundOn)
                {
                    AudioListener.volume = 1f;
                }
                else
                {
                    AudioListener.volume = 0f;
                }
            }
        }

        public void Initialize()
        {
            // Reassigning the stored value runs the setter, so a deserialized sound setting is
            // applied to the listener.
            isSoundOn = _isSoundOn;
        }
    }
}
