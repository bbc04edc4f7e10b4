/*
 * Provides the entry points for moving between the game's scenes. Each method packs its arguments
 * into an anonymous object inside Wellador.SceneParameters and usually shows the loading overlay.
 * It then asks Wellador.SceneManager to load the named scene with either the PUSH or the LOAD
 * type. When a scene needs asset bundles, CreateBundleLoadingParameter pairs the bundle names to
 * load, and optionally to unload, with the game's AssetBundleManager. The LOAD switches to the
 * quiz list, base and quiz scenes save the player first. The main and quiz switches register a
 * one-shot handler on onFinishedLoadingScene to unload bundles after the load.
 */
using UnityEngine.Events;
namespace ChefWars {
    public class SceneSwitcher : UnityEngine.MonoBehaviour {

        public static void SwitchToQuestsScene(UnityAction toCallOnSceneClosed) {
            // The anonymous object's property names come from the variable names. Renaming a
            // parameter here therefore renames the property the target scene receives.
            Wellador.SceneParameters parameter = new Wellador.SceneParameters(new { toCallOnSceneClosed });

            Game.instance.loadingOverlay.Show();
            Wellador.SceneManager.LoadScene("QuestsScene", parameter, null, Wellador.LoadSceneType.PUSH);
        }

        public static void SwitchToDailyLoginScene(int currentDayNumber, UnityAction toCallOnSceneClosed) {
            Wellador.SceneParameters parameter = new Wellador.SceneParameters(new { currentDayNumber, toCallOnSceneClosed });

            Game.instance.loadingOverlay.Show();
            Wellador.SceneManager.LoadScene("DailyLoginScene", parameter, null, Wellador.LoadSceneType.PUSH);
        }

        public static void SwitchToQuizListScene() {
            var bundlesToLoad = new string[] {BundleType.QUIZ_LIST_BUNDLE, BundleType.INGREDIENTS_BUNDLE,
                BundleType.CHEF_ICONS_BUNDLE, BundleType.RECIPES_BUNDLE
            };

            // The overlay is shown before the topmost scene is read and before the save, so it is
            // visible during both.
            Game.instance.loadingOverlay.Show(true);
            string topmostScene = Wellador.SceneManager.GetTopmostScene();
            Player player = Game.GetComponent<Player>();
            string[] bundlesToUnload = null;
            // Bundles are unloaded only when the quiz list is entered from the base scene. From
            // any other scene, bundlesToUnload stays null and nothing is unloaded.
            if (topmostScene == "BaseScene") {
                // The bundle name follows the player's theme. For example, a theme of "forest"
                // gives "base_forest_bundle".
                string themeBundle = "base_" + player.currentActiveTheme + "_bundle";
                bundlesToUnload = new string[] {themeBundle, BundleType.CHEF_POSES_BUNDLE, BundleType.BASE_SCENE_BUNDLE};
            }

            Player.Save(player, true);
            Wellador.SceneManager.LoadScene("QuizListScene", null, CreateBundleLoadingParameter(bundlesToLoad, bundlesToUnload),
                Wellador.LoadSceneType.LOAD);
        }

        /// <summary>
        /// Loads the same TutorialScene as SwitchToTutorialScene. The difference is that it passes
        /// chefId and talkId instead of a tutorialId.
        /// </summary>
        public static void SwitchToConversationScene(string chefId, string talkId, UnityAction<string> toCallOnSequenceEnded) {
            var bundlesToLoad = new string[] {BundleType.CHEF_POSES_BUNDLE};
            Wellador.SceneParameters parameter = new Wellador.SceneParameters(new { chefId, talkId, toCallOnSequenceEnded });

            Game.instance.loadingOverlay.Show();
            Wellador.SceneManager.LoadScene("TutorialScene", parameter, CreateBundleLoadingParameter(bundlesToLoad),
                Wellador.LoadSceneType.PUSH);
        }

        public static void SwitchToTutorialScene(string tutorialId, UnityAction<string> toCallOnSequenceEnded) {
            var bundlesToLoad = new string[] {BundleType.CHEF_POSES_BUNDLE};
            Wellador.SceneParameters parameter = new Wellador.SceneParameters(new { tutorialId, toCallOnSequenceEnded });

            Game.instance.loadingOverlay.Show();
            Wellador.SceneManager.LoadScene("TutorialScene", parameter, CreateBundleLoadingParameter(bundlesToLoad),
                Wellador.LoadSceneType.PUSH);
        }

