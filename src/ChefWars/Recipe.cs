using System;


namespace ChefWars {

  /// <summary>
  /// A recipe record with up to five ingredient ids; an empty slot holds no ingredient.
  /// </summary>
  [Serializable]
  public class Recipe {

    public string id;
    public string recipeName;
    public string descriptiveName;
    public string description;
    public string type;
    public string geography;
    public string ingredient1;
    public string ingredient2;
    public string ingredient3;
    public string ingredient4;
    public string ingredient5;


    public bool ContainsIngredient(string ingredientId) {
      return string.IsNullOrEmpty(ingredientId) is false && Array.IndexOf(GetIngredients(), ingredientId) >= 0;
    }


    // The number of filled ingredient slots.
    public int GetIngredientsCount() {

      int count = 0;
      foreach (var ingredient in GetIngredients()) {
        if (string.IsNullOrEmpty(ingredient) is false) {
          count++;
        }
      }

      return count;
    }


    string[] GetIngredients() {
      return new string[] { ingredient1, ingredient2, ingredient3, ingredient4, ingredient5 };
    }
  }

}
