using UnityEngine;


namespace ChefWars {

  /// <summary>
  /// The inventory's tooltip panel.
  /// </summary>
  public class Tooltip : MonoBehaviour {
  }

}