        /// <summary>
        /// Loads the store bundle together with all four base theme bundles, whatever theme the
        /// player has active. The category defaults to GEMS.
        /// </summary>
        public static void SwitchToItemStoreScene(StoreCategory storeCategory = StoreCategory.GEMS) {
            var bundlesToLoad = new string[] {
                BundleType.STORE_SCENE_BUNDLE, BundleType.BASE_DEFAULT_BUNDLE, BundleType.BASE_FOREST_BUNDLE,
                BundleType.BASE_SPACE_BUNDLE, BundleType.BASE_KINDERGARTEN_BUNDLE, BundleType.CHEF_POSES_BUNDLE
            };

            Wellador.SceneParameters parameter = new Wellador.SceneParameters(new { storeCategory });

            Game.instance.loadingOverlay.Show(true);
            Wellador.SceneManager.LoadScene("ItemStoreScene", parameter, CreateBundleLoadingParameter(bundlesToLoad),
                Wellador.LoadSceneType.PUSH);
        }

        public static void SwitchToOptionsScene() {
            Game.instance.loadingOverlay.Show();
            Wellador.SceneManager.LoadScene("OptionsScene", null, null, Wellador.LoadSceneType.PUSH);
        }

        /// <summary>
        /// chefToShow is passed as null unless the caller names a chef.
        /// </summary>
        public static void SwitchToAlbumScene(string chefToShow = null) {
            var bundlesToLoad = new string[] {BundleType.CHEF_POSES_BUNDLE, BundleType.POSTCARDS_BUNDLE};

            Game.instance.loadingOverlay.Show(true);

            Wellador.SceneParameters parameter = new Wellador.SceneParameters(new { chefToShow });

            Wellador.SceneManager.LoadScene("AlbumScene", parameter, CreateBundleLoadingParameter(bundlesToLoad),
                Wellador.LoadSceneType.PUSH);
        }

        /// <summary>
        /// Both the progress and trinkets scenes need only the trinkets bundle.
        /// </summary>
        public static void SwitchToProgressScene() {
            var bundlesToLoad = new string[] {BundleType.TRINKETS_BUNDLE};

            Game.instance.loadingOverlay.Show(true);

            Wellador.SceneManager.LoadScene("ProgressScene", null, CreateBundleLoadingParameter(bundlesToLoad),
                Wellador.LoadSceneType.PUSH);
        }

        public static void SwitchToTrinketsScene() {
            var bundlesToLoad = new string[] {BundleType.TRINKETS_BUNDLE};

            Game.instance.loadingOverlay.Show(true);

            Wellador.SceneManager.LoadScene("TrinketsScene", null, CreateBundleLoadingParameter(bundlesToLoad),
                Wellador.LoadSceneType.PUSH);
        }

        /// <summary>
        /// gainedFame defaults to 0, and playConfetti and isCalledFromMailbox default to false.
        /// </summary>
        public static void ShowPostcardScene(PlayerPostcard postcard, UnityEngine.Sprite sprite, UnityEngine.Sprite borderSprite, string chefId,
                int gainedFame = 0, bool playConfetti = false, UnityAction toCallOnSequenceEnded = null, bool isCalledFromMailbox = false) {
            var bundlesToLoad = new string[] {BundleType.CHEF_POSES_BUNDLE, BundleType.POSTCARDS_BUNDLE, BundleType.TRINKETS_BUNDLE};
            
            Wellador.SceneParameters parameter = new Wellador.SceneParameters(new { postcard, sprite, borderSprite, chefId, gainedFame, playConfetti,
                toCallOnSequenceEnded, isCalledFromMailbox });

            Game.instance.loadingOverlay.Show();
            // Only this method goes through QueueScene instead of LoadScene.
            Wellador.SceneManager.QueueScene("PostcardScene", parameter, CreateBundleLoadingParameter(bundlesToLoad),
                Wellador.LoadSceneType.PUSH);
        }

        /// <summary>
        /// tSelectedChef defaults to null. Both values reach the scene under their t-prefixed
        /// names.
        /// </summary>
        public static void SwitchToChefPackingScene(UnityAction<PackedItem> tToCallOnChosenChef, PackedItem tSelectedChef = null) {
            Game.instance.loadingOverlay.Show(true);

            var bundlesToLoad = new string[] {BundleType.CHEF_ICONS_BUNDLE, BundleType.CHEF_POSES_BUNDLE};
            Wellador.SceneParameters parameter = new Wellador.SceneParameters(new { tToCallOnChosenChef, tSelectedChef });

            Wellador.SceneManager.LoadScene("ChefPackingScene", parameter, CreateBundleLoadingParameter(bundlesToLoad),
                Wellador.LoadSceneType.PUSH);
        }

