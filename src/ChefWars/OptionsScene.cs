using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Wellador;
using RSG;
using System;
using System.Linq;
using System.Collections.Generic;

namespace ChefWars{
	public class OptionsScene : MonoBehaviour{
		public Button soundButton;
		public TMP_Text lastCloudSavedLabel;
		public LocalizableDropdown languageDropdown;
		public Image cloudConnectionIcon;
		public Image cloudConnectionIcon2;
		public TMP_Text cloudConnectionLabel;
		public TMP_Text buildVersionLabel;
		public Button connectButton;
		private bool _shouldRefreshGame = false;

		private void Start(){
			string[] componentNames = new string[]{
				"soundButton",
				"languageDropdown",
				"lastCloudSavedLabel",
				"cloudConnectionIcon",
				"cloudConnectionIcon2",
				"cloudConnectionLabel",
				"buildVersionLabel",
				"connectButton"
			};
			MiscUtils.AssertIfNullFields(this, componentNames);
			UpdateConnectionSection();
			UpdateButton();
			SetupDropdown();
			buildVersionLabel.text = "v." + Application.version;
			Game.instance.loadingOverlay.Hide();
		}

		private void SetupDropdown(){
			LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();
			string currentLanguage = localizationManager.currentLanguage;
			string currentLanguageString = localizationManager.GetLanguageString(currentLanguage);
			List<LocalizableDropdownData> localizableDropdownDataList = new List<LocalizableDropdownData>();
			languageDropdown.SetMainData(new LocalizableDropdownData(currentLanguageString, currentLanguage));
			foreach(string languageId in localizationManager.languageIds){
				string languageString = localizationManager.GetLanguageString(languageId);
				if(languageString == null || languageString == string.Empty){
					continue;
				}
				localizableDropdownDataList.Add(new LocalizableDropdownData(languageString, languageId));
			}
			languageDropdown.AddItems(localizableDropdownDataList.ToArray());
			languageDropdown.onValueChanged = this.OnDropdownChanged;
		}

		private void UpdateConnectionSection(bool isForceLogout = false){
			bool isConnected = false;
			AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();
			LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();
			string notConnectedKey = string.Empty;
			connectButton.gameObject.SetActive(true);
			#if UNITY_IOS
				if(!isForceLogout && CloudSaveManagerIOS.IsConnected()){
					isConnected = true;
					connectButton.transform.GetComponentInChildren<TMP_Text>().text = "LOG OUT";
					cloudConnectionIcon.gameObject.SetActive(false);
					cloudConnectionLabel.gameObject.SetActive(false);
				}
				else{
					connectButton.transform.GetComponentInChildren<TMP_Text>().text = "CONNECT";
					cloudConnectionIcon.gameObject.SetActive(false);
					cloudConnectionLabel.gameObject.SetActive(true);
					notConnectedKey = "UI_OPTIONS_SCENE_NOT_CONNECTED_IOS";
				}
			#elif UNITY_ANDROID
				Sprite sprite = Resources.Load<Sprite>("Images/gpg_logo");
				cloudConnectionIcon2.sprite = sprite;
				cloudConnectionIcon.sprite = sprite;
				if(!isForceLogout && CloudSaveManagerAndroid.IsConnected()){
					isConnected = true;
					connectButton.transform.GetComponentInChildren<TMP_Text>().text = "LOG OUT";
					cloudConnectionIcon.gameObject.SetActive(false);
					cloudConnectionLabel.gameObject.SetActive(false);
				}
				else{
					connectButton.transform.GetComponentInChildren<TMP_Text>().text = "CONNECT";
					cloudConnectionIcon.gameObject.SetActive(false);
					cloudConnectionLabel.gameObject.SetActive(true);
					notConnectedKey = "UI_OPTIONS_SCENE_NOT_CONNECTED_ANDROID";
				}
			#endif
			if(notConnectedKey != string.Empty){
				localizationManager.GetLocalizedText(notConnectedKey, assetManager)
				.Then(delegate(string tStr){
					cloudConnectionLabel.text = tStr;
				})
				.Catch(delegate(Exception exception){
					Wellador.Debug.LogError(exception);
				});
			}
			if(isConnected){
				localizationManager.GetLocalizedText("UI_OPTIONS_SCENE_LAST_SAVED", assetManager)
				.Then(delegate(string tStr){
					lastCloudSavedLabel.text = tStr + " " + CloudSaveManager.lastCloudSaveDate.ToString();
					lastCloudSavedLabel.gameObject.SetActive(true);
				})
				.Catch(delegate(Exception exception){
					Wellador.Debug.LogError(exception);
				});
			}
			else{
				lastCloudSavedLabel.gameObject.SetActive(false);
			}
			connectButton.onClick.RemoveAllListeners();
			connectButton.onClick.AddListener(this.OnConnectButtonClicked);
		}

