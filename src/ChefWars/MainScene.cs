using System;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using Wellador;
using RSG;

namespace ChefWars{
	public class MainScene : MonoBehaviour{
		public GameObject frontCanvas;
		public TMP_Text loadingLabel;
		public TMP_Text buildLabel;
		public TMP_Text loadingDebugLabel;
		private void Awake(){
			LogLoadingDebug("Waking up...");
			DebugOverlay.SetVerbosityLevel(1);
			TouchScreenKeyboard.hideInput = true;
			LogLoadingDebug("Finished waking up...");
		}
		private void Start(){
			LogLoadingDebug("Starting up...");
			if(buildLabel != null){
				buildLabel.text = "v." + Application.version;
			}
			LogLoadingDebug("Circling social circles...");
			SocialManager.Initialize();
			SocialManager.Authenticate(StartPreSetup);
		}
		private void StartPreSetup(bool isConnected){
			LogLoadingDebug("Authenticated!");
			DebugOverlay.Log("Starting presetup...", true, 1);
			bool hasExistingSave = false;
			AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();
			assetManager.UnloadAllAssetBundles();
			Player player = Game.GetComponent<Player>();
			LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();
			assetManager.LoadAssetBundle(BundleType.PRE_SETUP_BUNDLE)
			.Then(delegate(AssetBundle assetBundle){
				LogLoadingDebug("Pre setup bundle loaded.");
				DebugOverlay.Log("MainScene: Pre Setup Bundle now loaded.", true, 2);
				return assetManager.FetchAsset<TextAsset>(BundleType.PRE_SETUP_BUNDLE, "localized_strings", true);
			})
			.Then(delegate(TextAsset textAsset){
				LogLoadingDebug("Localization strings loaded.");
				DebugOverlay.Log("MainScene: Fetched localized_strings.", true, 2);
				return assetManager.FetchAsset<TextAsset>(BundleType.PRE_SETUP_BUNDLE, "global_config");
			})
			.Then(delegate(TextAsset textAsset){
				LogLoadingDebug("Fetched global config data.");
				DebugOverlay.Log("MainScene: Fetched global_config.", true, 2);
				Game.instance.LoadGlobalConfig(textAsset);
				return Game.instance.LoadFameLevelsRecord(assetManager);
			})
			.Then(delegate{
				DebugOverlay.Log("MainScene: Loaded Global config.", true, 2);
				DebugOverlay.Log("MainScene: Loaded fame level records.", true, 2);
				LogLoadingDebug("Determined fame levels.");
				if(Wellador.SaveManager.HasExistingSave<Player>(SaveList.PLAYER.ToString())){
					hasExistingSave = true;
				}
				Promise<TextAsset> promise = new Promise<TextAsset>();
				Game.instance.SetupPlayer(delegate{
					LogLoadingDebug("Player prepared.");
					assetManager.FetchAsset<TextAsset>(BundleType.PRE_SETUP_BUNDLE, "fonts")
					.Then(delegate(TextAsset tTextAsset){
						LogLoadingDebug("Fonts loaded.");
						promise.Resolve(tTextAsset);
					})
					.Catch(delegate(Exception exception){
						LogLoadingDebug("Error loading fonts!");
						string str = "Failure getting the fonts from pre_setup_bundle. " + exception;
						DebugOverlay.LogError(str);
						promise.Reject(new Exception(str));
					});
				});
				return promise;
			})
			.Then(delegate(TextAsset textAsset){
				LogLoadingDebug("Fonts recorded.");
				DebugOverlay.Log("MainScene: Loaded font records.", true, 2);
				localizationManager.Setup(textAsset);
				if(player.gameOptions != null 
					&& player.gameOptions.selectedLanguage != null
					&& player.gameOptions.selectedLanguage != string.Empty
				){
					localizationManager.ChangeCurrentLanguage(player.gameOptions.selectedLanguage);
				}
				else if(Application.systemLanguage == SystemLanguage.Chinese 
					|| Application.systemLanguage == SystemLanguage.ChineseSimplified
					|| Application.systemLanguage == SystemLanguage.ChineseTraditional
				){
					if(localizationManager.currentLanguage != "zhCN"){
						localizationManager.ChangeCurrentLanguage("zhCN");
					}
					else{
						localizationManager.SetupFontToUse(localizationManager.currentLanguage);
					}
				}
				else{
					localizationManager.SetupFontToUse(localizationManager.currentLanguage);
				}
				return assetManager.LoadAssetBundle("common_bundle");
			})
			.Then(delegate(AssetBundle assetBundle){
				LogLoadingDebug("Loaded common bundle.");
				DebugOverlay.Log("MainScene: Loaded common_bundle.", true, 2);
				return Game.GetComponent<TutorialManager>().LoadTutorials();
			})
			.Then(delegate{
				LogLoadingDebug("Marked tutorials.");
				DebugOverlay.Log("MainScene: Loaded tutorials.", true, 2);
				return Game.instance.LoadAlbumRecords();
			})
			.Then(delegate{
				LogLoadingDebug("Loaded album records.");
				DebugOverlay.Log("MainScene: Loaded album records.", true, 2);
				return Game.instance.LoadTrinketRecords();
			})
			.Then(delegate{
				LogLoadingDebug("Loaded trinket records.");
				DebugOverlay.Log("MainScene: Loaded trinket records.", true, 2);
				return Game.instance.LoadStoreRecords();
			})
			.Then(delegate{
				LogLoadingDebug("Loaded store records.");
				DebugOverlay.Log("MainScene: Loaded store records.", true, 2);
				player.Initialize(Game.instance.storeRecords);
				return Game.instance.LoadChefsRecord();
			})
			.Then(delegate{
				LogLoadingDebug("Loaded chef records.");
				DebugOverlay.Log("MainScene: Loaded chef records.", true, 2);
				return Game.instance.LoadLiveOpsRecord();
			})
			.Then(delegate{
				LogLoadingDebug("Loaded live ops records.");
				Game.instance.SetupLoadingOverlay();
				DontDestroyOnLoad(frontCanvas);
				DebugOverlay.Log("MainScene: graphicsMemorySize: " + SystemInfo.graphicsMemorySize, true, 2);
				DebugOverlay.Log("MainScene: sistemMemorySize: " + SystemInfo.systemMemorySize, true, 2);
				if(SystemInfo.graphicsMemorySize <= 128
					|| SystemInfo.systemMemorySize <= 512
				){
					ShowIncompatibilityWarning(hasExistingSave);
				}
				else{
					ContinueToBaseScene(hasExistingSave);
				}
			})
			.Catch(delegate(Exception exception){
				LogLoadingDebug("Error occured! " + exception);
				DebugOverlay.LogError("MainScene: An exception occured!! " + exception);
				DebugOverlay.Show();
			});
		}
		private void ContinueToBaseScene(bool hasExistingSave){
			LogLoadingDebug("Preparing to go to base scene...");
			if(hasExistingSave){
				DebugOverlay.Log("MainScene: Has existing save.", true, 1);
				LogLoadingDebug("Reticulating splines...");
				SceneSwitcher.SwitchToBaseScene(null, false);
			}
			else{
				DebugOverlay.Log("MainScene: Has no existing save.", true, 1);
				LogLoadingDebug("Showing cloud notice...");
				ShowCloudNotice();
			}
		}
		private void ShowIncompatibilityWarning(bool hasExistingSave){
			LogLoadingDebug("Showing incompatibility warning");
			Sprite warningIconSprite = Resources.Load<Sprite>("Images/options_button");
			NotificationScene.CreateAndShow(
				"WARNING", 
				"Your device does not meet the minimum specs needed to run the game. You can still play but may experience performance issues.",
				"OK",
				() => {
					SceneManager.UnloadScene("NotificationScene");
					ContinueToBaseScene(hasExistingSave);
				},
				null,
				null,
				warningIconSprite
			);
		}
		private void ShowCloudNotice(){
			string platform = string.Empty;
			Sprite cloudIconSprite = null;
			string[] ids = new string[] {
				"UI_CLOUD_NOTICE_HEADER",
				"UI_CLOUD_NOTICE_MESSAGE_IOS",
				"UI_OK"
			};
			#if UNITY_IOS
				ids = new string[] {
					"UI_CLOUD_NOTICE_HEADER",
					"UI_CLOUD_NOTICE_MESSAGE_IOS",
					"UI_OK"
				};
				platform = "iCloud";
				cloudIconSprite = Resources.Load<Sprite>("Images/cloud_logo");
			#elif UNITY_ANDROID
				ids = new string[] {
					"UI_CLOUD_NOTICE_HEADER",
					"UI_CLOUD_NOTICE_MESSAGE_ANDROID",
					"UI_OK"
				};
				platform = "Google Play Games";
				cloudIconSprite = Resources.Load<Sprite>("Images/gpg_logo");
			#endif
			LocalizationVariables[] variables = new LocalizationVariables[] {
				null,
				new LocalizationVariables(platform),
				null
			};
			NotificationScene.LocalizeThenCreateAndShow(
				ids,
				variables,
				() => {
					SceneManager.UnloadScene("NotificationScene");
					LogLoadingDebug("Reticulating splines...");
					SceneSwitcher.SwitchToBaseScene(null, false);
				},
				null,
				cloudIconSprite
			);
		}

		public void SwitchToBaseScene(){
			SceneSwitcher.SwitchToBaseScene(null, true);
		}

		public void LogLoadingDebug(string str){
			if(loadingDebugLabel != null){
				loadingDebugLabel.text = str;
			}
		}
	}
}
