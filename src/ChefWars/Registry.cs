/*
 * Shared hex RGBA colour strings, used inside rich-text color tags.
 */
using UnityEngine;

namespace ChefWars {

  public class Registry : MonoBehaviour {

    public const string COLOR_GREEN = "#008912FF";
    public const string COLOR_RED = "#FF0000FF";
    public const string COLOR_PURPLE = "#832389FF";
    public const string COLOR_BLUE = "#0E7EECFF";

  }

}
