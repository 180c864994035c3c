// Stands for SimpleJSON's JSONNode. A working replacement written from the game's calls, on
// System.Text.Json.Nodes: nodes read from the same parsed tree share it, so a key set through one
// (node["id"] = key) is seen by every later read of that tree.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON {
    public class JSONNode {
        private static readonly JsonSerializerOptions TextOptions = new JsonSerializerOptions {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        // Null for a JSON null and for a missing key.
        private readonly JsonNode _node;
        private readonly bool _isMissing;

        internal JSONNode(JsonNode node, bool isMissing) {
            _node = node;
            _isMissing = isMissing;
        }

        /// <summary>
        /// The child under key. A missing key (or a node that is no object) gives a node that
        /// compares equal to null. Setting needs this node to be an object.
        /// </summary>
        public JSONNode this[string key] {
            get {
                if (_node is JsonObject jsonObject && jsonObject.TryGetPropertyValue(key, out JsonNode child)) {
                    return new JSONNode(child, false);
                }
                return new JSONNode(null, true);
            }
            set {
                if (!(_node is JsonObject jsonObject)) {
                    throw new InvalidOperationException("Cannot set key " + key + " on a JSON node that is not an object.");
                }
                JsonNode newChild = ReferenceEquals(value, null) ? null : value._node;
                if (newChild != null && newChild.Parent != null) {
                    newChild = newChild.DeepClone();
                }
                jsonObject[key] = newChild;
            }
        }

        /// <summary>
        /// Number of keys of an object or items of an array, 0 for anything else.
        /// </summary>
        public int Count {
            get {
                if (_node is JsonObject jsonObject) {
                    return jsonObject.Count;
                }
                if (_node is JsonArray jsonArray) {
                    return jsonArray.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// The keys of an object in file order, none for anything else.
        /// </summary>
        public IEnumerable<string> Keys {
            get {
                if (_node is JsonObject jsonObject) {
                    return jsonObject.Select(pair => pair.Key).ToList();
                }
                return new List<string>();
            }
        }

        /// <summary>
        /// The node as JSON text; a missing node gives an empty string.
        /// </summary>
        public override string ToString() {
            if (_isMissing) {
                return string.Empty;
            }
            if (_node == null) {
                return "null";
            }
            return _node.ToJsonString(TextOptions);
        }

        /// <summary>
        /// A string node gives its text, a number or true/false its JSON text, an object or array
        /// its JSON text; null, JSON null and a missing node give null.
        /// </summary>
        public static implicit operator string(JSONNode node) {
            if (IsNullOrMissing(node)) {
                return null;
            }
            if (node._node is JsonValue jsonValue && jsonValue.GetValueKind() == JsonValueKind.String) {
                return jsonValue.GetValue<string>();
            }
            return node._node.ToJsonString(TextOptions);
        }

        public static implicit operator JSONNode(string value) {
            return new JSONNode(JsonValue.Create(value), false);
        }

        /// <summary>
        /// Against null: true for null, JSON null and a missing node. Against a string: true when
        /// the node's string value is that string. Otherwise the same node object.
        /// </summary>
        public static bool operator ==(JSONNode node, object other) {
            if (ReferenceEquals(node, other)) {
                return true;
            }
            if (other is null || other is JSONNode otherNode && IsNullOrMissing(otherNode)) {
                return IsNullOrMissing(node);
            }
            if (other is string text) {
                return !IsNullOrMissing(node) && (string)node == text;
            }
            return false;
        }

        public static bool operator !=(JSONNode node, object other) {
            return !(node == other);
        }

        private static bool IsNullOrMissing(JSONNode node) {
            return ReferenceEquals(node, null) || node._isMissing || node._node == null;
        }
    }
}
