// Stand-in for the SimpleJSON library: JSON.Parse and JSONNode (string and int indexers, Value,
// Count) over System.Text.Json. A missing key or index gives a node whose Value is "" and Count 0;
// an empty text parses to null.
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrEmpty(aJSON)) return null;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(aJSON)) return new JSONNode(document.RootElement.Clone());
            }
            catch (JsonException) { return null; }
        }
    }

    public class JSONNode
    {
        private readonly JsonElement element;

        internal JSONNode(JsonElement element) { this.element = element; }

        public JSONNode this[string aKey]
        {
            get
            {
                JsonElement child;
                // A missing key gives a node that is not null here; SimpleJSON's placeholder for
                // one compares equal to null, but this class has no == of its own, so a null test
                // on the result is always false.
                return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out child) ? new JSONNode(child) : new JSONNode(default(JsonElement));
            }
        }

        public JSONNode this[int aIndex]
        {
            get
            {
                bool inside = element.ValueKind == JsonValueKind.Array && aIndex >= 0 && aIndex < element.GetArrayLength();
                return new JSONNode(inside ? element[aIndex] : default(JsonElement));
            }
        }

        public string Value
        {
            get
            {
                switch (element.ValueKind)
                {
                    case JsonValueKind.String: return element.GetString();
                    case JsonValueKind.Number:
                    case JsonValueKind.True:
                    case JsonValueKind.False: return element.GetRawText();
                    default: return "";
                }
            }
        }

        public int Count
        {
            get
            {
                if (element.ValueKind == JsonValueKind.Array) return element.GetArrayLength();
                int count = 0;
                if (element.ValueKind == JsonValueKind.Object) foreach (JsonProperty p in element.EnumerateObject()) count++;
                return count;
            }
        }

        public override string ToString() { return element.ValueKind == JsonValueKind.Undefined ? "" : element.GetRawText(); }
    }
}
