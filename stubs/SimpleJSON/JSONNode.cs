// Stands in for SimpleJSON's JSONNode: a node of parsed JSON, over System.Text.Json.Nodes.
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

#pragma warning disable 660, 661

namespace SimpleJSON
{
    public class JSONNode
    {
        private JsonNode _node;

        private JSONNode(JsonNode node)
        {
            _node = node;
        }

        // A missing key, or a JSON null, gives null.
        internal static JSONNode Wrap(JsonNode node)
        {
            return node == null ? null : new JSONNode(node);
        }

        public JSONNode this[string key]
        {
            get
            {
                JsonObject jsonObject = _node as JsonObject;
                // A missing key gives null here, while real SimpleJSON gives a placeholder node
                // that equals null yet can still be indexed or assigned to.
                return jsonObject == null ? null : Wrap(jsonObject[key]);
            }
            set
            {
                _node[key] = value == null ? null : value._node;
            }
        }

        public int Count
        {
            get
            {
                if (_node is JsonObject)
                {
                    return ((JsonObject)_node).Count;
                }

                return _node is JsonArray ? ((JsonArray)_node).Count : 0;
            }
        }

        public IEnumerable<string> Keys
        {
            get
            {
                List<string> keys = new List<string>();
                if (_node is JsonObject)
                {
                    foreach (KeyValuePair<string, JsonNode> pair in (JsonObject)_node)
                    {
                        keys.Add(pair.Key);
                    }
                }

                return keys;
            }
        }

        // A string's text, a number's or a bool's JSON text, empty for an object or array.
        private string Value
        {
            get
            {
                if (!(_node is JsonValue))
                {
                    return string.Empty;
                }

                return _node.GetValueKind() == JsonValueKind.String ? _node.GetValue<string>() : _node.ToJsonString();
            }
        }

        public override string ToString()
        {
            return _node.ToJsonString();
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }

        public static implicit operator JSONNode(string text)
        {
            return text == null ? null : new JSONNode(JsonValue.Create(text));
        }

        // Against null: whether the node is missing; against a string: whether its text matches.
        public static bool operator ==(JSONNode node, string text)
        {
            if ((object)node == null)
            {
                return text == null;
            }

            return text != null && node.Value == text;
        }

        public static bool operator !=(JSONNode node, string text)
        {
            return !(node == text);
        }
    }
}
