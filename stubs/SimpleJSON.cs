// Stand-in for the rest of the SimpleJSON library, which no registry serves: what the scripts read,
// with the parsing handed on to System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>A missing key or index gives a node whose string is null; a number gives its text.</summary>
    public class JSONNode
    {
        readonly JsonElement element;

        JSONNode(JsonElement element) { this.element = element; }

        public static JSONNode Parse(string aJSON) => new JSONNode(JsonDocument.Parse(aJSON).RootElement);

        public JSONNode this[string aKey] => new JSONNode(element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out JsonElement child) ? child : default);

        public JSONNode this[int aIndex] => new JSONNode(element.ValueKind == JsonValueKind.Array && aIndex < element.GetArrayLength() ? element[aIndex] : default);

        public static implicit operator string(JSONNode d)
        {
            switch (d.element.ValueKind)
            {
                case JsonValueKind.Undefined:
                case JsonValueKind.Null: return null;
                case JsonValueKind.String: return d.element.GetString();
                default: return d.element.GetRawText();
            }
        }
    }
}
