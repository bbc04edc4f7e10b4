using System;
using System.Collections.Generic;
using System.Reflection;

namespace Wellador
{
    public static class MiscUtils
    {
        // Logs an error for each named field of instance, public or not, that holds null. A
        // destroyed engine object counts as null.
        public static void AssertIfNullFields(object instance, string[] fieldNames)
        {
            Type type = instance.GetType();
            foreach (string fieldName in fieldNames) {
                FieldInfo field = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field == null) {
                    Debug.LogError(type.Name + ": There is no field " + fieldName);
                    continue;
                }

                object value = field.GetValue(instance);
                if (value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null)) {
                    Debug.LogError(type.Name + ": " + fieldName + " is null");
                }
            }
        }

        // Maps each object to its name; null entries are left out.
        public static Dictionary<string, T> CreateSpriteDictionary<T>(T[] objects) where T : UnityEngine.Object
        {
            Dictionary<string, T> dictionary = new Dictionary<string, T>();
            foreach (T item in objects) {
                if (item != null) {
                    dictionary[item.name] = item;
                }
            }

            return dictionary;
        }

        // Upper-cases the first letter of each space-separated word.
        public static string CapitalizeFirstLetters(string text)
        {
            string[] words = text.Split(' ');
            for (int i = 0; i < words.Length; i++) {
                if (words[i].Length > 0) {
                    words[i] = char.ToUpper(words[i][0]) + words[i].Substring(1);
                }
            }

            return string.Join(" ", words);
        }

        // The enum value named exactly text; throws when there is none.
        public static T GetEnumByString<T>(string text)
        {
            return (T)Enum.Parse(typeof(T), text);
        }
    }
}
