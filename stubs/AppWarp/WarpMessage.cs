// Stand-in for the AppWarp client (its wire messages): one JSON object a line, UTF-8, exchanged with
// the stand-in server (stubs/Server/WarpServer.cs) over loopback. Requests carry "op", answers and
// notifications carry "cb" (the listener method they are delivered to).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.shephertz.app42.gaming.multiplayer.client.events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.shephertz.app42.gaming.multiplayer.client.message
{
    public sealed class WarpMessage
    {
        private readonly JObject json;

        private WarpMessage(JObject json) => this.json = json;

        /// <summary>A request line: {"op": op, ...the fields of the anonymous object}.</summary>
        internal static WarpMessage Request(string op, object fields = null)
        {
            var json = fields == null ? new JObject() : JObject.FromObject(fields);
            json.AddFirst(new JProperty("op", op));
            return new WarpMessage(json);
        }

        /// <summary>Reads one server line; strings stay strings (no date guessing). Null if not a JSON object.</summary>
        internal static WarpMessage Parse(string line)
        {
            try
            {
                var reader = new JsonTextReader(new StringReader(line)) { DateParseHandling = DateParseHandling.None };
                return JToken.ReadFrom(reader) is JObject json ? new WarpMessage(json) : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        internal string ToLine() => json.ToString(Formatting.None);

        internal string Callback => (string)json["cb"];

        internal byte Result => (byte)((int?)json["result"] ?? 0);

        internal string Text(string key)
        {
            var t = json[key];
            if (t == null || t.Type == JTokenType.Null) return null;
            return t.Type == JTokenType.String ? (string)t : t.ToString(Formatting.None);
        }

        /// <summary>A string list; null when missing or empty (as joined users are).</summary>
        internal string[] Strings(string key) => json[key] is JArray a && a.Count > 0 ? a.Select(t => (string)t).ToArray() : null;

        internal RoomData Room(string key = "room") => ToRoom(json[key]);

        internal RoomData[] Rooms(string key) => json[key] is JArray a ? a.Select(ToRoom).ToArray() : new RoomData[0];

        /// <summary>Properties as plain .NET values: long, double, bool, string (other JSON as its text).</summary>
        internal Dictionary<string, object> Props(string key)
        {
            var props = new Dictionary<string, object>();
            if (json[key] is JObject o)
            {
                foreach (var p in o.Properties())
                {
                    props[p.Name] = p.Value is JValue v ? v.Value : p.Value.ToString(Formatting.None);
                }
            }
            return props;
        }

        private static RoomData ToRoom(JToken t) =>
            t is JObject o ? new RoomData((string)o["id"], (string)o["name"], (string)o["owner"]) : null;
    }
}
