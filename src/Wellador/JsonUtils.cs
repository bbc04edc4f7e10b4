using System;
using System.Reflection;
using SimpleJSON;
using UnityEngine;

namespace Wellador
{
    public class JsonUtils
    {
        public JsonUtils()
        {
        }

        /// <summary>
        /// Converts through JsonUtility, so only fields that Unity's JsonUtility can serialize on T
        /// are filled. A non-null id overwrites any "id" value the node already holds.
        /// </summary>
        public static T SerializeJson<T>(JSONNode node, string id=null)
        {
            if (id != null) {
                node["id"] = id;
            }

            return JsonUtility.FromJson<T>(node.ToString());
        }

        //Replaces a record's field value with the localized string. Key is needed to query the localized string.
        public static T ReplaceWithLocalizedStrings<T>(T toReplace, string[] fieldIds, JSONNode localizedStrings, string language)
        {
            string[] languages = new string[]{language};
            return ReplaceWithLocalizedStrings<T>(toReplace, fieldIds, localizedStrings, languages);
        }

        //Replaces a record's field value with the localized string. Key is needed to query the localized string.
        public static T ReplaceWithLocalizedStrings<T>(T toReplace, string[] fieldIds, JSONNode localizedStrings, string[] languages)
        {
            foreach (string fieldId in fieldIds) {
                T maybeReplaced = ReplaceWithLocalizedString<T>(toReplace, fieldId, localizedStrings, languages);
                // A default result (null, or an empty struct) means that field could not be
                // localized. The record from the previous step is kept, so one bad field does not
                // cancel the others.
                if (!Equals(maybeReplaced, default(T))) {
                    toReplace = maybeReplaced;
                }
            }

            return toReplace;
        }

        //Replaces a record's field value with the localized string. Key is needed to query the localized string.
        private static T ReplaceWithLocalizedString<T>(T toReplace, string fieldId, JSONNode localizedStrings, string language)
        {
            string[] languages = new string[]{language};
            return ReplaceWithLocalizedString<T>(toReplace, fieldId, localizedStrings, languages);
        }

        //Replaces a record's field value with the localized string. Key is needed to query the localized string.
        private static T ReplaceWithLocalizedString<T>(T toReplace, string fieldId, JSONNode localizedStrings, string[] languages)
        {
            Type recordObjectType = typeof (T);

            if (toReplace == null) {
                return default(T);
            }

            // GetField with no binding flags finds only public instance or static fields, not
            // properties or private fields.
            FieldInfo field = recordObjectType.GetField(fieldId);
            if (field == null) {
                Debug.LogError("Could not GetField field id: " + fieldId);
                return default(T);
            }

            object fieldValue = field.GetValue(toReplace);
            if (fieldValue == null) {
                return default(T);
            }

            string localizedKey = fieldValue as string;
            if (localizedKey == string.Empty) {
                Debug.LogWarning("String value for " + fieldId + " is empty");
                return default(T);
            }

            if (localizedKey == null) {
                Debug.LogWarning("Could not get string value for " + fieldId);
                return default(T);
            }

            JSONNode translations = localizedStrings[localizedKey];
            if (translations == null) {
                Debug.LogWarning("Could not get the node for fieldId: " + fieldId + " with key: " + localizedKey);
                return default(T);
            }

            string translation = null;
            foreach (string language in languages) {
                JSONNode languageTranslation = translations[language];
                if (languageTranslation != null && languageTranslation != string.Empty) {
                    translation = languageTranslation;
                    break;
                }
            }

            // When a key exists but has no usable language, the field is still overwritten with an
            // empty string rather than left holding the key.
            if (translation == null) {
                translation = string.Empty;
                Debug.LogWarning("Could not get the string of " + localizedKey + " for given languages.");
            }

            // Boxing lets SetValue work on a struct T. The change is made on the boxed copy and
            // read back by the unbox that follows.
            object objectToReplace = toReplace;
            field.SetValue(objectToReplace, translation);
            toReplace = (T)objectToReplace;

            return toReplace;
        }
    }
}
