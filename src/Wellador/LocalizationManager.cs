/*
 * Holds the language table that Setup reads and serves localized texts through promises. Each text
 * request captures the current language when it is made, then fetches and parses the localized
 * strings asset through the asset manager. The static GetText picks the key's entry in that
 * language, falls back to the key itself, and formats the result. LocalizeRecords and
 * LocalizeDataObjects overwrite the named string fields of records through JsonUtils. A failed
 * fetch rejects the promise that was handed back. The font and display-name lookups return nothing
 * until Setup has run.
 */
using System;
using System.Collections.Generic;
using RSG;
using SimpleJSON;
using UnityEngine;

namespace Wellador
{
    /// <summary>
    /// The languages, their display names and fonts (from the fonts text asset), and the texts in
    /// the current language, read from the localized_strings asset of pre_setup_bundle: one key
    /// per text, holding its text by language id.
    /// </summary>
    public class LocalizationManager : MonoBehaviour
    {
        const string LOCALIZED_STRINGS_BUNDLE = "pre_setup_bundle";
        const string LOCALIZED_STRINGS_ASSET = "localized_strings";

        /// <summary>
        /// Stays "en" until Setup finds at least one language, then becomes the first language id
        /// of the fonts asset.
        /// </summary>
        public string currentLanguage = "en";

        /// <summary>
        /// Only SetupFontToUse sets this, and Setup does not call it, so it stays unset until a
        /// known language is chosen.
        /// </summary>
        public string currentFont;

        // Language ids in display order; the first is the default language.
        public List<string> languageIds = new List<string>();

        private Dictionary<string, string> _displayNames = new Dictionary<string, string>();
        private Dictionary<string, string> _fonts = new Dictionary<string, string>();

        // Reads {"<language id>": {"displayName": "...", "font": "..."}, ...}.
        public void Setup(TextAsset fonts)
        {
            // Clearing first lets Setup run again without duplicate ids in languageIds.
            languageIds.Clear();
            _displayNames.Clear();
            _fonts.Clear();

            JSONNode parsed = JSON.Parse(fonts.text);
            foreach (string languageId in parsed.Keys) {
                languageIds.Add(languageId);
                _displayNames[languageId] = parsed[languageId]["displayName"];
                _fonts[languageId] = parsed[languageId]["font"];
            }

            // With an empty fonts object, currentLanguage keeps its earlier value.
            if (languageIds.Count > 0) {
                currentLanguage = languageIds[0];
            }
        }

        public void ChangeCurrentLanguage(string languageId)
        {
            // The id is not checked against languageIds, so an unknown id still becomes current
            // but leaves currentFont unchanged.
            currentLanguage = languageId;
            SetupFontToUse(languageId);
        }

        public void SetupFontToUse(string languageId)
        {
            if (_fonts.ContainsKey(languageId)) {
                currentFont = _fonts[languageId];
            }
        }

        // The display name of a language; null when unknown.
        public string GetLanguageString(string languageId)
        {
            if (!_displayNames.ContainsKey(languageId)) {
                return null;
            }

            return _displayNames[languageId];
        }

        // The language id of a display name; null when unknown.
        public string GetLanguageId(string text)
        {
            // This is a linear scan; if two languages share a display name, the first one
            // enumerated wins.
            foreach (string languageId in _displayNames.Keys) {
                if (_displayNames[languageId] == text) {
                    return languageId;
                }
            }

            return null;
        }

        public IPromise<string> GetLocalizedText(string key, AssetBundleManager assetManager, LocalizationVariables formattingArgs = null)
        {
            Promise<string> promise = new Promise<string>();
            // The language is captured now, so a language change made while the asset is being
            // fetched does not affect this request.
            string language = currentLanguage;
            FetchLocalizedStrings(assetManager, (JSONNode localizedStrings) => {
                promise.Resolve(GetText(localizedStrings, key, language, formattingArgs));
            }, promise.Reject);

            return promise;
        }

