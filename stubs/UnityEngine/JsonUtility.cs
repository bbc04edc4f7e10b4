// Stand-in for the engine's JsonUtility, on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine {
    /// <summary>
    /// As the engine's: public fields and [SerializeField] private ones, no properties; fields of
    /// primitive, string, enum, [Serializable] class or struct type, and lists or arrays of those
    /// (no dictionaries, no engine objects). A script serializes its own fields only.
    /// </summary>
    public static class JsonUtility {
        public static string ToJson(object obj) {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint) {
            if (obj == null) return string.Empty;
            JsonSerializerOptions options = new JsonSerializerOptions();
            options.WriteIndented = prettyPrint;
            options.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
            return Write(obj, obj.GetType()).ToJsonString(options);
        }

        public static T FromJson<T>(string json) {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type) {
            // This stub builds an instance of any type, a MonoBehaviour included, whereas Unity's
            // FromJson throws for MonoBehaviour and ScriptableObject types and asks for
            // FromJsonOverwrite instead.
            return Read(Parse(json), type, New(type));
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite) {
            Read(Parse(json), objectToOverwrite.GetType(), objectToOverwrite);
        }

        static JsonObject Parse(string json) {
            JsonDocumentOptions options = new JsonDocumentOptions();
            options.AllowTrailingCommas = true;
            options.CommentHandling = JsonCommentHandling.Skip;
            JsonObject root = JsonNode.Parse(json, null, options) as JsonObject;
            if (root == null) throw new ArgumentException("not an object: " + json);
            return root;
        }

        // An object made without its constructor where the type has no empty one.
        static object New(Type type) {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        static List<FieldInfo> Fields(Type type) {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType) {
                chain.Insert(0, t);
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            foreach (Type t in chain) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(f.FieldType)) {
                        fields.Add(f);
                    }
                }
            }
            return fields;
        }

        static bool IsSerializable(Type type) {
            Type element = ElementType(type);
            return IsSerializableElement(element != null ? element : type);
        }

        static bool IsSerializableElement(Type type) {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
            return type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly
                && !typeof(Object).IsAssignableFrom(type) && ElementType(type) == null;
        }

        // The element type of an array or List, else null.
        static Type ElementType(Type type) {
            if (type.IsArray) return type.GetElementType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return type.GetGenericArguments()[0];
            return null;
        }

        static JsonNode Write(object value, Type type) {
            if (type == typeof(string)) return JsonValue.Create(value == null ? string.Empty : (string)value);
            if (type == typeof(bool)) return JsonValue.Create((bool)value);
            if (type.IsEnum) return JsonValue.Create(Convert.ToInt64(value));
            if (type.IsPrimitive) return JsonNode.Parse(Convert.ToString(value, CultureInfo.InvariantCulture));
            Type element = ElementType(type);
            if (element != null) {
                JsonArray array = new JsonArray();
                if (value != null) {
                    foreach (object item in (IEnumerable)value) array.Add(Write(item, element));
                }
                return array;
            }
            JsonObject obj = new JsonObject();
            if (value == null) value = New(type);
            foreach (FieldInfo f in Fields(type)) obj[f.Name] = Write(f.GetValue(value), f.FieldType);
            return obj;
        }

        // Fields missing from the JSON keep their values.
        static object Read(JsonNode node, Type type, object existing) {
            if (node == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            Type element = ElementType(type);
            JsonObject obj = node as JsonObject;
            JsonArray array = node as JsonArray;
            if (element != null) {
                if (array == null) return existing;
                IList list = type.IsArray ? (IList)Array.CreateInstance(element, array.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < array.Count; i++) {
                    object item = Read(array[i], element, null);
                    if (type.IsArray) list[i] = item;
                    else list.Add(item);
                }
                return list;
            }
            if (obj != null) {
                if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return existing;
                object target = existing != null ? existing : New(type);
                foreach (FieldInfo f in Fields(type)) {
                    JsonNode child;
                    if (obj.TryGetPropertyValue(f.Name, out child)) f.SetValue(target, Read(child, f.FieldType, f.GetValue(target)));
                }
                return target;
            }
            if (array != null) return existing;
            string text;
            if (!((JsonValue)node).TryGetValue<string>(out text)) text = node.ToJsonString();
            if (type == typeof(string)) return text;
            if (type == typeof(bool)) return text == "true" || text == "1";
            if (!type.IsPrimitive && !type.IsEnum) return existing;
            decimal number;
            if (!decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) {
                return type.IsEnum && Enum.IsDefined(type, text) ? Enum.Parse(type, text) : Activator.CreateInstance(type);
            }
            if (type.IsEnum) return Enum.ToObject(type, (long)number);
            return Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
        }
    }
}
