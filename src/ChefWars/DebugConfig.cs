using UnityEngine;


namespace ChefWars {

  // Put on the Game object while testing to shift the game's date.
  public class DebugConfig : MonoBehaviour {

    // Days added to today's date.
    public int dayOffset;
  }

}