        // A null entry of formattingArgs leaves its text unformatted.
        public IPromise<string[]> GetLocalizedTexts(string[] keys, AssetBundleManager assetManager, LocalizationVariables[] formattingArgs = null)
        {
            Promise<string[]> promise = new Promise<string[]>();
            string language = currentLanguage;
            FetchLocalizedStrings(assetManager, (JSONNode localizedStrings) => {
                // The texts keep the order of keys, so texts[i] always belongs to keys[i].
                string[] texts = new string[keys.Length];
                for (int i = 0; i < keys.Length; i++) {
                    LocalizationVariables variables = null;
                    // A formattingArgs array shorter than keys leaves the remaining texts
                    // unformatted. For example, keys ["a","b"] with one argument set formats only
                    // "a".
                    if (formattingArgs != null && i < formattingArgs.Length) {
                        variables = formattingArgs[i];
                    }

                    texts[i] = GetText(localizedStrings, keys[i], language, variables);
                }

                promise.Resolve(texts);
            }, promise.Reject);

            return promise;
        }

        // Replaces the named fields of every loaded record with their text in the current language.
        public IPromise LocalizeRecords<T>(JsonRecord<T> record, string[] fieldIds, AssetBundleManager assetManager)
        {
            Promise promise = new Promise();
            string language = currentLanguage;
            FetchLocalizedStrings(assetManager, (JSONNode localizedStrings) => {
                // When no records are loaded, MatchSome does nothing, yet the promise below still
                // resolves.
                record.GetAllRecords().MatchSome((List<T> records) => {
                    foreach (T toReplace in records) {
                        JsonUtils.ReplaceWithLocalizedStrings<T>(toReplace, fieldIds, localizedStrings, language);
                    }
                });

                // The promise resolves only after every record has been replaced, so a caller's
                // Then sees the localized fields.
                promise.Resolve();
            }, promise.Reject);

            return promise;
        }

        /// <summary>
        /// Unlike LocalizeRecords, this takes the language as an argument and resolves with a new
        /// array whose element i is the result for objects[i].
        /// </summary>
        public static IPromise<T[]> LocalizeDataObjects<T>(T[] objects, string[] fieldIds, AssetBundleManager assetManager, string language)
        {
            Promise<T[]> promise = new Promise<T[]>();
            FetchLocalizedStrings(assetManager, (JSONNode localizedStrings) => {
                T[] localized = new T[objects.Length];
                for (int i = 0; i < objects.Length; i++) {
                    localized[i] = JsonUtils.ReplaceWithLocalizedStrings<T>(objects[i], fieldIds, localizedStrings, language);
                }

                promise.Resolve(localized);
            }, promise.Reject);

            return promise;
        }

        private static void FetchLocalizedStrings(AssetBundleManager assetManager, Action<JSONNode> onFetched, Action<Exception> onError)
        {
            // Each call fetches and parses the whole asset again. A failed fetch, or a throw
            // inside onFetched such as a string.Format error, reaches onError, which the callers
            // wire to reject their promise.
            assetManager.FetchAsset<TextAsset>(LOCALIZED_STRINGS_BUNDLE, LOCALIZED_STRINGS_ASSET, true)
            .Then((TextAsset textAsset) => {
                onFetched(JSON.Parse(textAsset.text));
            })
            .Catch(onError);
        }

        // The key's text in the language, formatted with the variables; the key itself when it
        // has none.
        private static string GetText(JSONNode localizedStrings, string key, string language, LocalizationVariables variables)
        {
            JSONNode translations = localizedStrings[key];
            string text = null;
            // A key missing from the table leaves text null, which the fallback below handles.
            if (translations != null) {
                text = translations[language];
            }

            // Given the key "menu_play" with no "fr" entry, the method logs a warning and returns
            // "menu_play", so the label shows the key instead of staying blank.
            if (text == null || text == string.Empty) {
                Debug.LogWarning("LocalizationManager: No " + language + " text for " + key);
                return key;
            }

            if (variables != null) {
                // The values fill {0}, {1} and so on in order. A place beyond values.Length makes
                // string.Format throw a FormatException.
                text = string.Format(text, variables.values);
            }

            return text;
        }
    }
}
