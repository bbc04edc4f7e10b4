/*
 * Serializable player options, where setting isSoundOn also sets the global AudioListener volume
 * to 1 or 0.
 */
using System;

using UnityEngine;


namespace ChefWars {
  [Serializable]
  public class GameOptions {

    // Cheat flags.
    public bool areAdsDisabled;

    // ###########
    // Saved Settings
    //

    // For settings.
    [SerializeField]
    private bool _isSoundOn = true;
    public bool isSoundOn {
      get {
        return _isSoundOn;
      }
      set {
        _isSoundOn = value;

        if (_isSoundOn is true) {
          AudioListener.volume = 1; // Max.
        } else {
          AudioListener.volume = 0;
        }
      }
    }

    public string selectedLanguage;

    public bool hasLoggedInSocialBefore;


    /// <summary>
    /// A value written straight into _isSoundOn, as when loading, changes no volume until this runs
    /// it through the setter.
    /// </summary>
    public void Initialize() {

      // Apply changes.
      isSoundOn = _isSoundOn;

    }

  }

}
