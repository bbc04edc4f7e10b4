using UnityEngine;

namespace ChefWars {
  /// <summary>
  /// An empty component with no behavior.
  /// </summary>
  public class TestScript : MonoBehaviour {

    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update () {

    }

  }

}
