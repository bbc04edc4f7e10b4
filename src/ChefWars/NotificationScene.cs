/*
 * Shows a modal notification scene with a title, message, up to two buttons, an optional icon,
 * sound and sunburst or confetti effects. Callers use the static CreateAndShow, or
 * LocalizeThenCreateAndShow, which first turns string ids into localized texts and then calls
 * CreateAndShow. The values travel inside SceneParameters to the new scene instance. There
 * ReceiveSceneParameters copies them into private fields, and Start reads those fields to fill in
 * the UI. A button with no callback closes the scene, and OnDestroy removes the listeners that
 * Start added.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Wellador;
using RSG;
using TMPro;

namespace ChefWars{
	public class NotificationScene : SceneComponent{
		public TMP_Text titleLabel;
		public TMP_Text mainLabel;
		public Image iconImage;
		public Button button1;
		public Button button2;
		public GameObject sunburst;
		public GameObject confetti;
		private string _titleString;
		private string _mainString;
		private Sprite _iconSprite;
		private bool _enableSunburst;
		private bool _enableConfetti;
		private AudioClip _audioClipToPlay;
		private string _button1String;
		private string _button2String;
		private UnityAction _toCallOnButton1Clicked;
		private UnityAction _toCallOnButton2Clicked;

		public static void LocalizeThenCreateAndShow(
			string[] ids,
			LocalizationVariables[] variables = null,
			UnityAction tToCallOnButton1Clicked = null, 
			UnityAction tToCallOnButton2Clicked = null, 
			Sprite tIconSprite = null,
			AudioClip audioClipToPlay = null,
			bool enableSunburst = false,
			bool enableConfetti = false,
			bool isQueued = true
		){
			AssetBundleManager assetManager = Game.GetComponent<AssetBundleManager>();
			LocalizationManager localizationManager = Game.GetComponent<LocalizationManager>();
			localizationManager.GetLocalizedTexts(ids, assetManager, variables)
			.Then(delegate(string[] texts){
				string tButton1String = null;
				// Texts are used by position: 0 is the title, 1 is the message, 2 is button 1 and
				// 3 is button 2. With three ids, as in the cloud notice, tButton2String stays
				// null, so Start hides the second button.
				if(texts.Length >= 3){
					tButton1String = texts[2];
				}
				string tButton2String = null;
				if(texts.Length >= 4){
					tButton2String = texts[3];
				}
				CreateAndShow(
					texts[0],
					texts[1],
					tButton1String,
					tToCallOnButton1Clicked,
					tButton2String,
					tToCallOnButton2Clicked,
					tIconSprite,
					audioClipToPlay,
					enableSunburst,
					enableConfetti,
					isQueued
				);
			})
			.Catch(delegate(Exception exception){
				// A localization failure is only logged, and no notification is shown.
				Wellador.Debug.LogError(exception);
			});
		}

		public static void CreateAndShow(
			string tTitleString, 
			string tMainString, 
			string tButton1String, 
			UnityAction tToCallOnButton1Clicked = null,
			string tButton2String = null, 
			UnityAction tToCallOnButton2Clicked = null, 
			Sprite tIconSprite = null,
			AudioClip audioClipToPlay = null,
			bool enableSunburst = false,
			bool enableConfetti = false,
			bool isQueued = true
		){
			// Fields are read back by name in ReceiveSceneParameters; keep both sides in step when
			// adding or renaming values.
			SceneParameters sceneParameters = new SceneParameters(new {
				titleString = tTitleString,
				mainString = tMainString,
				toCallOnButton1Clicked = tToCallOnButton1Clicked,
				button1String = tButton1String,
				toCallOnButton2Clicked = tToCallOnButton2Clicked,
				button2String = tButton2String,
				iconSprite = tIconSprite,
				audioClipToPlay,
				enableSunburst,
				enableConfetti
			});
			// The scene is pushed with LoadSceneType.PUSH in both cases. isQueued only chooses
			// between SceneManager.QueueScene and an immediate SceneManager.LoadScene.
			if(isQueued){
				SceneManager.QueueScene("NotificationScene", sceneParameters, null, LoadSceneType.PUSH);
			}
			else{
				SceneManager.LoadScene("NotificationScene", sceneParameters, null, LoadSceneType.PUSH);
			}
		}

		public override void ReceiveSceneParameters(SceneParameters sceneParameters){
			_titleString = GetSceneParameter<string>("titleString", sceneParameters);
			_mainString = GetSceneParameter<string>("mainString", sceneParameters);
			// The trailing true is passed only for values that CreateAndShow lets callers leave
			// null or default. titleString, mainString and button1String are read without it.
			_iconSprite = GetSceneParameter<Sprite>("iconSprite", sceneParameters, true);
			_audioClipToPlay = GetSceneParameter<AudioClip>("audioClipToPlay", sceneParameters, true);
			_button1String = GetSceneParameter<string>("button1String", sceneParameters);
			_button2String = GetSceneParameter<string>("button2String", sceneParameters, true);
			_enableSunburst = GetSceneParameter<bool>("enableSunburst", sceneParameters, true);
			_enableConfetti = GetSceneParameter<bool>("enableConfetti", sceneParameters, true);
			_toCallOnButton1Clicked = GetSceneParameter<UnityAction>("toCallOnButton1Clicked", sceneParameters, true);
			_toCallOnButton2Clicked = GetSceneParameter<UnityAction>("toCallOnButton2Clicked", sceneParameters, true);
		}

		private void Start(){
			string[] componentNames = new string[]{
				"titleLabel",
				"mainLabel",
				"iconImage",
				"button1",
				"button2",
				"sunburst",
				"confetti"
			};
			MiscUtils.AssertIfNullFields(this, componentNames);
			button1.GetComponentInChildren<TMP_Text>().text = _button1String;
			// A null second label hides button 2, so any second callback attached below can never
			// be clicked.
			if(_button2String != null){
				button2.GetComponentInChildren<TMP_Text>().text = _button2String;
			}
			else{
				button2.gameObject.SetActive(false);
			}
			// A callback given by the caller replaces the default close, so that callback must
			// unload "NotificationScene" itself if the popup should go away.
			if(_toCallOnButton1Clicked != null){
				button1.onClick.AddListener(_toCallOnButton1Clicked);
			}
			else{
				button1.onClick.AddListener(CloseNotificationScene);
			}
			if(_toCallOnButton2Clicked != null){
				button2.onClick.AddListener(_toCallOnButton2Clicked);
			}
			else{
				button2.onClick.AddListener(CloseNotificationScene);
			}
			if(_iconSprite != null){
				iconImage.sprite = _iconSprite;
				iconImage.preserveAspect = true;
				// The icon's Animator needs an "EnterTrigger" trigger.
				iconImage.GetComponent<Animator>().SetTrigger("EnterTrigger");
			}
			else{
				// This deactivates the icon's parent rather than the image, so the whole icon
				// container disappears.
				iconImage.transform.parent.gameObject.SetActive(false);
			}
			titleLabel.text = _titleString;
			mainLabel.text = _mainString;
			if(_enableSunburst && sunburst != null){
				sunburst.SetActive(true);
			}
			if(_enableConfetti && confetti != null){
				confetti.SetActive(true);
			}
			// The clip plays through the AudioSource on the Game object.
			if(_audioClipToPlay != null){
				AudioSource audioSource = Game.GetComponent<AudioSource>();
				audioSource.PlayOneShot(_audioClipToPlay);
			}
		}

		public void CloseNotificationScene(){
			SceneManager.UnloadScene("NotificationScene");
		}

		private void OnDestroy(){
			// The listeners are removed so that callbacks added in Start do not stay on the
			// buttons after the scene is destroyed.
			base.OnDestroy();
			button1.onClick.RemoveAllListeners();
			button2.onClick.RemoveAllListeners();
		}
	}
}
