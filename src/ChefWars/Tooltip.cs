using UnityEngine;


namespace ChefWars {

  // The inventory's tooltip panel.
  public class Tooltip : MonoBehaviour {
  }

}