        /// <summary>
        /// Builds the bundle list from the player's state. It includes the active theme bundle,
        /// fixed base bundles, one spine bundle per unlocked chef, and the background-music bundle
        /// if needed. The player is then saved, and the scene replaces the current one with LOAD.
        /// </summary>
        public static void SwitchToBaseScene(string departingChef = null, bool showLoadingOverlay = true) {
            Player player = Game.GetComponent<Player>();
            string themeBundle = "base_" + player.currentActiveTheme + "_bundle";

            var bundlesToLoad = new System.Collections.Generic.List<string> {
                themeBundle, BundleType.CHEF_ICONS_BUNDLE, BundleType.BASE_SCENE_BUNDLE, BundleType.RECIPES_BUNDLE, BundleType.INGREDIENTS_BUNDLE,
                BundleType.POSTCARDS_BUNDLE, BundleType.TRINKETS_BUNDLE
            };

            // Each unlocked chef adds one bundle named from its equipped skin. For example, chef
            // "baker" with skin "winter" gives "chef_spine_baker_winter_bundle". With the default
            // skin, the name is "chef_spine_baker_bundle".
            foreach (string chefId in player.unlockedChefs) {
                string bundleToLoad = "chef_spine_" + chefId;
                string equippedSkin = SkinManager.GetEquippedSkinForChef(chefId);
                if (equippedSkin != "default") {
                    bundleToLoad += "_" + equippedSkin;
                }

                bundleToLoad += "_bundle";
                bundlesToLoad.Add(bundleToLoad);
            }

            // The background-music bundle is requested only while BGMManager is not yet set up.
            if (!BGMManager.isSetup) {
                bundlesToLoad.Add(BundleType.AUDIO_BGM_BUNDLE);
            }

            Wellador.SceneParameters parameter = new Wellador.SceneParameters(new { departingChef });

            // When showLoadingOverlay is false, only the overlay is skipped. The save and the load
            // still happen.
            if (showLoadingOverlay) {
                Game.instance.loadingOverlay.Show(true);
            }

            // Saved before the LOAD replaces the current scene. The quiz bundles are unloaded
            // whatever scene is being left.
            Player.Save(player, true);
            string[] bundlesToUnload = new string[] {
                BundleType.QUIZ_SCENE_BUNDLE, BundleType.QUIZ_LIST_BUNDLE, BundleType.DISHES_BUNDLE,
                BundleType.QUIZ_TRIVIA_BUNDLE
            };

            Wellador.SceneManager.LoadScene("BaseScene", parameter, CreateBundleLoadingParameter(bundlesToLoad.ToArray(),
                bundlesToUnload), Wellador.LoadSceneType.LOAD);
        }

        /// <summary>
        /// preselectedIngredients and toCallOnSceneClosed default to null and are passed as they
        /// are.
        /// </summary>
        public static void SwitchToInventionScene(Wellador.JsonRecord<Recipe> recipeJsonRecords, System.Collections.Generic.List<string> preselectedIngredients = null,
                UnityAction toCallOnSceneClosed = null) {
            var bundlesToLoad = new string[] {BundleType.RECIPES_BUNDLE};
            Wellador.SceneParameters parameter = new Wellador.SceneParameters(new { recipeJsonRecords, preselectedIngredients, toCallOnSceneClosed });

            Game.instance.loadingOverlay.Show();
            Wellador.SceneManager.LoadScene("InventionScene", parameter, CreateBundleLoadingParameter(bundlesToLoad), Wellador.LoadSceneType.PUSH);
        }

        /// <summary>
        /// No bundles are requested for the ingredients scene.
        /// </summary>
        public static void SwitchToIngredientsScene(Wellador.JsonRecord<Ingredient> ingredientJsonRecords) {
            Wellador.SceneParameters parameter = new Wellador.SceneParameters(new { ingredientJsonRecords });

            Game.instance.loadingOverlay.Show(true);
            Wellador.SceneManager.LoadScene("IngredientsScene", parameter, null, Wellador.LoadSceneType.PUSH);
        }

        public static void SwitchToRecipesScene(bool tIsFromTravelModule, UnityAction<PackedItem[]> tToCallOnSceneClosed = null, PackedItem[] tSelectedRecipes = null) {
            var bundlesToLoad = new string[] {BundleType.RECIPES_BUNDLE};
            Wellador.SceneParameters parameter = new Wellador.SceneParameters(new { tIsFromTravelModule, tToCallOnSceneClosed, tSelectedRecipes });

            Game.instance.loadingOverlay.Show(true);

            Wellador.SceneManager.LoadScene("RecipesScene", parameter, CreateBundleLoadingParameter(bundlesToLoad), Wellador.LoadSceneType.PUSH);
        }

        public static void SwitchToPackingScene(UnityAction toCallOnSceneClosed) {
            Game.instance.loadingOverlay.Show();

            Wellador.SceneParameters parameter = new Wellador.SceneParameters(new { toCallOnSceneClosed });

            Wellador.SceneManager.LoadScene("PackingScene", parameter, null, Wellador.LoadSceneType.PUSH);
        }

