using System;


namespace ChefWars {

  /// <summary>
  /// An ingredient picked for inventing.
  /// </summary>
  [Serializable]
  public class SelectedIngredient {

    public Ingredient ingredient;
  }

}
