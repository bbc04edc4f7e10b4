using System;
using System.Collections.Generic;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using Wellador;
using Debug = Wellador.Debug;


namespace ChefWars
{

  /// <summary>
  /// Shows the player's unlocked trinkets in an inventory grid, with a detail pane, a search field
  /// and category filter buttons built from the trinket ids.
  /// </summary>
  public class TrinketsScene : MonoBehaviour
  {

    public InventoryContainer inventoryContainer = null;
    public Tooltip tooltip = null;
    public TMP_Text sceneTitle = null;
    public TMP_Text descriptionLabel = null;
    public Image iconImage = null;

    public SearchFilterField searchFilterField = null;
    public CategoryFilter categoryFilter;

    Dictionary<string, Sprite> _trinketSpriteDict = null;
    InventoryIconData[] _inventoryIconDataList = null;

    // For Unity.
    void Start() {

      string[] requiredFields = {
        nameof(inventoryContainer),
        nameof(tooltip),
        nameof(sceneTitle),
        nameof(descriptionLabel),
        nameof(iconImage),
        nameof(categoryFilter),
        nameof(searchFilterField),
      };
      MiscUtils.AssertIfNullFields(
        instance: this,
        fieldNames: requiredFields
      );

      // Setup Inventory.
      inventoryContainer.Setup(
        tooltip: tooltip,
        cbOnClicked: OnSelectedIcon,
        tintUnownedItems: false
      );

      // Aliases.
      var assetManager = Game.GetComponent<AssetBundleManager>();
      var localizationManager = Game.GetComponent<LocalizationManager>();

      // Get the list of trinkets the player has.
      var player = Game.GetComponent<Player>();
      // With no unlocked trinkets the method returns early, so the inventory, filters and search
      // field are never set up and the title keeps its scene default.
      var unlockedTrinketIds = player.unlockedTrinkets.ToArray();

      // If player has none.
      if (unlockedTrinketIds is null || unlockedTrinketIds.Length <= 0) {

        // Display the appropriate votive message.
        descriptionLabel.gameObject.SetActive(false);
        iconImage.gameObject.SetActive(false);

        // Hide the loading overlay.
        Game.instance.loadingOverlay.Hide();

        return;

      }

      // To accumulate all neccessary data to create icons.
      var inventoryIconDataList = new List<InventoryIconData>();

      // Get localized scene header.
      localizationManager.GetLocalizedText(
        key: "UI_TRINKETS_SCENE_HEADER",
        assetManager: assetManager,
        formattingArgs: null
      ).Then((sceneHeaderString) => {

        // Set the first part of the scene title.
        // <Trinkets>
        // Later we'll set the second part of the scene title.
        // <(1/M) M = Total number of Trinket Records.>
        sceneTitle.text = sceneHeaderString  + " <color=" + Registry.COLOR_BLUE + ">("
                                             + unlockedTrinketIds.Length
                                             + "/"
                                             + Game.instance.trinketRecords.GetRecordsCount()
                                             + ")";

        // Gather all the image ids of the trinkets the player has, for asset fetching.
        var trinketImageIds = new List<string>();
        // Ids with no record contribute no image name, so they get no sprite and are skipped again
        // in the next step.
        foreach (var trinketId in unlockedTrinketIds) {
          Game.instance.trinketRecords.GetRecordById(trinketId)
          .Match(
            trinket => {
              trinketImageIds.Add(trinket.image);
            },
            () => {
              Debug.LogError("Cannot get the record for " + trinketId);
            }
          );
        }

        // Now get the sprites.
        return assetManager.FetchAssets<Sprite>(
          assetBundleName: BundleType.TRINKETS_BUNDLE,
          assetNames: trinketImageIds.ToArray(),
          cacheAssets: true,
          errorOnNotFound: true
        );

      }).Then(sprites => {

        // Create a dictionary of those sprites.
        _trinketSpriteDict = MiscUtils.CreateSpriteDictionary<Sprite>(sprites);

        // Accumulate all strings for labelling categories.
        var categoryList = new List<string>();

        // Get trinket record for each unlocked trinkets.
        foreach (var trinketId in unlockedTrinketIds) {

          // Retrieve the trinket records from the JSON record.
          Game.instance.trinketRecords.GetRecordById(trinketId)
          .Match(
            trinket => {

              // Include the id itself for searching.
              var searchKeywords = new List<string>();
              // Every icon is searchable by its full id, but the extra keywords below are added
              // only for the first trinket of each category.
              searchKeywords.Add(trinket.id);

              // Keyword 1.
              // Get the category for this trinket.
              var category = trinket.id.Split('_')[0];

              // Check if the category already exists.
              if (categoryList.Contains(category) is false) {

                // This is only true if the trinket is not a general trinket.
                if (category != "general") {

                  // Retrieve the localized name of the cook, too.
                  var chefRecords = Game.instance.chefRecords;
                  // For a chef category the label and keyword become the chef's localized name; if
                  // the lookup fails, the raw id prefix is kept.
                  chefRecords.GetRecordById(category)
                  .Match(
                    chef => {
                      category = chef.name;
                    },
                    () => {
                      Debug.LogError("Cannot get record for " + category);
                    }
                  );
                }

                else {
                  // Keywords 2 and 3.
                  // Get the individual strings for general trinkets, since they have
                  // underscores in between.
                  var trinketImageIdParts = trinket.image.Split('_');

                  // Put them in as search keywords.
                  foreach (var part in trinketImageIdParts) {
                      // For general trinkets the parts of the image name, split on underscores,
                      // become keywords too.
                      searchKeywords.Add(part);
                  }
                }

                // Add the category to a list of existing categories.
                categoryList.Add(MiscUtils.CapitalizeFirstLetters(category));

                // Keyword 4.
                // Then add the actual category word as one of the search keywords.
                searchKeywords.Add(category);
              }

              // A trinket whose sprite was not fetched gets an icon with no image.
              var inventoryIconData = new InventoryIconData(
                index: trinket.id,
                index2: null,
                image: _trinketSpriteDict.GetValueOrDefault(trinket.image),
                keywords: searchKeywords.ToArray(),
                isItProtected: false,
                isItLocked: false
              );
              inventoryIconDataList.Add(inventoryIconData);
            },
            () => {
              Debug.LogError("Cannot get the record for " + trinketId);
            }
          );

        }

        // Final setup of Inventory.
        inventoryContainer.SetInventoryIcons(inventoryIconDataList.ToArray());
        inventoryContainer.UpdateContents();
        // The third argument asks the filter to drop repeated category names.
        categoryFilter.Setup(
          categoryList.ToArray(),
          OnCategoryFilterButtonClicked,
          true
        );
        searchFilterField.Setup(
          inventoryIconDataList.ToArray(),
          OnFinishedSearching
        );
        // This snapshot is restored when a search is cleared, since the container's own list is
        // replaced by each set of results.
        _inventoryIconDataList = inventoryIconDataList.ToArray();

        // For the first trinket, show details because it is not selected by the
        // player.
        if (_inventoryIconDataList.Length > 0 ) {
          // The icon's name is passed as the trinket id, matching how clicked icons are shown.
          UpdateShownDetails(_inventoryIconDataList[0].name);
        }

        // Hide the loading overlay.
        Game.instance.loadingOverlay.Hide();

      }).Catch(
        exception => {
          Debug.LogError("There was an error. " + exception);

          // Hide the loading overlay, so the scene can still be closed.
          Game.instance.loadingOverlay.Hide();
        }
      );
    }


