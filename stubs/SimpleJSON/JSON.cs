// Stands for SimpleJSON's JSON class. A working replacement written from the game's calls, parsing
// with System.Text.Json.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON {
    public static class JSON {
        /// <summary>
        /// Parses JSON text into a JSONNode tree. Comments and trailing commas are accepted;
        /// malformed text throws.
        /// </summary>
        public static JSONNode Parse(string aJSON) {
            var options = new JsonDocumentOptions {
                AllowTrailingCommas = true,
                CommentHandling = JsonCommentHandling.Skip
            };
            return new JSONNode(JsonNode.Parse(aJSON, null, options), false);
        }
    }
}
