using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Wellador;


namespace ChefWars {

  /// <summary>
  /// Builds a button per category and toggles their visibility; choosing a category hides the panel
  /// before it notifies the caller.
  /// </summary>
  public class CategoryFilter : MonoBehaviour {

    // The prefab of category filter buttons.
    public CategoryFilterButton categoryFilterButtonPrefab;


    // Keep track of visibility.
    bool _isShown = false;


    // Called when the filter buttons are clicked.
    UnityAction<string> _toCallOnButtonClicked;


    // Creates a filter button for each category.
    public void Setup(
      string[] categories,
      UnityAction<string> toCallOnButtonClicked,
      bool ensureUnique = true
    ) {

      var existingCategories = new List<string>();

      foreach (var category in categories) {

        if (ensureUnique is true) {
          if (existingCategories.Contains(category) is true) {
            // With uniqueness on, a repeated name is skipped, so it gets no second button.
            continue;
          }
        }

        InstantiateButton(category);

        existingCategories.Add(category);
      }

      // Alter grid width.
      // If there are N categories, includes the ALL button, otherwise just the ALL button
      // so it won't need to set the width of a first row with an empty button.
      if (existingCategories.Count > 0) {
        // One or more categories give two columns; none gives one column, so the grid doesn't keep
        // an empty slot beside the single button.
        GetComponent<GridLayoutGroup>().constraintCount = 2;
      } else {
        GetComponent<GridLayoutGroup>().constraintCount = 1;
      }

      // So other scripts can attach their own callback.
      _toCallOnButtonClicked = toCallOnButtonClicked;

    }


    // Called once at the creation of this instance by Unity.
    void Start() {

      string[] requiredFields = {
        nameof(categoryFilterButtonPrefab)
      };
      MiscUtils.AssertIfNullFields(
        instance: this,
        fieldNames: requiredFields
      );

      // Hide by default.
      Hide();
    }


    // Creates a button based on the prefab.
    void InstantiateButton(string str) {

      var instantiatedButton = Instantiate(categoryFilterButtonPrefab);
      instantiatedButton.name = "FilterButton-" + str;

      instantiatedButton.Setup(str, ToCallOnButtonClicked);
      // Parented after instantiation, so the scale is reset to 1 to undo any scaling from the
      // parent change.
      instantiatedButton.transform.SetParent(this.transform);
      instantiatedButton.transform.localScale = new Vector3(1f, 1f, 1f);
    }


    // Forces the category filters to hide itself.
    public void Hide() {

      gameObject.SetActive(false);

      _isShown = false;
    }


    public void Show() {

      gameObject.SetActive(true);

      _isShown = true;
    }



    // Add on-clicked listener.
    public void ToCallOnButtonClicked(string str) {

      // Hide everything.
      Hide();

      Wellador.Debug.LogError("Clicked.");

      // Call callback in other scripts, if they exist.
      if (_toCallOnButtonClicked != null) {
        _toCallOnButtonClicked(str);
      }
    }



    // Called by the group toggle button.
    public void OnTriggered() {

      if (_isShown is true) {
        Hide();
      } else {
        Show();
      }

    }

  }

}
