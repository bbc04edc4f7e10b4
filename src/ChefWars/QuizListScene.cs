/*
 * Loads the quiz sets from an asset bundle, localizes their category and name, preloads the
 * sprites unlocked at the player's current fame level, and then lists the quiz sets as reusable
 * buttons. Start runs these steps as one promise chain. Only after every step resolves does it
 * hide the loading overlay, update the top bar, show the available sets and start the tutorial; a
 * rejection in any step goes to Catch. UpdateShownQuizSets reads _quizSetList, which Start fills,
 * and can run again whenever the available or completed filter is picked. It reuses containers
 * named by their position and hides any left over.
 */
using System; // For Action
using System.Collections.Generic; // For List
using System.Linq; // For ToList
using RSG; // For promises
using UnityEngine; // Needed for basically everything here

using TMPro;

using Wellador; // Our own module

using Debug = Wellador.Debug;


namespace ChefWars
{
  public class QuizListScene : SceneComponent
  {
    /// <summary>
    /// Must carry a TopUI component, which is read once loading finishes.
    /// </summary>
    public GameObject topUICanvas;
    /// <summary>
    /// Parent of the containers named "QuizSetContainer N", which are looked up by name on every
    /// refresh.
    /// </summary>
    public Transform scrollContentContainer;
    public GameObject quizSetContainerPrefab;

    public TMP_Text availableButtonText;
    public TMP_Text completedButtonText;
    /// <summary>
    /// Only one of these is shown, and only when the current filter yields no container.
    /// </summary>
    public TMP_Text placeholderAvailable;
    public TMP_Text placeholderCompleted;


    // This scene has no parameters at the moment
    public override void ReceiveSceneParameters(SceneParameters sceneParameters) {}

    private JsonRecord<QuizSet> _quizListJsonRecord;
    /// <summary>
    /// Holds the localized quiz sets. It is empty until the localization step resolves, so a
    /// refresh before then shows only a placeholder.
    /// </summary>
    private List<QuizSet> _quizSetList;


    private void Start() {
      Debug.Log("Quiz List Scene started.");

      string[] fieldList = {
        "topUICanvas", "scrollContentContainer", "quizSetContainerPrefab",
        "availableButtonText", "completedButtonText",
        "placeholderAvailable", "placeholderCompleted"
      };
      // The names in the array must match the field names exactly, so renaming a field means
      // editing this list too.
      MiscUtils.AssertIfNullFields (this, fieldList);

      _quizListJsonRecord = new JsonRecord<QuizSet> ();
      _quizSetList = new List<QuizSet> ();

      var player = Game.GetComponent<Player> ();
      var fameLevelRecord = Game.instance.fameLevelRecords;

      // The fame level is read once here; the later promise steps use this value, not a fresh one.
      FameLevel currentFameLevel = FameLevel.GetFameLevel (fameLevelRecord, player.currentFameLevel);
      AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager> ();

      _quizListJsonRecord.LoadAllRecordsFromFile (BundleType.QUIZ_LIST_BUNDLE, "quiz", assetManager)
      .Then (
        () =>
        {
          var quizSetKeys = _quizListJsonRecord.GetLoadedRecordKeys ();
          var tempQuizSetList = new List<QuizSet> ();

          foreach (var key in quizSetKeys) {
            var optionQuizSet = _quizListJsonRecord.GetRecordById (key);
                    
            // A key with no record logs an error and is skipped, so the list can be shorter than
            // the key list.
            optionQuizSet.Match (
              (tQuizSet) => 
              {
                tempQuizSetList.Add (tQuizSet);
              },
              () =>
              {
                Debug.LogError ("Error loading quiz sets");
              }
            );

          }

          string[] JsonKeys = {
            "category", "quizName"
          };
          LocalizationManager localizationManager = Game.GetComponent<LocalizationManager> ();
          // Only the category and quizName fields are localized. The resulting array is what the
          // next step receives.
          return LocalizationManager.LocalizeDataObjects<QuizSet> (tempQuizSetList.ToArray(), JsonKeys, assetManager, localizationManager.currentLanguage);

        }
      ).Then (
        (tQuizSetList) =>
        {
          _quizSetList = new List<QuizSet> (tQuizSetList);

          var ingredientUnlockedList = new List<string> ();

          {
            // Drops null or empty unlock slots, so the fetch gets only real asset names.
            Action<string> LambdaAddIngredient = (string ingredientUnlocked) =>
            {
              if (ingredientUnlocked != null && ingredientUnlocked != string.Empty) {
                ingredientUnlockedList.Add (ingredientUnlocked);
              }
            };

            LambdaAddIngredient (currentFameLevel.ingredientUnlocked1);
            LambdaAddIngredient (currentFameLevel.ingredientUnlocked2);
            LambdaAddIngredient (currentFameLevel.ingredientUnlocked3);
            LambdaAddIngredient (currentFameLevel.ingredientUnlocked4);
            LambdaAddIngredient (currentFameLevel.ingredientUnlocked5);
          }

          string[] bundleNames = {
            BundleType.INGREDIENTS_BUNDLE
          };

          // Preloads the unlocked ingredient sprites from the ingredients bundle by name.
          return assetManager.FetchAssets<Sprite> (bundleNames, ingredientUnlockedList.ToArray());
        }
      ).Then (
        (tIngredients) =>
        {
          // Load chef icons if one is unlocked

          if (currentFameLevel.chefUnlocked != null && currentFameLevel.chefUnlocked != string.Empty) {
            // The asset name is built from the chef id: a chefUnlocked of "x" fetches
            // "chef_x_portrait".
            return assetManager.FetchAsset<Sprite> (BundleType.CHEF_ICONS_BUNDLE,
                                                    "chef_" + currentFameLevel.chefUnlocked + "_portrait");
          }

          // An already resolved null promise keeps the chain's type as Promise<Sprite> when no
          // chef is unlocked.
          var tempPromise = new Promise<Sprite> ();
          tempPromise.Resolve (null);
          return tempPromise;
        }
      ).Then (
        (tChefSprites) =>
        {
          // If any earlier step is rejected, this step is skipped and the loading overlay stays
          // up.
          Game.instance.loadingOverlay.Hide ();

          var topUI = topUICanvas.GetComponent<TopUI> ();
          topUI.UpdateFameLevel (player.currentFameLevel);

          UpdateShownQuizSets (QuizSetFilter.AVAILABLE);

          var tutorialManager = Game.GetComponent<TutorialManager> ();
          tutorialManager.StartTutorial (TutorialId.QUIZ_FIRST_TIME);
        }
      ).Catch (
        (exception) =>
        {
          Debug.LogError (exception);
        }
      );
    }


