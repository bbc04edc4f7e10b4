using System;


namespace ChefWars {

  // An ingredient picked for inventing.
  [Serializable]
  public class SelectedIngredient {

    public Ingredient ingredient;
  }

}
