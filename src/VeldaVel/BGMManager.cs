/*
 * Start builds the random playlist, LoadAudioClips then fetches the clips for those names from the
 * BGM asset bundle and caches them, and the first PlayNextBgm call starts playback. From then on
 * Update keeps the music going by moving to the next track whenever the AudioSource on this object
 * stops. The static isSetup flag turns true once any instance has cached its clips, and nothing
 * here clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wellador;
using RSG;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using SceneManager = Wellador.SceneManager;
using Debug = Wellador.Debug;
using Random = UnityEngine.Random;

namespace VeldaVel
{
    /// <summary>
    /// Plays a shuffled playlist of up to playlistLength distinct tracks from bgmList. It starts
    /// the next track whenever the current one ends, wrapping around to the start.
    /// </summary>
    public class BGMManager : MonoBehaviour
    {
        public string[] bgmList;
        public List<string> playlist;
        public int playlistLength = 3;
        
        private string _currentlyPlaying;
        /// <summary>
        /// Starting at -1 makes the first PlayNextBgm call play index 0.
        /// </summary>
        private int _currentPlaylistIndex = -1;
        private Dictionary<string, AudioClip> _playlistDict;

        public string currentlyPlaying
        {
            get
            {
                return _currentlyPlaying;
            }
        }        

        public IPromise LoadAudioClips()
        {
            var promise = new Promise();

            // Once the clips are cached the promise resolves at once, with no new fetch, even if
            // playlist has changed since.
            if (_playlistDict != null)
            {
                promise.Resolve();
                
                return promise;
            }

            var player = Game.GetComponent<Player>();
            var assetManager = Game.GetComponent<AssetBundleManager>();

            // The fetch uses the names in playlist, so Start's SetupPlaylist must have run first
            // for the random picks to be the ones loaded.
            assetManager.FetchAssets<AudioClip>(BundleType.AUDIO_BGM_BUNDLE, playlist.ToArray()).Then(
                delegate (AudioClip[] audioAssets)
                {
                    _playlistDict = MiscUtils.CreateSpriteDictionary<AudioClip>(audioAssets);
                    isSetup = true;
                    assetManager.UnloadAssetBundle(BundleType.AUDIO_BGM_BUNDLE, false);
                    promise.Resolve();
                }
            ).Catch(
                delegate (Exception exception)
                {
                    Debug.LogError(exception.ToString());
                    // The failure is logged and passed on, and _playlistDict stays null, so a
                    // later call tries the fetch again.
                    promise.Reject(exception);
                }
            );            

            return promise;
        }

        public void PlayNextBgm()
        {
            _currentPlaylistIndex++;
            if (_currentPlaylistIndex >= playlist.Count)
            {
                _currentPlaylistIndex = 0;
            }
            
            var source = gameObject.GetComponent<AudioSource>();
            var musicName = playlist[_currentPlaylistIndex];
            _currentlyPlaying = musicName;
            // Clips are read from _playlistDict by track name, so LoadAudioClips must have
            // resolved before the first call.
            source.clip = _playlistDict[musicName];
            source.Play();
            _isPlayingBgm = true;
        }

        void Start()
        {
            SetupPlaylist();            
        }

        private bool _isPlayingBgm = false;

        void Update()
        {
            if (!_isPlayingBgm)
            {
                return;
            }
                        
            var source = gameObject.GetComponent<AudioSource>();
            if (!source.isPlaying)
            {
                // The flag is cleared first and set again by PlayNextBgm, which wraps back to
                // index 0 after the last track.
                _isPlayingBgm = false;
                PlayNextBgm();
            }
        }

        private void SetupPlaylist()
        {
            playlist = new List<string>();
            // This draws tracks until playlistLength distinct names are picked, or every distinct
            // name if bgmList has fewer.
            while (true)
            {
                var musicIndex = Random.Range(0, bgmList.Length);
                var musicName = bgmList[musicIndex];
                if (!playlist.Contains(musicName))
                {
                    playlist.Add(musicName);
                }

                // Comparing with the distinct count lets a list with duplicates end the loop. For
                // example, [a, a, b] with playlistLength 3 stops at two tracks. A playlistLength
                // of 0 or less still gives one track, because the check runs after the first add.
                if (playlist.Count >= playlistLength || playlist.Count >= bgmList.Distinct().Count())
                {
                    break;
                }
            }
        }

        public static bool isSetup = false;
    }
}