    // For updating the shown details.
    void UpdateShownDetails(string trinketId) {

      // Get the trinket data.
      Game.instance.trinketRecords.GetRecordById(trinketId)
      .Match(
        trinket => {

          // Set the description label.
          descriptionLabel.text = trinket.description;

          // Lookup the sprite.
          var icon = _trinketSpriteDict.GetValueOrDefault(trinket.image);
          if (icon != null) {

            // Replace it.
            iconImage.sprite = icon;
          }

        },
        () => {
          Debug.LogError("Could not get the record for " + trinketId);
        }
      );
    }


    // Called when the filter buttons are clicked.
    void OnCategoryFilterButtonClicked(string category) {

      // Manually search by category.
      searchFilterField.ManualSearch(category, 1.0f);
    }


    // Called when an item from the Inventory Container has been clicked.
    void OnSelectedIcon(InventoryIconData inventoryIconData) {

      // Update the details based on the selected icon.
      UpdateShownDetails(inventoryIconData.name);
    }


    // Called when the search filter field stops searching, passing in received
    // results.
    void OnFinishedSearching(InventoryIconData[] results) {

      // If there was no search, update with all icon datas.
      if (results is null) {

        // Set all inventory icons as the retrieved results.
        inventoryContainer.SetInventoryIcons(_inventoryIconDataList);
      }

      // If there is a search but no results, set an empty list.
      else if (results.Length <= 0) {

        // Set all inventory icons as the retrieved results.
        inventoryContainer.SetInventoryIcons(new InventoryIconData[] {});
      }

      // If there is a search and results.
      else {

        // Put those results in.
        inventoryContainer.SetInventoryIcons(results);
      }

      // Update everything.
      inventoryContainer.UpdateContents();

    }

  }

}
