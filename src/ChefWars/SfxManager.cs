/*
 * Looks up inspector-assigned audio clips by name and records each clip it finds in a dictionary
 * keyed by id. The dictionary is created in Start, so lookups must wait until Start has run.
 */
using System.Collections.Generic;
namespace ChefWars {
    public class SfxManager : UnityEngine.MonoBehaviour {
        public UnityEngine.AudioClip[] preloadedSfx;
        private Dictionary<string, UnityEngine.AudioClip> _preloadedSfxDict;

        private void Start() {
            _preloadedSfxDict = new Dictionary<string, UnityEngine.AudioClip>();
        }

        /// <summary>
        /// Returns the first clip in preloadedSfx whose name equals sfxId, or null when no clip
        /// matches.
        /// </summary>
        public UnityEngine.AudioClip GetPreloadedSfx(string sfxId) {
            UnityEngine.AudioClip sfx = null;
            if (_preloadedSfxDict.ContainsKey(sfxId)) {
                sfx = _preloadedSfxDict[sfxId];
            }

            foreach (UnityEngine.AudioClip sfxClip in preloadedSfx) {
                if (sfxClip.name == sfxId) {
                    // The key check stops Add from throwing on a repeated lookup of the same id.
                    if (!_preloadedSfxDict.ContainsKey(sfxId)) {
                        _preloadedSfxDict.Add(sfxId, sfxClip);
                    }

                    return sfxClip;
                }
            }

            return null;
        }
    }
}
