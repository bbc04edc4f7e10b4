// Stands in for SimpleJSON's JSON: parses JSON text into a JSONNode (System.Text.Json does it).
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            return JSONNode.Wrap(JsonNode.Parse(text));
        }
    }
}