    private void Update() {
      bool backButtonPressed = Input.GetKeyUp (KeyCode.Escape);
      // GetTopmostScene(true) is checked so Escape acts only while this scene is on top.
      if (backButtonPressed && SceneManager.GetTopmostScene (true) == "QuizListScene") {
        SwitchToBaseScene ();
      }
    }


    /// <summary>
    /// Builds the ordered list of quiz sets for the filter and binds each one to a container by
    /// position.
    /// </summary>
    private void UpdateShownQuizSets (QuizSetFilter quizSetFilter)
    {
      var assetManager = Game.GetComponent<AssetBundleManager> ();
      var player = Game.GetComponent<Player> ();

      string[] allQuizSets = _quizListJsonRecord.GetLoadedRecordKeys ();

      // Go through and create/update new and old GameObjects
      {
        // Containers are numbered from 1 in display order. buttonID keeps counting into the
        // cleanup loop at the end.
        const int startID = 1;
        int buttonID = startID;
        bool placeholderVisible = false;

        // Check live ops
        var liveOpsQuizSets = new List<string> ();

        // Sorting lists
        var liveOpsList = new List<QuizSet>();
        var availableList = new List<QuizSet>();
        var buyableList = new List<QuizSet>();
        var lockedList = new List<QuizSet>();


        // Go through all the quiz sets
        {
          foreach (QuizSet quizSet in _quizSetList)
          {
            bool isLiveOpsQuiz = false;

            // Check if current quiz set is part of a live ops quiz
            var liveOpsQuizList = LiveOpsManager.GetByType("quiz");

            // A set matching a live ops quiz by quizId and not yet bought is taken out of the
            // normal lists. It is listed only while that event is active, so an unbought set of an
            // inactive event is hidden.
            foreach (var anOpsQuiz in liveOpsQuizList) 
            {
              if (quizSet.quizId == anOpsQuiz.quizId && 
                  !player.purchasedQuizSets.Contains(quizSet.id)) 
              {
                isLiveOpsQuiz = true;

                if (LiveOpsManager.IsNowActive(anOpsQuiz)) 
                {
                  liveOpsList.Add (quizSet);
                  liveOpsQuizSets.Add (quizSet.id);
                }
              }
            }

            // If it is in live ops types or if user doesnt have fame count to play skip
            if (isLiveOpsQuiz || (player.currentFameCount < quizSet.pointsUnlock)) 
            {
              continue;
            }

            // A set with a gem price that the player has not bought goes to the buyable list. Free
            // sets and bought sets count as available.
            if (quizSet.gemUnlock > 0) 
            {
              if (!player.purchasedQuizSets.Contains (quizSet.id)) 
              {
                // If a quiz set hasn't been purchased, put it in this list
                buyableList.Add (quizSet);
              } else 
              {
                availableList.Add (quizSet);
              }
            } else 
            {
              availableList.Add (quizSet);
            }
          }


          // Put buyable quiz sets after available ones
          availableList = availableList.Concat (buyableList).ToList ();
          // Put live ops quiz sets first
          availableList = liveOpsList.Concat (availableList).ToList ();
        }


        // The order is live ops sets first, then available, then buyable. For example, a live set
        // A, a free set B and an unbought gem set C show as A, B, C in containers 1, 2 and 3.
        foreach (QuizSet quizSet in availableList)
        {
          // Skip finished quiz sets when showing the available ones
          if (quizSetFilter == QuizSetFilter.AVAILABLE && player.finishedQuizSets.Contains(quizSet.id)) 
          {
            continue;
          }

          // Skip available quizzes if this quiz is not in the completed ones
          if (quizSetFilter == QuizSetFilter.COMPLETED && !player.finishedQuizSets.Contains(quizSet.id))
          {
            continue;
          }
          
          // Live ops sets skipped the fame check above, so they pass here whatever the player's
          // fame. Every other set must reach pointsUnlock.
          if (!liveOpsQuizSets.Contains (quizSet.id) && player.currentFameCount < quizSet.pointsUnlock)
          {
            continue;
          }

          // buttonID goes up only for sets that are shown, which keeps the shown containers
          // numbered without gaps.
          string currentContainerName = "QuizSetContainer " + buttonID.ToString();
          buttonID++;

          GameObject quizSetContainer = null;

          // Check if button already exists, otherwise instantiate
          var container = scrollContentContainer.Find (currentContainerName);
          // A reused container is turned back on, since an earlier refresh may have hidden it.
          if( container != null ) {
            quizSetContainer = container.gameObject;
            quizSetContainer.SetActive(true);
          } else {
            quizSetContainer = GameObject.Instantiate(quizSetContainerPrefab);
            quizSetContainer.name = currentContainerName;
            quizSetContainer.transform.SetParent(scrollContentContainer);
            // The scale is reset because SetParent keeps the world scale by default, which can
            // change the local scale.
            quizSetContainer.transform.localScale = new Vector3(1f, 1f, 1f);
          }

          // Set once any container is shown; after the loop both placeholders are then hidden.
          placeholderVisible = true;

          var quizSetContainerScript = quizSetContainer.GetComponent<QuizSetContainer> ();

          // In the completed view, Setup is passed true.
          bool finishedQuizSetFilter = false;
          if (quizSetFilter == QuizSetFilter.COMPLETED)
          {
            finishedQuizSetFilter = true;
          }

          // Set quiz data fields
          quizSetContainerScript.Setup (quizSet, player, assetManager, finishedQuizSetFilter);
        }

        if (!placeholderVisible) {
          if (quizSetFilter == QuizSetFilter.COMPLETED) {
            placeholderAvailable.gameObject.SetActive (false);
            placeholderCompleted.gameObject.SetActive (true);
          } else {
            placeholderCompleted.gameObject.SetActive (false);
            placeholderAvailable.gameObject.SetActive (true);
          }
        } else {
          placeholderAvailable.gameObject.SetActive (false);
          placeholderCompleted.gameObject.SetActive (false);
        }
      
        // Nuclear solution to update to fix edge case when RP changes
        for(int i = startID; i <= 100; i++) 
        {
          // Continues from the first unused number and hides old containers until a name is not
          // found, with at most 100 tries. For example, if 5 were shown before and 2 now,
          // containers 3 to 5 are hidden and the search stops at 6.
          string currentContainerName = "QuizSetContainer " + buttonID.ToString();
          buttonID++;
          var container = scrollContentContainer.Find(currentContainerName);
          if (container == null)
          {
            break;
          }
          container.gameObject.SetActive(false);
        }
      }
    }