		private void OnDropdownChanged(int dropdownIndex, LocalizableDropdownData dropdownData){
			LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();
			string languageString = languageDropdown.items[dropdownIndex].text;
			string languageId = localizationManager.GetLanguageId(languageString);
			localizationManager.ChangeCurrentLanguage(languageId);
			Player player = Game.GetComponent<Player>();
			player.gameOptions.selectedLanguage = languageId;
			Player.Save(player, false);
			_shouldRefreshGame = true;
		}

		public void OnConnectButtonClicked(){
			#if UNITY_IOS
			if(CloudSaveManagerIOS.IsConnected()){
			#else
			if(CloudSaveManagerAndroid.IsConnected()){
			#endif
				SocialManager.Logout();
				UpdateConnectionSection(true);
			}
			else{
				Game.instance.loadingOverlay.Show(false);
				SocialManager.Authenticate(delegate(bool isConnected){
					Game.instance.loadingOverlay.Hide();
					if(isConnected){
						UpdateConnectionSection();
					}
				});
			}
		}

		public void OnSoundButtonClicked(){
			Player player = Game.GetComponent<Player>();
			if(player.gameOptions.isSoundOn){
				player.gameOptions.isSoundOn = false;
			}
			else{
				player.gameOptions.isSoundOn = true;
			}
			Player.Save(player, false);
			UpdateButton();
		}

		public void OnCloseButtonClicked(){
			if(_shouldRefreshGame){
				LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();
				AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();
				TutorialManager tutorialManager = Game.GetComponent<TutorialManager>();
				Game.instance.loadingOverlay.Show(true);
				string[] bundleNames = new string[]{
					BundleType.BASE_SCENE_BUNDLE
				};
				IPromise<AssetBundle>[] promises = new IPromise<AssetBundle>[bundleNames.Length];
				for(int i = 0; i < promises.Length; i++){
					promises[i] = assetManager.LoadAssetBundle(bundleNames[i]);
				}
				Promise<AssetBundle>.All(promises)
				.Then(delegate(IEnumerable<AssetBundle> assetBundles){
					DebugOverlay.Log("Done loading necessary bundles.", true, 1);
					Game.instance.LoadStoreRecords()
					.Then(delegate{
						return Game.instance.LoadAlbumRecords();
					})
					.Then(delegate{
						return Game.instance.LoadTrinketRecords();
					})
					.Then(delegate{
						return Game.instance.LoadChefsRecord();
					})
					.Then(delegate{
						return Game.instance.LoadIngredientRecord();
					})
					.Then(delegate{
						return Game.instance.LoadRecipeRecord();
					})
					.Then(delegate{
						return Game.instance.LoadPostcardRecord();
					})
					.Then(delegate{
						return tutorialManager.LoadTutorials();
					})
					.Then(delegate{
						SceneSwitcher.SwitchToBaseScene(null, true);
					})
					.Catch(delegate(Exception exception){
						DebugOverlay.LogError(exception.ToString());
						Game.instance.loadingOverlay.Hide();
					});
				})
				.Catch(delegate(Exception exception){
					DebugOverlay.LogError(exception.ToString());
					Game.instance.loadingOverlay.Hide();
				});
			}
			else{
				SceneManager.UnloadScene("OptionsScene");
			}
		}

		public void OnClearSavesButtonClicked(){
			Player player = Game.GetComponent<Player>();
			player.ClearAllSaves(delegate{
				PlayerPrefs.DeleteAll();
				Application.Quit();
			});
		}
		
		private void UpdateButton(){
			TMP_Text soundText = soundButton.GetComponentInChildren<TMP_Text>();
			Player player = Game.GetComponent<Player>();
			if(player.gameOptions.isSoundOn){
				soundText.text = "ON";
			}
			else{
				soundText.text = "OFF";
			}
		}
	}
}
