// Part of the Google Mobile Ads stand-in (namespace GoogleMobileAds.Api); not an SDK type.
// Plain stand-in: holds the events of a shown ad until the next frame, as the SDK reports them
// after Show has returned (the game sets what a reward pays only after Show returns).

using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Runs the posted ad events at its next Update, on a GameObject kept across scene loads.
    /// </summary>
    internal class AdEventQueue : MonoBehaviour
    {
        private static AdEventQueue _instance;

        private readonly Queue<Action> _events = new Queue<Action>();

        /// <summary>
        /// Runs toRaise at the next frame, after the events posted before it.
        /// </summary>
        public static void Post(Action toRaise)
        {
            if (_instance == null)
            {
                var holder = new GameObject("GoogleMobileAds");
                DontDestroyOnLoad(holder);
                _instance = holder.AddComponent<AdEventQueue>();
            }

            _instance._events.Enqueue(toRaise);
        }

        private void Update()
        {
            // Only the events posted before this frame run now; those they post wait for the next.
            // Each is taken off before it runs, so one that throws leaves the rest for the next
            // frame.
            var count = _events.Count;
            for (int i = 0; i < count; i++)
            {
                var toRaise = _events.Dequeue();
                toRaise();
            }
        }
    }
}