    /// <summary>
    /// Entry points for the filter buttons. Each one rebuilds the list from the loaded data.
    /// </summary>
    public void ShowAvailableQuizSets()
    {
      UpdateShownQuizSets (QuizSetFilter.AVAILABLE);
    }

    public void ShowCompletedQuizSets()
    {
      UpdateShownQuizSets (QuizSetFilter.COMPLETED);
    }

    public void SwitchToBaseScene() {

      var tutorialManager = Game.GetComponent<TutorialManager> ();
      // Leaving is blocked only while both tutorial steps are unfinished; finishing either one
      // allows it.
      if (!tutorialManager.HasFinishedTutorial (TutorialId.FAME2) && 
        !tutorialManager.HasFinishedTutorial (TutorialId.QUIZ_FIRST_TIME_END)) {
        return;
      }

      SceneSwitcher.SwitchToBaseScene ();
    }


    public void SwitchToMainScene() {

      var tutorialManager = Game.GetComponent<TutorialManager> ();
      if (!tutorialManager.HasFinishedTutorial (TutorialId.FAME2) 
        && !tutorialManager.HasFinishedTutorial (TutorialId.QUIZ_FIRST_TIME_END)) {
        return;
      }

      SceneSwitcher.SwitchToMainScene ();
    }


    /// <summary>
    /// Adds one gem and saves the player. The list does not refresh until the next filter call.
    /// </summary>
    public void GainGem ()
    {
      var player = Game.GetComponent<Player> ();
      player.currentGemCount++;
      Player.Save (player, false);
    }


    public void GainFame ()
    {
      var player = Game.GetComponent<Player> ();
      // Adds 100 fame and saves. Sets that now meet pointsUnlock appear only after the list is
      // rebuilt.
      player.currentFameCount += 100;
      Player.Save (player, false);
    }

  } // End of class
} // End of namespace
