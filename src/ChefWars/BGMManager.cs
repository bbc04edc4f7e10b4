/*
 * Picks a random playlist of distinct background tracks on Start, loads their audio clips once
 * through a promise, and then plays them in order, looping back to the first. SetupPlaylist must
 * run before LoadAudioClips, because the fetch asks for exactly the names in playlist, and
 * PlayNextBgm looks clips up by those same names. Update only watches the AudioSource after
 * PlayNextBgm has been called once. Each time the clip stops, Update starts the next one.
 */
namespace ChefWars
{
    using System;
    using System.Collections.Generic;
    using Wellador;
    using RSG;
    using UnityEngine;

    /// <summary>
    /// Gameplay Music Manager
    /// </summary>
    public class BGMManager : MonoBehaviour
    {
        public string[] bgmList;
        public List<string> playlist;
        /// <summary>
        /// Number of distinct names SetupPlaylist draws from bgmList; its loop only ends once this
        /// many different entries have been collected.
        /// </summary>
        public int playlistLength = 3;

        /// <summary>
        /// Starts at -1 so the first PlayNextBgm call advances it to 0.
        /// </summary>
        private int _currentPlaylistIndex = -1;
        private string _currentlyPlaying;
        private Dictionary<string, AudioClip> _playlistDict;
        private bool _isPlayingBgm;

        public static bool isSetup = false;

        public string currentlyPlaying
        {
            get { return _currentlyPlaying; }
        }

        public IPromise LoadAudioClips()
        {
            Promise promise = new Promise();
            // Clips are already loaded, so the promise resolves at once instead of fetching the
            // bundle again.
            if (_playlistDict != null)
            {
                promise.Resolve();
                return promise;
            }
            var player = Game.GetComponent<Player>();
            var assetManager = Game.GetComponent<AssetBundleManager>();
            assetManager.FetchAssets<AudioClip>(BundleType.AUDIO_BGM_BUNDLE, playlist.ToArray(),
                    false, true)
                .Then(audioAssets =>
                {
                    _playlistDict = MiscUtils.CreateSpriteDictionary(audioAssets);

                    isSetup = true;
                    // unload unity asset bundle to avoid conflicts later on
                    assetManager.UnloadAssetBundle(BundleType.AUDIO_BGM_BUNDLE,
                        false);

                    promise.Resolve();
                }).Catch(exception =>
                {
                    Wellador.Debug.LogError(exception.ToString());
                    promise.Reject(exception);
                });

            return promise;
        }

        public void PlayNextBgm()
        {
            _currentPlaylistIndex++;
            // Wraps around, so with three entries the index runs 0, 1, 2, 0.
            if (_currentPlaylistIndex >= playlist.Count) _currentPlaylistIndex = 0;

            var source = gameObject.GetComponent<AudioSource>();
            if (source == null || _playlistDict == null) return;
            _currentlyPlaying = playlist[_currentPlaylistIndex];
            source.clip = _playlistDict[_currentlyPlaying];
            source.Play();
            _isPlayingBgm = true;
        }

        private void Start()
        {
            SetupPlaylist();
        }

        private void Update()
        {
            if (!_isPlayingBgm) return;
            var source = gameObject.GetComponent<AudioSource>();
            if (!source.isPlaying)
            {
                _isPlayingBgm = false;
                PlayNextBgm();
            }
        }

        private void SetupPlaylist()
        {
            playlist = new List<string>();
            while (true)
            {
                var randomValue = UnityEngine.Random.value;
                // UnityEngine.Random.value can return exactly 1.0; with five names that gives 5,
                // and the modulo maps it back to index 0, while 0.43 gives 2.15, truncated to
                // index 2.
                var bgmIndex = (int)(randomValue * bgmList.Length) % bgmList.Length;
                var bgm = bgmList[bgmIndex];

                if (!playlist.Contains(bgm)) playlist.Add(bgm);
                if (playlist.Count >= playlistLength) break;
            }
        }
    }
}
