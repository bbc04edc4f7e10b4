using UnityEngine;


namespace ChefWars {

  /// <summary>
  /// Put on the Game object while testing to shift the game's date.
  /// </summary>
  public class DebugConfig : MonoBehaviour {

    // Days added to today's date.
    public int dayOffset;
  }

}
