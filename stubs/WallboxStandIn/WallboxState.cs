using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace WallboxStandIn
{
    /// <summary>
    /// What the stand-in wallbox knows while it runs: the settings tree, the key/value map, the
    /// local whitelist, the finished charging sessions, the one running session, the login tokens
    /// and sessions. It starts from the data file and changes only in memory.
    /// </summary>
    internal class WallboxState
    {
        /// <summary>
        /// The keys of a whitelist entry as the wallbox answers and takes them; a key of an added
        /// entry spelt in another case is not taken.
        /// </summary>
        private static readonly string[] TagKeys = { "id", "number", "name", "tagType", "userid", "priority" };

        private static readonly string[] Commands = { "reboot_requested", "soft_reboot_requested", "operator_reset_requested", "delete_data_requested" };

        private const double Voltage = 230.0;

        private readonly string _password;
        private readonly JsonObject _initialSettings;
        private readonly JsonObject _initialMap;
        private readonly HashSet<string> _rebootKeys;
        private readonly decimal _ambientTemp;
        private readonly JsonArray _messages;
        private readonly Dictionary<string, DateTime> _tokens = new Dictionary<string, DateTime>();
        private readonly Dictionary<string, DateTime> _sessions = new Dictionary<string, DateTime>();

        private JsonObject _settings;
        private Dictionary<string, JsonObject> _fields;
        private JsonObject _map;
        private readonly List<JsonObject> _whitelist;
        private readonly List<JsonObject> _transactions;
        private int _nextTransactionId;
        private ChargingSession _active;
        private bool _vehicleConnected;

        /// <summary>
        /// The running charging session. Its energy grows with the power the settings allow at
        /// each look; it ends at End and then joins the finished sessions.
        /// </summary>
        private class ChargingSession
        {
            public int Id;
            public string TagId;
            public DateTime Start;
            public DateTime End;
            public double[] Requested;
            public DateTime LastUpdate;
            public double EnergyWh;
            public int MaxPower;
        }

        public WallboxState(string password, string dataText)
        {
            _password = password;
            JsonObject data = JsonNode.Parse(dataText).AsObject();
            _initialSettings = (JsonObject)data["settings"].DeepClone();
            _settings = (JsonObject)_initialSettings.DeepClone();
            IndexFields();
            _initialMap = (JsonObject)data["map"].DeepClone();
            _map = (JsonObject)_initialMap.DeepClone();
            _rebootKeys = new HashSet<string>(data["rebootKeys"].AsArray().Select(key => key.GetValue<string>()));
            _ambientTemp = data["ambientTemp"].GetValue<decimal>();
            _messages = (JsonArray)data["messages"].DeepClone();
            _whitelist = data["whitelist"].AsArray().Select(tag => Tag(tag.AsObject())).ToList();
            _transactions = data["transactions"].AsArray().Select(transaction => (JsonObject)transaction.DeepClone()).ToList();
            _nextTransactionId = _transactions.Select(transaction => int.Parse((string)transaction["transactionId"])).DefaultIfEmpty(0).Max() + 1;

            if (data["activeSession"] is JsonObject session)
            {
                DateTime now = DateTime.UtcNow;
                _active = new ChargingSession
                {
                    Id = _nextTransactionId++,
                    TagId = (string)session["tagId"],
                    Start = now.AddSeconds(-(int)session["runningForSeconds"]),
                    Requested = session["requestedCurrent"].AsArray().Select(current => current.GetValue<double>()).ToArray(),
                    LastUpdate = now
                };
                _active.End = _active.Start.AddSeconds((int)session["endsAfterSeconds"]);
                _active.MaxPower = Power();
                _active.EnergyWh = _active.MaxPower * (now - _active.Start).TotalHours;
                _vehicleConnected = true;
            }
        }

        // ---- Login ----------------------------------------------------------------------------

        public JsonNode NewToken()
        {
            DropExpired();
            string token = Guid.NewGuid().ToString();
            _tokens[token] = DateTime.UtcNow;
            return new JsonObject { ["token"] = token };
        }

        /// <summary>
        /// Accepts user "operator" whose password is SHA-256 (lowercase hex) over the UTF-8 bytes
        /// of the operator password followed by a token handed out before. Each token serves once.
        /// </summary>
        public JsonNode Login(JsonNode body)
        {
            DropExpired();
            if ((string)body?["username"] == "operator")
            {
                string hash = (string)body["password"];
                foreach (string token in _tokens.Keys.ToList())
                {
                    if (hash == Sha256(_password + token))
                    {
                        _tokens.Remove(token);
                        string id = Guid.NewGuid().ToString("N");
                        _sessions[id] = DateTime.UtcNow;
                        return new JsonObject { ["session"] = new JsonObject { ["id"] = id, ["username"] = "operator" } };
                    }
                }
            }
            throw new HttpError(401, "wrong user name or password");
        }

        public bool IsSession(string id)
        {
            DropExpired();
            if (id != null && _sessions.ContainsKey(id))
            {
                _sessions[id] = DateTime.UtcNow;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tokens live one minute, sessions fifteen minutes after their last use.
        /// </summary>
        private void DropExpired()
        {
            DateTime now = DateTime.UtcNow;
            foreach (string token in _tokens.Where(t => now - t.Value > TimeSpan.FromMinutes(1)).Select(t => t.Key).ToList())
            {
                _tokens.Remove(token);
            }
            foreach (string id in _sessions.Where(s => now - s.Value > TimeSpan.FromMinutes(15)).Select(s => s.Key).ToList())
            {
                _sessions.Remove(id);
            }
        }

        private static string Sha256(string text)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return BitConverter.ToString(sha256.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
            }
        }

        // ---- State, messages, users, map ----------------------------------------------------

        /// <summary>
        /// systemState, type2State and ambientTemp at the top; while a session runs, "transaction"
        /// with chargingDuration, consumption, power, maxPower and OCPPMeterCurrent L1..L3.
        /// type2State is the control pilot state: A1 no vehicle, B1 vehicle connected and not
        /// charging, C2 charging.
        /// </summary>
        public JsonNode SystemState()
        {
            Update();
            int power = _active == null ? 0 : Power();
            var state = new JsonObject
            {
                ["systemState"] = "operational",
                ["type2State"] = power > 0 ? "C2" : _vehicleConnected ? "B1" : "A1",
                ["ambientTemp"] = Math.Round(_ambientTemp + power / 2500m, 1)
            };
            if (_active != null)
            {
                state["transaction"] = ActiveJson();
            }
            return state;
        }

        public JsonNode Messages()
        {
            return new JsonObject { ["messages"] = _messages.DeepClone() };
        }

        public JsonNode Users()
        {
            return new JsonObject
            {
                ["users"] = new JsonArray(new JsonObject { ["username"] = "operator", ["role"] = "operator", ["sessions"] = _sessions.Count })
            };
        }

        public JsonNode Map()
        {
            return _map.DeepClone();
        }

        public JsonNode GetMapValue(string key)
        {
            if (!_map.ContainsKey(key))
            {
                throw new HttpError(404, "unknown map key " + key);
            }
            return new JsonObject { [key] = _map[key]?.DeepClone() };
        }

        /// <summary>
        /// Stores {"key":value} under an existing map key and answers the stored value.
        /// </summary>
        public JsonNode PutMapValue(string key, JsonNode body)
        {
            if (!_map.ContainsKey(key))
            {
                throw new HttpError(404, "unknown map key " + key);
            }
            if (!(body is JsonObject values) || !values.ContainsKey(key))
            {
                throw new HttpError(400, "body {\"" + key + "\":...} expected");
            }
            _map[key] = values[key]?.DeepClone();
            return new JsonObject { ["success"] = true, [key] = _map[key]?.DeepClone() };
        }

        // ---- Settings -------------------------------------------------------------------------

        /// <summary>
        /// The whole groups/sub_groups/fields tree when names is null, else
        /// {"params":[{"Name":value},...]} for each name that is a known field.
        /// </summary>
        public JsonNode GetSettings(List<string> names)
        {
            if (names == null)
            {
                return _settings;
            }
            var list = new JsonArray();
            foreach (string name in names)
            {
                if (name != null && _fields.TryGetValue(name, out JsonObject field) && field.ContainsKey("value"))
                {
                    list.Add(new JsonObject { [name] = field["value"]?.DeepClone() });
                }
            }
            return new JsonObject { ["params"] = list };
        }

        /// <summary>
        /// Stores each {"key":K,"value":V} of "params" that fits its field and answers per key.
        /// reboot_required is true when a value of a key in rebootKeys has changed.
        /// </summary>
        public JsonNode PutSettings(JsonNode body)
        {
            if (!(body?["params"] is JsonArray items))
            {
                throw new HttpError(400, "params missing");
            }
            var results = new JsonArray();
            bool rebootRequired = false;
            foreach (JsonNode item in items)
            {
                string key = item?["key"]?.GetValueKind() == JsonValueKind.String ? (string)item["key"] : null;
                JsonNode value = item?["value"];
                string cause;
                bool changed = false;
                if (key == null)
                {
                    cause = "key missing";
                }
                else if (!_fields.TryGetValue(key, out JsonObject field))
                {
                    cause = "unknown key";
                }
                else
                {
                    cause = Check(field, value);
                    if (cause == null && !JsonNode.DeepEquals(field["value"], value))
                    {
                        field["value"] = value.DeepClone();
                        changed = true;
                    }
                }
                var result = new JsonObject { ["key"] = key, ["success"] = cause == null };
                if (cause != null)
                {
                    result["cause"] = cause;
                }
                if (changed && _rebootKeys.Contains(key))
                {
                    result["reboot_required"] = true;
                    rebootRequired = true;
                }
                results.Add(result);
            }
            return new JsonObject { ["success"] = true, ["reboot_required"] = rebootRequired, ["params"] = results };
        }

        /// <summary>
        /// Either a special command {"reboot_requested":true,"params":[]} (and the other three of
        /// Commands), answered with "rebooting", or button presses
        /// {"params":[{"key":K,"value":"true"}]} for fields of type "action". Both are printed.
        /// </summary>
        public JsonNode PostSettings(JsonNode body)
        {
            if (!(body is JsonObject request))
            {
                throw new HttpError(400, "JSON object expected");
            }
            foreach (string command in Commands)
            {
                if (request[command]?.GetValueKind() == JsonValueKind.True)
                {
                    Console.WriteLine(">>> COMMAND " + command + " received, rebooting");
                    Execute(command);
                    return new JsonObject { ["success"] = true, ["rebooting"] = true };
                }
            }
            if (!(request["params"] is JsonArray items) || items.Count == 0)
            {
                throw new HttpError(400, "no command and no params");
            }
            var results = new JsonArray();
            foreach (JsonNode item in items)
            {
                string key = item?["key"]?.ToString();
                bool isAction = key != null && _fields.TryGetValue(key, out JsonObject field) && (string)field["type"] == "action";
                if (isAction)
                {
                    Console.WriteLine(">>> ACTION " + key + " pressed");
                }
                var result = new JsonObject { ["key"] = key, ["success"] = isAction };
                if (!isAction)
                {
                    result["cause"] = "no action";
                }
                results.Add(result);
            }
            return new JsonObject { ["success"] = true, ["params"] = results };
        }

        /// <summary>
        /// Every command reboots, which ends all sessions. The operator reset brings back the
        /// settings and the map of the data file; deleting data drops the charging sessions and
        /// the whitelist.
        /// </summary>
        private void Execute(string command)
        {
            if (command == "operator_reset_requested")
            {
                _settings = (JsonObject)_initialSettings.DeepClone();
                IndexFields();
                _map = (JsonObject)_initialMap.DeepClone();
            }
            else if (command == "delete_data_requested")
            {
                _transactions.Clear();
                _whitelist.Clear();
            }
            _sessions.Clear();
        }

        /// <summary>
        /// Null when value fits the field, else why not. Read-only fields (mode "r") and
        /// manufacturer fields take nothing; int and triple keep to "min"/"max"; enum takes only
        /// its option values.
        /// </summary>
        private static string Check(JsonObject field, JsonNode value)
        {
            if ((string)field["mode"] == "r")
            {
                return "read only";
            }
            if ((string)field["role"] == "manufacturer+")
            {
                return "not permitted";
            }
            switch ((string)field["type"])
            {
                case "int":
                    return IsInt(value, field) ? null : "integer" + Range(field) + " expected";
                case "enum":
                    return IsInt(value, null) && field["options"].AsArray().Any(option => (int)option["value"] == (int)value) ? null : "option value expected";
                case "string":
                case "password":
                case "doubleEntryPassword":
                    return value?.GetValueKind() == JsonValueKind.String ? null : "string expected";
                case "triple":
                    return value is JsonArray array && array.Count == 3 && array.All(part => IsInt(part, field)) ? null : "three integers" + Range(field) + " expected";
                default:
                    return "not writable";
            }
        }

        private static bool IsInt(JsonNode value, JsonObject field)
        {
            if (value is JsonValue number && number.GetValueKind() == JsonValueKind.Number && number.TryGetValue(out int result))
            {
                return (field?["min"] == null || result >= (int)field["min"]) && (field?["max"] == null || result <= (int)field["max"]);
            }
            return false;
        }

        private static string Range(JsonObject field)
        {
            return field["min"] != null && field["max"] != null ? " " + field["min"] + ".." + field["max"] : string.Empty;
        }

        private void IndexFields()
        {
            _fields = new Dictionary<string, JsonObject>();
            foreach (JsonNode group in _settings["groups"].AsArray())
            {
                foreach (JsonNode subGroup in group["sub_groups"].AsArray())
                {
                    foreach (JsonNode field in subGroup["fields"].AsArray())
                    {
                        _fields[(string)field["key"]] = field.AsObject();
                    }
                }
            }
        }

        /// <summary>
        /// A setting as a number: the value itself, or its index-th part for a triple; fallback
        /// when the key is unknown.
        /// </summary>
        private double Setting(string key, int index, double fallback)
        {
            if (!_fields.TryGetValue(key, out JsonObject field))
            {
                return fallback;
            }
            JsonNode value = field["value"];
            return value is JsonArray array ? array[index].GetValue<double>() : value.GetValue<double>();
        }

        // ---- Whitelist ------------------------------------------------------------------------

        public JsonNode GetWhitelist(string type)
        {
            if (type != null && type != "local")
            {
                throw new HttpError(400, "only the local whitelist exists");
            }
            return new JsonObject { ["tags"] = new JsonArray(_whitelist.Select(tag => tag.DeepClone()).ToArray()) };
        }

        /// <summary>
        /// {"type":"local","command":"add","tags":[...]} adds the tags (one with a known id
        /// replaces it; one without id is refused); {"type":"local","command":"clear"} empties the
        /// list.
        /// </summary>
        public JsonNode PostWhitelist(JsonNode body)
        {
            if ((string)body?["type"] != "local")
            {
                throw new HttpError(400, "type \"local\" expected");
            }
            switch ((string)body["command"])
            {
                case "clear":
                    _whitelist.Clear();
                    return new JsonObject { ["success"] = true, ["count"] = 0 };
                case "add":
                    if (!(body["tags"] is JsonArray tags))
                    {
                        throw new HttpError(400, "tags missing");
                    }
                    int added = 0;
                    int refused = 0;
                    foreach (JsonNode entry in tags)
                    {
                        JsonObject tag = entry is JsonObject source ? Tag(source) : null;
                        if (tag == null || (string)tag["id"] == string.Empty)
                        {
                            refused++;
                            continue;
                        }
                        _whitelist.RemoveAll(known => string.Equals((string)known["id"], (string)tag["id"], StringComparison.OrdinalIgnoreCase));
                        _whitelist.Add(tag);
                        added++;
                    }
                    return new JsonObject { ["success"] = refused == 0, ["added"] = added, ["refused"] = refused, ["count"] = _whitelist.Count };
                default:
                    throw new HttpError(400, "command \"add\" or \"clear\" expected");
            }
        }

        /// <summary>
        /// A whitelist entry with the keys of TagKeys, each a string ("" for missing or null).
        /// </summary>
        private static JsonObject Tag(JsonObject source)
        {
            var tag = new JsonObject();
            foreach (string key in TagKeys)
            {
                JsonNode value = source.FirstOrDefault(property => property.Key == key).Value;
                tag[key] = value == null ? string.Empty : value.GetValueKind() == JsonValueKind.String ? (string)value : value.ToJsonString();
            }
            return tag;
        }

        // ---- Charging sessions ------------------------------------------------------------------

        /// <summary>
        /// The finished sessions whose start lies within from..to (each optional, ISO 8601).
        /// </summary>
        public JsonNode Transactions(string from, string to)
        {
            Update();
            return new JsonObject { ["transactions"] = new JsonArray(InRange(from, to).Select(transaction => transaction.DeepClone()).ToArray()) };
        }

        public JsonNode ActiveTransaction()
        {
            Update();
            var list = new JsonArray();
            if (_active != null)
            {
                list.Add(ActiveJson());
            }
            return new JsonObject { ["transactions"] = list };
        }

        public JsonNode Summary(string from, string to)
        {
            Update();
            List<JsonObject> sessions = InRange(from, to);
            return new JsonObject
            {
                ["transactionCount"] = sessions.Count,
                ["totalDuration"] = sessions.Sum(t => (int)(ParseTime((string)t["endTransaction"]) - ParseTime((string)t["startTransaction"])).TotalSeconds),
                ["totalConsumption"] = sessions.Sum(t => (int)t["consumption"])
            };
        }

        private List<JsonObject> InRange(string from, string to)
        {
            DateTime start = from == null ? DateTime.MinValue : ParseTime(from);
            DateTime stop = to == null ? DateTime.MaxValue : ParseTime(to);
            return _transactions.Where(t => ParseTime((string)t["startTransaction"]) >= start && ParseTime((string)t["startTransaction"]) <= stop).ToList();
        }

        private static DateTime ParseTime(string text)
        {
            if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime time))
            {
                throw new HttpError(400, "bad time " + text);
            }
            return time;
        }

        private static string FormatTime(DateTime time)
        {
            return time.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Current per phase: what the vehicle asks for, capped by the operator limit and, with
        /// load management on (DlmMode_dlm not 0), by the sub-distribution limit; below the
        /// minimum current the phase pauses.
        /// </summary>
        private double[] Currents()
        {
            var currents = new double[3];
            double minimum = Setting("DlmMinCurrentRating_dlm", 0, 6);
            bool dlm = Setting("DlmMode_dlm", 0, 0) != 0;
            for (int i = 0; i < 3; i++)
            {
                double current = Math.Min(_active.Requested[i], Setting("DlmOperatorLimit_dlm", i, 32));
                if (dlm)
                {
                    current = Math.Min(current, Setting("DlmPhaseLimit_dlm", i, 32));
                }
                currents[i] = current < minimum ? 0 : current;
            }
            return currents;
        }

        private int Power()
        {
            return (int)Math.Round(Voltage * Currents().Sum());
        }

        /// <summary>
        /// Adds the energy charged since the last look and ends the session once its time is up.
        /// </summary>
        private void Update()
        {
            if (_active == null)
            {
                return;
            }
            DateTime now = DateTime.UtcNow;
            DateTime until = now < _active.End ? now : _active.End;
            if (until > _active.LastUpdate)
            {
                int power = Power();
                _active.EnergyWh += power * (until - _active.LastUpdate).TotalHours;
                _active.MaxPower = Math.Max(_active.MaxPower, power);
                _active.LastUpdate = until;
            }
            if (now >= _active.End)
            {
                _transactions.Add(new JsonObject
                {
                    ["transactionId"] = _active.Id.ToString(),
                    ["startTransaction"] = FormatTime(_active.Start),
                    ["endTransaction"] = FormatTime(_active.End),
                    ["consumption"] = (int)Math.Round(_active.EnergyWh),
                    ["maxPower"] = _active.MaxPower,
                    ["tagId"] = _active.TagId
                });
                Console.WriteLine(">>> charging session " + _active.Id + " finished");
                _active = null;
            }
        }

        private JsonObject ActiveJson()
        {
            double[] currents = Currents();
            return new JsonObject
            {
                ["transactionId"] = _active.Id.ToString(),
                ["tagId"] = _active.TagId,
                ["startTransaction"] = FormatTime(_active.Start),
                ["chargingDuration"] = (int)(_active.LastUpdate - _active.Start).TotalSeconds,
                ["consumption"] = (int)Math.Round(_active.EnergyWh),
                ["power"] = Power(),
                ["maxPower"] = _active.MaxPower,
                ["OCPPMeterCurrent"] = new JsonObject { ["L1"] = currents[0], ["L2"] = currents[1], ["L3"] = currents[2] }
            };
        }
    }
}
