namespace ChefWars
{
    using System.Collections.Generic;
    using UnityEngine;
    using Wellador;
    using System.Linq;

    /// <summary>
    /// Invention Manager
    /// </summary>
    public class InventionManager
    {
        /// <summary>
        /// Returns at most maxPossibleCountLimit recipes the player hasn't unlocked yet.
        /// </summary>
        public static Recipe[] GetPossibleRecipes(
            Recipe[] recipeRecords, List<string> selectedIngredients,
            int maxPossibleCountLimit)
        {
            var player = Game.GetComponent<Player>();

            // edge case : if there are no ingredients selected AT ALL, the possible recipes
            // are determined by simply recipes with any of the unlocked ingredients
            Recipe[] possibleRecipes = null;
            // With a selection, the candidates are recipes containing every selected ingredient.
            // With no selection, they are recipes whose every ingredient appears in the player's
            // unlocked list.
            if (selectedIngredients.Count > 0)
            {
                possibleRecipes = GetRecipesWithSomeIngredients(recipeRecords, selectedIngredients, false,
                        true, -1);
            }
            else
            {
                possibleRecipes = GetRecipesWithSomeIngredients(recipeRecords, player.unlockedIngredients, false,
                   false, -1);
            }

            var possibleRecipesList = new List<Recipe>();
            foreach (var recipe in possibleRecipes)
            {
                // With a selection, a recipe is kept only when all of its ingredients are
                // unlocked. For example, a 3-ingredient recipe with 2 unlocked is dropped.
                var unlockedIngredientCount = IngredientCountUnlockedByPlayer(recipe);
                // special case: if THERE ARE no selected ingredients during invention, count only the recipes with any of the unlocked ingredients
                // else apply the actual check
                if ((selectedIngredients.Count <= 0 && unlockedIngredientCount > 0) || (unlockedIngredientCount >= recipe.GetIngredientsCount()))
                {
                    Wellador.Debug.LogWarning("Possibility: " + recipe.recipeName);
                    possibleRecipesList.Add(recipe);
                }

                // save performance by adding this clause
                if (possibleRecipesList.Count >= maxPossibleCountLimit)
                    break;
            }


            Wellador.Debug.LogWarning("============================");
            return possibleRecipesList.ToArray();
        }

        // countLimit - set to any positive integer x to limit POSSIBLE recipes to
        // x or less. set to negative integer to get all possibilities
        public static Recipe[] GetRecipesWithSomeIngredients(
            Recipe[] recipeRecords, List<string> selectedIngredients, bool atLeastOne = false, bool hitAllSelected = true,
            int countLimit = -1)
        {
            // Recipes the player has already unlocked are skipped. For example, with bread and
            // cheese selected, a bread+cheese+egg recipe gets 2 matches. That passes
            // hitAllSelected (2 == 2) but not hitAllSelected=false (2 < 3).
            var possibleRecipes = new List<Recipe>();
            var player = Game.GetComponent<Player>();
            foreach (var recipe in recipeRecords)
            {
                // player has already unlocked this recipe
                if (player.unlockedRecipes.Contains(recipe.id)) continue;

                if (recipe.id == "gougeres")
                {
                    UnityEngine.Debug.Log("HERE");
                }

                if (recipe.id == "ensaymada")
                {
                    UnityEngine.Debug.Log("HERE");
                }

                // oppurtunity to match ASAP if atLeastOne == true
                var numOfMatches = 0;
                foreach (var selectedIngredient in selectedIngredients)
                {
                    if (recipe.ContainsIngredient(selectedIngredient))
                    {
                        numOfMatches++;
                        // In this mode numOfMatches is never above 1.
                        if (atLeastOne) break;
                    }
                }

                if (numOfMatches == recipe.GetIngredientsCount())
                {
                    UnityEngine.Debug.Log("HERE");
                }

                // When the selection is empty and hitAllSelected is true, 0 == 0 holds, so every
                // recipe not yet unlocked qualifies.
                if (
                    // only at least one needs to match the required ingredients
                    //"bread + anything = any single recipe with bread" 
                    (
                        atLeastOne && numOfMatches > 0)
                    ||
                    // hits all is needed to be matched out of the required ingredients
                    // hitAllCount = size of selected ingredients
                    (hitAllSelected == true 
                        && numOfMatches == selectedIngredients.Count)

                    // hits all is not needed to be matched out of the required ingredients
                    // but all the ingredients of the recipe is matched
                    // hitAllCount = recipe.GetIngredientsCount()
                        || (hitAllSelected == false
                        && numOfMatches >= recipe.GetIngredientsCount())
                    )
                {
                    possibleRecipes.Add(recipe);
                    if (countLimit > 0 && possibleRecipes.Count >= countLimit)
                        break;
                }
            }

            return possibleRecipes.ToArray();
        }

        /// <summary>
        /// For the Invent Scene / Popup
        /// Finds the recipes whose ingredients exactly match
        /// the selected ingredients.
        /// </summary>
        public static List<Recipe> GetRecipesWithAllIngredients(
            Recipe[] recipeRecords, List<SelectedIngredient> selectedIngredients)
        {
            // The ingredient count check prunes first. Each selected entry counts once, so a
            // duplicate selection adds a second match.
            var possibleRecipes = new List<Recipe>();
            var player = Game.GetComponent<Player>();
            foreach (var recipe in recipeRecords)
            {
                // player has already unlocked this recipe
                if (player.unlockedRecipes.Contains(recipe.id)) continue;

                var recipeIngredientCount = recipe.GetIngredientsCount();

                if (recipeIngredientCount != selectedIngredients.Count) continue;

                var allMatch = 0;
                foreach (var selectedIngredient in selectedIngredients)
                {
                    if (recipe.ContainsIngredient(selectedIngredient.ingredient.id))
                    {
                        allMatch++;
                    }
                }

                // exact match
                if (allMatch == recipeIngredientCount)
                {
                    possibleRecipes.Add(recipe);
                }
            }

            return possibleRecipes;
        }

        /// <summary>
        /// Counts the number of selected ingredients unlocked by player
        /// for the passed recipe.
        /// </summary>
        /// <param name="recipe">For what recipe do we check for.</param>
        /// <returns>The number of selected ingredients unlocked by player</returns>
        public static int IngredientCountUnlockedByPlayer(Recipe recipe)
        {
            // WARNING: this check is costly
            // the better way is to pre-calculate it for every recipe and store it
            var player = Game.GetComponent<Player>();
            // There are five ingredient slots and null slots are skipped, so the result is between
            // 0 and 5.
            var count = 0;

            // check if player has unlocked this recipe's ingredient 1
            if (recipe.ingredient1 != null && player.unlockedIngredients.Contains(recipe.ingredient1)) count++;
            if (recipe.ingredient2 != null && player.unlockedIngredients.Contains(recipe.ingredient2)) count++;
            if (recipe.ingredient3 != null && player.unlockedIngredients.Contains(recipe.ingredient3)) count++;
            if (recipe.ingredient4 != null && player.unlockedIngredients.Contains(recipe.ingredient4)) count++;
            if (recipe.ingredient5 != null && player.unlockedIngredients.Contains(recipe.ingredient5)) count++;

            return count;
        }
    }
}