        /// <summary>
        /// Unlike the other switches, this one shows no loading overlay before the load.
        /// </summary>
        public static void SwitchToAnnouncementsScene() {
            var bundlesToLoad = new string[] {BundleType.LIVE_OPS_BUNDLE};
            Wellador.SceneManager.LoadScene("AnnouncementsScene", null, CreateBundleLoadingParameter(bundlesToLoad),
                Wellador.LoadSceneType.PUSH);
        }

        public static void SwitchToMainScene() {
            Wellador.AssetBundleManager assetManager = Game.GetComponent<Wellador.AssetBundleManager>();
            // The delegate variable is declared first so the anonymous method can refer to itself
            // when it unsubscribes.
            System.Action onFinishedLoadingScene = null;
            onFinishedLoadingScene = delegate() {
                var bundlesToUnload = new string[] {BundleType.QUIZ_LIST_BUNDLE, BundleType.CHEF_ICONS_BUNDLE, BundleType.INGREDIENTS_BUNDLE};
                foreach (string bundleToUnload in bundlesToUnload) {
                    assetManager.UnloadAssetBundle(bundleToUnload, true);
                }

                // Removing itself makes the handler run for a single finished load. Without this,
                // every later scene load would unload these bundles again.
                Wellador.SceneManager.onFinishedLoadingScene -= onFinishedLoadingScene;
            };

            Game.instance.loadingOverlay.Show(true);
            Wellador.SceneManager.onFinishedLoadingScene += onFinishedLoadingScene;
            // The main scene gets no parameters and no bundle list. Its only bundle work is the
            // unloading done by the handler.
            Wellador.SceneManager.LoadScene("MainScene", null, null, Wellador.LoadSceneType.LOAD);
        }

        public static void SwitchToQuizScene(QuizSet quizSet, string quizNumberId, string currentQuizType) {
            Wellador.AssetBundleManager assetManager = Game.GetComponent<Wellador.AssetBundleManager>();

            Game.instance.loadingOverlay.Show(true);
            string[] bundlesToLoad = null;
            // The initial TRIVIA value is overwritten in every branch below.
            QuizType quizType = QuizType.TRIVIA;
            // Only "trivia" and "ingredient" are matched exactly. Any other string, including
            // null, selects the dish quiz and its bundles.
            if (currentQuizType == "trivia") {
                bundlesToLoad = new string[] {BundleType.QUIZ_SCENE_BUNDLE, BundleType.QUIZ_TRIVIA_BUNDLE, BundleType.CHEF_ICONS_BUNDLE};
                quizType = QuizType.TRIVIA;
            } else if (currentQuizType == "ingredient") {
                bundlesToLoad = new string[] {BundleType.QUIZ_SCENE_BUNDLE, BundleType.INGREDIENTS_BUNDLE, BundleType.CHEF_ICONS_BUNDLE};
                quizType = QuizType.INGREDIENT;
            } else {
                bundlesToLoad = new string[] {
                    BundleType.QUIZ_SCENE_BUNDLE, BundleType.DISHES_BUNDLE, BundleType.INGREDIENTS_BUNDLE,
                    BundleType.CHEF_ICONS_BUNDLE
                };
                quizType = QuizType.DISH;
            }

            Wellador.SceneParameters parameter = new Wellador.SceneParameters(new { quizNumberId, quizType, quizSet });
            Player player = Game.GetComponent<Player>();
            Player.Save(player, true);
            Wellador.SceneManager.LoadScene("QuizScene", parameter, CreateBundleLoadingParameter(bundlesToLoad),
                Wellador.LoadSceneType.LOAD);

            // This handler is registered only after LoadScene has been called. It unloads the quiz
            // list bundle on the next finished load it sees, then removes itself.
            System.Action onFinishedLoadingScene = null;
            onFinishedLoadingScene = delegate() {
                assetManager.UnloadAssetBundle(BundleType.QUIZ_LIST_BUNDLE, true);
                Wellador.SceneManager.onFinishedLoadingScene -= onFinishedLoadingScene;
            };

            Wellador.SceneManager.onFinishedLoadingScene += onFinishedLoadingScene;
        }

        /// <summary>
        /// bundlesToUnload defaults to null. The AssetBundleManager is taken from the Game
        /// instance's own GameObject.
        /// </summary>
        private static Wellador.BundleLoadingParameters CreateBundleLoadingParameter(string[] bundlesToLoad, string[] bundlesToUnload = null) {
            return new Wellador.BundleLoadingParameters(bundlesToLoad, Game.instance.gameObject.GetComponent<Wellador.AssetBundleManager>(),
                        bundlesToUnload);
        }
    }
}
