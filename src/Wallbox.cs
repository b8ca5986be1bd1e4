/*
 * Wraps one charging station reached over HTTP at IpAddress, keeping its last-read settings,
 * status, messages, transactions and whitelist in fields that the public Synchronize*, Get* and
 * Set* methods refill. Each public operation goes through a private Rest* method, which first logs
 * in afresh through RestGetSessionId (a token request, then a hashed-password login) and then
 * sends its own request with the session id as the Authorization header. The Rest* methods hand
 * back the raw response body, or an empty string or false on failure, and the callers parse that
 * body with System.Text.Json, mostly through the JsonFind* helpers. Errors are caught inside each
 * method and reported as false or an empty result. Password is read by every login, so a change
 * applies from the next call on.
 */
using System.Text.Json;
using RestSharp;

namespace Wallbox_Verwaltungs_Tool
{
    /// <summary>
    /// An instance holds no open connection: every request builds its own RestClient from the
    /// current IpAddress, so changing IpAddress or Password needs no reset. Request URLs are built
    /// from IpAddress only; HostName is not read by any of these methods.
    /// </summary>
    internal class Wallbox
    {
        /// <summary>
        /// Filled per element of the "messages" array by SynchronizeMessageData. A property missing
        /// from the reply stays null, while one present as JSON null becomes an empty string, so
        /// the two cases remain distinguishable.
        /// </summary>
        public struct Message
        {
            public string severity { get; set; }
            public string errorCode { get; set; }
            public string message { get; set; }
            public string correctiveActions { get; set; }
        }

        /// <summary>
        /// One authorised card. GetWhitelist fills it by hand, but RestWhitelistSetNewList
        /// serializes it as is. The property names here are therefore the names sent to the
        /// station, and renaming one changes the request body; userID goes out as the station's
        /// "userid".
        /// </summary>
        public struct WhitelistEntry
        {
            public string id { get; set; }
            public string number { get; set; }
            public string name { get; set; }
            public string tagType { get; set; }
            [System.Text.Json.Serialization.JsonPropertyName("userid")]
            public string userID { get; set; }
            public string priority { get; set; }
        }

        // Structur für die Ergebnisse der Abrufe der Transaktionen
        public struct Transaction
        {
            /// <summary>
            /// Filled by both GetTransactions overloads from one element of the "transactions"
            /// array. The string members keep the station's text unparsed, startTransaction and
            /// endTransaction included, while consumption and maxPower must be JSON integers, or
            /// the parse of the whole list stops at that element.
            /// </summary>
            public string transactionId { get; set; }
            public string startTransaction { get; set; }
            public string endTransaction { get; set; }
            public int consumption { get; set; }
            public int maxPower { get; set; }
            public string tagId { get; set; }
        }

        public struct TransactionSummary
        {
            public int transactionCount { get; set; }
            public int totalDuration { get; set; }
            public int totalConsumption { get; set; }
        }


        // Variablen
        private string _ipAddress = string.Empty;
        private string _password = string.Empty;
        private string _hostName = string.Empty;
        private string _serialNumber = string.Empty;
        private string _name = string.Empty;
        /// <summary>
        /// Free text set by the constructors ("No Password" from the two-argument one) and through
        /// SynchronizeState; none of the methods in this class read it to decide anything.
        /// </summary>
        private string _synchronizeState = string.Empty;
        private string _firmwareVersion = string.Empty;

        /// <summary>
        /// _messages, _transactions and _whitelist are cleared and refilled in place by their sync
        /// methods, so a reference taken from a property sees later refreshes, including the
        /// emptying at the start of a failed one.
        /// </summary>
        private List<Message> _messages = [];
        private List<Transaction> _transactions = [];
        private List<TransactionSummary> _transactionsSummary = [];
        private List<WhitelistEntry> _whitelist = [];

        private string _systemState = string.Empty;
        private string _type2State = string.Empty;
        private string _error = string.Empty;
        private string _lastError = string.Empty;

        /// <summary>
        /// Set to -1 when the last status reply had no ambientTemp; the other numeric status fields
        /// fall back to 0 instead.
        /// </summary>
        private float _ambientTemp;
        private int _chargingDuration;
        private int _chargingConsumption;
        private int _chargingPower;
        private int _chargingMaxPower;
        private float _chargingMeterL1;
        private float _chargingMeterL2;
        private float _chargingMeterL3;

        /// <summary>
        /// Null until SynchronizeJsonData parses a full settings reply; each later successful sync
        /// replaces it with the newer document.
        /// </summary>
        private JsonDocument? _wallboxJsonDoc;
        /// <summary>
        /// Timeout of every request to the station, the login requests included.
        /// </summary>
        private const int _timeOut = 1; // in seconds

        // Methoden
        public Wallbox()
        {
        }

        /// <summary>
        /// A serial of the form A-B is split on the dash: "123456-789" gives ["123456","789"] and
        /// the host name "wallbox123456x789.local"; segments after the second are ignored.
        /// </summary>
        public Wallbox(string serialNumber, string ip)
        {
            _serialNumber = serialNumber;
            _ipAddress = ip;
            _synchronizeState = ("No Password");
            try
            {
                string[] splitString = serialNumber.Split('-');
                // A serial without a dash makes splitString[1] throw IndexOutOfRangeException, and
                // a null serial makes Split throw; both land in the catch below.
                _hostName = "wallbox" + splitString[0] + "x" + splitString[1] + ".local";
            }
            catch
            {
                // Fixed fallback name used whenever the serial cannot be split into two parts.
                _hostName = ("wallbox000000x000.local");
            }
        }

        /// <summary>
        /// Same host-name rule as the two-argument constructor, but the initial SynchronizeState
        /// comes from the caller instead of "No Password".
        /// </summary>
        public Wallbox(string serialNumber, string ip, string synchronizeState)
        {
            _serialNumber = serialNumber;
            _ipAddress = ip;
            _synchronizeState = synchronizeState;
            try
            {
                string[] splitString = serialNumber.Split('-');
                _hostName = "wallbox" + splitString[0] + "x" + splitString[1] + ".local";
            }
            catch
            {
                _hostName = "wallbox000000x000.local";
            }
        }

        /// <summary>
        /// Read afresh by every request, so a new address applies from the next call on without
        /// recreating the object.
        /// </summary>
        public string IpAddress
        {
            get
            {
                return _ipAddress;
            }
            set
            {
                _ipAddress = value;
            }
        }

        /// <summary>
        /// Read by RestGetSessionId at every login and only sent as part of the SHA-256 hash it
        /// forms together with the station's token.
        /// </summary>
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
            }
        }

        /// <summary>
        /// Set by the constructors from the serial number and overridable here; no request in this
        /// class is addressed to it.
        /// </summary>
        public string HostName
        {
            get
            {
                return _hostName;
            }
            set
            {
                _hostName = value;
            }
        }

        public string SerialNumber
        {
            get
            {
                return _serialNumber;
            }
            set
            {
                _serialNumber = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public string SynchronizeState
        {
            get
            {
                return _synchronizeState;
            }
            set
            {
                _synchronizeState = value;
            }
        }

        public string FirmwareVersion
        {
            get
            {
                return _firmwareVersion;
            }
            set
            {
                _firmwareVersion = value;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy; after a set, SynchronizeMessageData clears and
        /// refills the list that was assigned.
        /// </summary>
        public List<Message> Messages
        {
            get
            {
                return _messages;
            }
            set
            {
                _messages = value;
            }
        }

        /// <summary>
        /// Returns the live list that both GetTransactions overloads clear at their start and hand
        /// back through their ref argument.
        /// </summary>
        public List<Transaction> Transactions
        {
            get
            {
                return _transactions;
            }
            set
            {
                _transactions = value;
            }
        }

        public List<TransactionSummary> TransactionsSummary
        {
            get
            {
                return _transactionsSummary;
            }
            set
            {
                _transactionsSummary = value;
            }
        }

        /// <summary>
        /// The list that GetWhitelist rebuilds and that SetWhitelist serializes and sends as it
        /// stands.
        /// </summary>
        public List<WhitelistEntry> Whitelist
        {
            get
            {
                return _whitelist;
            }
            set
            {
                _whitelist = value;
            }
        }

        public string Error
        {
            get
            {
                return _error;
            }
            set
            {
                _error = value;
            }
        }

        public string LastError
        {
            get
            {
                return _lastError;
            }
            set
            {
                _lastError = value;
            }
        }

        public string SystemState
        {
            get
            {
                return _systemState;
            }
            set
            {
                _systemState = value;
            }
        }

        public string Type2State
        {
            get
            {
                return _type2State;
            }
            set
            {
                _type2State = value;
            }
        }

        public float AmbientTemp
        {
            get
            {
                return _ambientTemp;
            }
            set
            {
                _ambientTemp = value;
            }
        }

        public int ChargingDuration
        {
            get
            {
                return _chargingDuration;
            }
            set
            {
                _chargingDuration = value;
            }
        }

        public int ChargingConsumption
        {
            get
            {
                return _chargingConsumption;
            }
            set
            {
                _chargingConsumption = value;
            }
        }

        public int ChargingPower
        {
            get
            {
                return _chargingPower;
            }
            set
            {
                _chargingPower = value;
            }
        }

        public int ChargingMaxPower
        {
            get
            {
                return _chargingMaxPower;
            }
            set
            {
                _chargingMaxPower = value;
            }
        }

        public float ChargingMeterL1
        {
            get
            {
                return _chargingMeterL1;
            }
            set
            {
                _chargingMeterL1 = value;
            }
        }

        public float ChargingMeterL2
        {
            get
            {
                return _chargingMeterL2;
            }
            set
            {
                _chargingMeterL2 = value;
            }
        }

        public float ChargingMeterL3
        {
            get
            {
                return _chargingMeterL3;
            }
            set
            {
                _chargingMeterL3 = value;
            }
        }


        /// <summary>
        /// Before any successful SynchronizeJsonData the getter parses a fresh empty object on
        /// every read, so callers never get null but receive a different document instance each
        /// time.
        /// </summary>
        public JsonDocument WallboxJsonDoc
        {
            get
            {
                return _wallboxJsonDoc ?? JsonDocument.Parse("{}");
            }
            set
            {
                _wallboxJsonDoc = value;
            }
        }

        /// <summary>
        /// Searches a nested settings layout groups[].sub_groups[].fields[] for the first field
        /// whose "key" equals searchKey and which also has a "value"; a matching field without
        /// "value" is skipped and the search goes on. keyValue points into a document that is not
        /// disposed, which keeps the element readable after return; disposing that document would
        /// invalidate it. A non-array at any level makes EnumerateArray throw, which is logged and
        /// gives false with keyValue untouched.
        /// </summary>
        bool JsonFindSettingsValueByKey(string jsonString, string searchKey, ref JsonElement keyValue)
        {
            bool returnValue = false;

            try
            {
                var jsonDoc = JsonDocument.Parse(jsonString);
                var root = jsonDoc.RootElement;
                // Each level is optional: a group without sub_groups or a sub_group without fields
                // is passed over without error.
                if (root.TryGetProperty("groups", out var groups))
                {
                    foreach (var group in groups.EnumerateArray())
                    {
                        if (group.TryGetProperty("sub_groups", out var subGroups))
                        {
                            foreach (var subGroup in subGroups.EnumerateArray())
                            {
                                if (subGroup.TryGetProperty("fields", out var fields))
                                {
                                    foreach (var field in fields.EnumerateArray())
                                    {
                                        // GetString throws when a "key" member is not a string,
                                        // which ends the whole search through the catch rather
                                        // than skipping that field.
                                        if (field.TryGetProperty("key", out var key) && key.GetString() == searchKey)
                                        {
                                            if (field.TryGetProperty("value", out var value))
                                            {
                                                returnValue = true;
                                                keyValue = value;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // The break above leaves only the fields loop; this check and the
                                // one after the sub-group loop carry the stop outward so that
                                // later groups are not searched and the first hit stays the
                                // result.
                                if (returnValue)
                                {
                                    break;
                                }
                            }
                        }
                        if (returnValue)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "JsonFindSettingsValueByKey: JSON Error while trying to find a settings value by key.");
            }
            return returnValue;
        }

        /// <summary>
        /// Expects the shape {"params":[{"Name":value},...]}, with one object per requested
        /// setting. The first element that carries searchKey wins. On a miss, keyValue is left
        /// untouched. Each call parses the whole response again, so the GetDataSet methods parse
        /// the same string once per key.
        /// </summary>
        bool JsonFindValueByKey(string jsonString, string searchKey, ref JsonElement keyValue)
        {
            bool returnFlag = false;

            try
            {
                var jsonDoc = JsonDocument.Parse(jsonString);
                var root = jsonDoc.RootElement;
                if (root.TryGetProperty("params", out var paramList))
                {
                    // EnumerateArray throws if "params" is not an array; the catch then logs and
                    // the result is false.
                    foreach (var element in paramList.EnumerateArray())
                    {
                        if (element.TryGetProperty(searchKey, out var value))
                        {
                            keyValue = value;
                            returnFlag = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "JsonFindValueByKey: JSON Error while trying to find a settings value by key.");
            }
            return returnFlag;
        }

        /// <summary>
        /// Looks only at the root object's direct members, so a nested occurrence of searchKey is
        /// not found. A reply whose root is not an object makes TryGetProperty throw
        /// InvalidOperationException, which is logged and gives false.
        /// </summary>
        bool JsonFindKeyValueByKey(string jsonString, string searchKey, ref JsonElement keyValue)
        {
            bool returnFlag = false;

            try
            {
                var jsonDoc = JsonDocument.Parse(jsonString);
                var root = jsonDoc.RootElement;
                if (root.TryGetProperty(searchKey, out var value))
                {
                    keyValue = value;
                    returnFlag = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "JsonFindKeyValueByKey: JSON Error while trying to find a settings value by key.");
            }
            return returnFlag;
        }

        /// <summary>
        /// Looks for searchKey in three places in fixed order, the root, then root.transaction,
        /// then root.transaction.OCPPMeterCurrent, and stops at the first hit. A key at the root
        /// therefore hides one of the same name deeper down. For "L1", absent from the root and
        /// from transaction, the value comes from transaction.OCPPMeterCurrent.L1. If transaction
        /// exists but is not an object, TryGetProperty throws, and the catch logs and returns
        /// false.
        /// </summary>
        bool JsonFindStatusValueByKey(string jsonString, string searchKey, ref JsonElement keyValue)
        {
            bool returnValue = false;

            try
            {
                var jsonDoc = JsonDocument.Parse(jsonString);
                var root = jsonDoc.RootElement;
                if (root.TryGetProperty(searchKey, out var value))
                {
                    keyValue = value;
                    returnValue = true;
                }
                else
                {
                    // Only reached when the root lacks the key; a reply without a transaction
                    // member ends the search here with false.
                    if (root.TryGetProperty("transaction", out var trans))
                    {
                        if (trans.TryGetProperty(searchKey, out var transValue))
                        {
                            keyValue = transValue;
                            returnValue = true;
                        }
                        else
                        {
                            if (trans.TryGetProperty("OCPPMeterCurrent", out var meterCurrent))
                            {
                                if (meterCurrent.TryGetProperty(searchKey, out var meterValue))
                                {
                                    keyValue = meterValue;
                                    returnValue = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "JsonFindStatusValueByKey: JSON Error while trying to find a status value by key.");
            }
            return returnValue;
        }

        /// <summary>
        /// Replaces valueArray with a new zeroed int[3] before reading, so the array the caller
        /// passed in is never written. Reads the first three items of a JSON array as int32 and
        /// ignores any further items. Fewer than three items, or a non-integer item, throws inside
        /// the try; the error is logged and false returned, with the items read so far kept in the
        /// new array. A non-array element gives false with all zeros.
        /// </summary>
        bool JsonGetTripleValue(JsonElement jsonElement, ref int[] valueArray)
        {
            bool returnValue = false;
            valueArray = new int[3];

            try
            {
                // jsonElement[0] to [2] use the JsonElement array indexer, which throws for an
                // index past the end; that is how a short array reaches the catch.
                if (jsonElement.ValueKind == JsonValueKind.Array && valueArray.Length >= 3)
                {
                    valueArray[0] = jsonElement[0].GetInt32();
                    valueArray[1] = jsonElement[1].GetInt32();
                    valueArray[2] = jsonElement[2].GetInt32();
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "JsonGetTripleValue: JSON Error while trying to get a triple value.");
            }
            return returnValue;
        }

        // Methoden Wallbox   
        public bool SynchronizeJsonData()
        {
            var returnValue = false;

            try
            {
                // Fetches the whole /v1/settings tree in one request. An empty reply, from a
                // failed login or request, leaves the previous document in place and returns
                // false; a reply that is not valid JSON throws in Parse, is logged, and also keeps
                // the previous document.
                string jsonResponse = RestGetAllSettings();
                if (jsonResponse != null && jsonResponse != string.Empty)
                {
                    _wallboxJsonDoc = JsonDocument.Parse(jsonResponse);
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "SynchronizeJsonData: JSON Error while trying to synchronize the wallbox settings json.");
            }
            return returnValue;
        }

        /// <summary>
        /// Reads ten status values from one /v1/system_state reply. Each lookup has its own try, so
        /// a value of the wrong JSON type, for which GetString, GetInt32 or GetSingle throws, skips
        /// only that field, keeps its previous value and is not logged. A missing key takes the
        /// default in its else branch, except systemState and type2State, which keep their old
        /// text. The method reports true for any non-empty reply, even one in which no key was
        /// found.
        /// </summary>
        public bool SynchronizeStateData()
        {
            var returnValue = false;
            // Shared by all lookups: a miss leaves it holding the previous hit, which does no harm
            // only because it is read solely inside each success branch.
            JsonElement value = new();

            try
            {
                string jsonResponse = RestGetSystemState();
                if (jsonResponse != null && jsonResponse != string.Empty)
                {
                    try
                    {
                        // Each JsonFindStatusValueByKey call parses the full reply again, so this
                        // method parses the same string ten times.
                        if (JsonFindStatusValueByKey(jsonResponse, "systemState", ref value))
                        {
                            if (value.GetString() != null)
                            {
                                _systemState = value.GetString()!;
                            }
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        if (JsonFindStatusValueByKey(jsonResponse, "type2State", ref value))
                        {
                            if (value.GetString() != null)
                            {
                                _type2State = value.GetString()!;
                            }
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        if (JsonFindStatusValueByKey(jsonResponse, "ambientTemp", ref value))
                        {
                            _ambientTemp = value.GetSingle();
                        }
                        else
                        {
                            // -1 rather than 0, so a missing temperature differs from a reading of
                            // zero degrees.
                            _ambientTemp = -1;
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        if (JsonFindStatusValueByKey(jsonResponse, "chargingDuration", ref value))
                        {
                            // GetInt32 throws on fractions and on values outside int range, so a
                            // reply of 12.5 leaves the previous duration in place through the
                            // empty catch below.
                            _chargingDuration = value.GetInt32();
                        }
                        else
                        {
                            _chargingDuration = 0;
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        if (JsonFindStatusValueByKey(jsonResponse, "consumption", ref value))
                        {
                            _chargingConsumption = value.GetInt32();
                        }
                        else
                        {
                            _chargingConsumption = 0;
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        if (JsonFindStatusValueByKey(jsonResponse, "power", ref value))
                        {
                            _chargingPower = value.GetInt32();
                        }
                        else
                        {
                            _chargingPower = 0;
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        if (JsonFindStatusValueByKey(jsonResponse, "maxPower", ref value))
                        {
                            _chargingMaxPower = value.GetInt32();
                        }
                        else
                        {
                            _chargingMaxPower = 0;
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        // Unless the root or transaction carries an L1 of its own, this value
                        // comes from transaction.OCPPMeterCurrent.L1; the same holds for L2 and L3
                        // below.
                        if (JsonFindStatusValueByKey(jsonResponse, "L1", ref value))
                        {
                            _chargingMeterL1 = value.GetSingle();
                        }
                        else
                        {
                            _chargingMeterL1 = 0;
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        if (JsonFindStatusValueByKey(jsonResponse, "L2", ref value))
                        {
                            _chargingMeterL2 = value.GetSingle();
                        }
                        else
                        {
                            _chargingMeterL2 = 0;
                        }
                    }
                    catch
                    {
                    }

                    try
                    {
                        if (JsonFindStatusValueByKey(jsonResponse, "L3", ref value))
                        {
                            _chargingMeterL3 = value.GetSingle();
                        }
                        else
                        {
                            _chargingMeterL3 = 0;
                        }
                    }
                    catch
                    {
                    }
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "SynchronizeStateData: JSON Error while trying to synchronize the state data.");
            }
            return returnValue;
        }

        /// <summary>
        /// Replaces Messages with the entries of the "messages" array. A failed request returns
        /// false and keeps the old list. True means at least one entry was added: an empty array or
        /// a reply without "messages" gives false with an empty list.
        /// </summary>
        public bool SynchronizeMessageData()
        {
            var returnValue = false;

            try
            {
                string jsonResponse = RestGetMessages();
                if (jsonResponse != null && jsonResponse != string.Empty)
                {
                    // Cleared as soon as a non-empty reply arrives and before parsing, so a parse
                    // error leaves the list empty or holding only the entries read before the
                    // error.
                    _messages.Clear();
                    Message message = new Message();
                    try
                    {
                        var jsonDoc = JsonDocument.Parse(jsonResponse);
                        var root = jsonDoc.RootElement;
                        if (root.TryGetProperty("messages", out var messagesList))
                        {
                            foreach (var element in messagesList.EnumerateArray())
                            {
                                // A fresh struct per element, so members missing from this element
                                // stay null instead of inheriting the previous message's values.
                                message = new Message();
                                if (element.TryGetProperty("severity", out var value))
                                {
                                    // GetString returns null for a JSON null and throws for
                                    // numbers or other non-string kinds; a throw ends the loop
                                    // through the catch below, keeping the messages added so far.
                                    if (value.GetString() != null)
                                    {
                                        message.severity = value.GetString()!;
                                    }
                                    else
                                    {
                                        message.severity = string.Empty;
                                    }
                                }
                                if (element.TryGetProperty("errorCode", out value))
                                {
                                    if (value.GetString() != null)
                                    {
                                        message.errorCode = value.GetString()!;
                                    }
                                    else
                                    {
                                        message.errorCode = string.Empty;
                                    }
                                }
                                if (element.TryGetProperty("message", out value))
                                {
                                    if (value.GetString() != null)
                                    {
                                        message.message = value.GetString()!;
                                    }
                                    else
                                    {
                                        message.message = string.Empty;
                                    }
                                }
                                if (element.TryGetProperty("correctiveActions", out value))
                                {
                                    if (value.GetString() != null)
                                    {
                                        message.correctiveActions = value.GetString()!;
                                    }
                                    else
                                    {
                                        message.correctiveActions = string.Empty;
                                    }
                                }
                                _messages.Add(message);
                                returnValue = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Logger.Error(ex, "SynchronizeMessageData: error parsing the messages.");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "SynchronizeMessageData: JSON Error while trying to synchronize the message data.");
            }
            return returnValue;
        }

        /// <summary>
        /// Asks for the single setting AppVersion_mon through the query string and copies it into
        /// FirmwareVersion. Parse or type errors inside the inner try are swallowed without a log
        /// entry and give false, unless an earlier element had already set the version and the
        /// flag.
        /// </summary>
        public bool SynchronizeFirmwareVersionData()
        {
            var returnValue = false;

            try
            {
                string jsonResponse = RestGetParameterValue("AppVersion_mon");
                if (jsonResponse != null && jsonResponse != string.Empty)
                {
                    try
                    {
                        var jsonDoc = JsonDocument.Parse(jsonResponse);
                        var root = jsonDoc.RootElement;
                        if (root.TryGetProperty("params", out var paramList))
                        {
                            // Unlike JsonFindValueByKey this loop does not break, so if several
                            // elements carry AppVersion_mon the last one wins.
                            foreach (var element in paramList.EnumerateArray())
                            {
                                if (element.TryGetProperty("AppVersion_mon", out var value))
                                {
                                    if (value.GetString() != null)
                                    {
                                        _firmwareVersion = value.GetString()!;
                                    }
                                    else
                                    {
                                        _firmwareVersion = string.Empty;
                                    }
                                    returnValue = true;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "JSON Error while trying to synchronize the firmware version data.");
            }
            return returnValue;
        }

        /// <summary>
        /// Reads the station name from /v1/map/wallbox_name, expecting "wallbox_name" as a
        /// top-level member of the reply.
        /// </summary>
        public bool SynchronizeKeyValueData()
        {
            var returnValue = false;
            JsonElement value = new();

            try
            {
                string jsonResponse = RestGetWallboxName();
                if (jsonResponse != null && jsonResponse != string.Empty)
                {
                    try
                    {
                        if (JsonFindKeyValueByKey(jsonResponse, "wallbox_name", ref value))
                        {
                            if (value.GetString() != null)
                            {
                                _name = value.GetString()!;
                            }
                        }
                    }
                    catch
                    {
                    }
                    // True for any non-empty reply, even when the key is missing or not a string;
                    // Name then keeps its old value and the inner catch hides the error.
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "SynchronizeKeyValueData: JSON Error while trying to synchronize the name.");
            }
            return returnValue;
        }

        /// <summary>
        /// Fetches every transaction the station returns without a date range. On success the ref
        /// argument is set to the same List object as Transactions, not a copy, so the next call of
        /// either overload also clears the caller's list. An empty "transactions" array still
        /// returns true; a reply without that member returns false.
        /// </summary>
        public bool GetTransactions(ref List<Transaction> transactions)
        {
            var returnValue = false;
            Transaction transaction = new Transaction();
            JsonElement value = new();

            // Cleared before the request, so on failure Transactions is empty while the caller's
            // list variable still points to whatever it held before.
            _transactions.Clear();

            try
            {
                string jsonResponse = RestGetTransactions();
                if (jsonResponse != null && jsonResponse != string.Empty)
                {
                    // JSON parser
                    try
                    {
                        var jsonDoc = JsonDocument.Parse(jsonResponse);
                        var root = jsonDoc.RootElement;
                        if (root.TryGetProperty("transactions", out var transactionList))
                        {
                            foreach (var element in transactionList.EnumerateArray())
                            {
                                // New struct per element, so absent members stay at their
                                // defaults: null for the strings and 0 for consumption and
                                // maxPower.
                                transaction = new Transaction();
                                if (element.TryGetProperty("transactionId", out value))
                                {
                                    if (value.GetString() != null)
                                    {
                                        transaction.transactionId = value.GetString()!;
                                    }
                                    else
                                    {
                                        transaction.transactionId = string.Empty;
                                    }
                                }
                                if (element.TryGetProperty("startTransaction", out value))
                                {
                                    if (value.GetString() != null)
                                    {
                                        transaction.startTransaction = value.GetString()!;
                                    }
                                    else
                                    {
                                        transaction.startTransaction = string.Empty;
                                    }
                                }
                                if (element.TryGetProperty("endTransaction", out value))
                                {
                                    if (value.GetString() != null)
                                    {
                                        transaction.endTransaction = value.GetString()!;
                                    }
                                    else
                                    {
                                        transaction.endTransaction = string.Empty;
                                    }
                                }
                                if (element.TryGetProperty("consumption", out value))
                                {
                                    // GetInt32 throws on a JSON null, a fraction or a value
                                    // outside int range; the catch then logs, returns false and
                                    // leaves _transactions with the entries added so far, without
                                    // assigning the ref argument.
                                    transaction.consumption = value.GetInt32();
                                }
                                if (element.TryGetProperty("maxPower", out value))
                                {
                                    transaction.maxPower = value.GetInt32();
                                }
                                if (element.TryGetProperty("tagId", out value))
                                {
                                    if (value.GetString() != null)
                                    {
                                        transaction.tagId = value.GetString()!;
                                    }
                                    else
                                    {
                                        transaction.tagId = string.Empty;
                                    }
                                }
                                _transactions.Add(transaction);
                            }
                            // A reference assignment: caller and Transactions now share one list.
                            transactions = _transactions;
                            returnValue = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Logger.Error(ex, "GetTransactions: JSON parser error");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "GetTransactions: Error");
            }
            return returnValue;
        }

        /// <summary>
        /// Same parsing and sharing rules as the overload without dates; only the request is
        /// limited to a range.
        /// </summary>
        public bool GetTransactions(ref List<Transaction> transactions, string startDate, string stopDate)
        {
            var returnValue = false;
            Transaction transaction = new Transaction();
            JsonElement value = new();

            _transactions.Clear();

            try
            {
                // RestGetTransactions appends "Z" to each bound, so startDate and stopDate are
                // passed without a zone suffix of their own.
                string jsonResponse = RestGetTransactions(startDate, stopDate);
                if (jsonResponse != null && jsonResponse != string.Empty)
                {
                    // JSON parser
                    try
                    {
                        var jsonDoc = JsonDocument.Parse(jsonResponse);
                        var root = jsonDoc.RootElement;
                        if (root.TryGetProperty("transactions", out var transactionList))
                        {
                            foreach (var element in transactionList.EnumerateArray())
                            {
                                transaction = new Transaction();
                                if (element.TryGetProperty("transactionId", out value))
                                {
                                    if (value.GetString() != null)
                                    {
                                        transaction.transactionId = value.GetString()!;
                                    }
                                    else
                                    {
                                        transaction.transactionId = string.Empty;
                                    }
                                }
                                if (element.TryGetProperty("startTransaction", out value))
                                {
                                    if (value.GetString() != null)
                                    {
                                        transaction.startTransaction = value.GetString()!;
                                    }
                                    else
                                    {
                                        transaction.startTransaction = string.Empty;
                                    }
                                }
                                if (element.TryGetProperty("endTransaction", out value))
                                {
                                    if (value.GetString() != null)
                                    {
                                        transaction.endTransaction = value.GetString()!;
                                    }
                                    else
                                    {
                                        transaction.endTransaction = string.Empty;
                                    }
                                }
                                if (element.TryGetProperty("consumption", out value))
                                {
                                    transaction.consumption = value.GetInt32();
                                }
                                if (element.TryGetProperty("maxPower", out value))
                                {
                                    transaction.maxPower = value.GetInt32();
                                }
                                if (element.TryGetProperty("tagId", out value))
                                {
                                    if (value.GetString() != null)
                                    {
                                        transaction.tagId = value.GetString()!;
                                    }
                                    else
                                    {
                                        transaction.tagId = string.Empty;
                                    }
                                }
                                _transactions.Add(transaction);
                            }
                            transactions = _transactions;
                            returnValue = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Logger.Error(ex, "GetTransactions: JSON parser error");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "GetTransactions: Error");
            }
            return returnValue;
        }


        /// <summary>
        /// Looks up the display name of a tag id by fetching the whole whitelist, which costs a
        /// login plus one request per call. Returns an empty string when nothing matches, the
        /// request fails or the reply is malformed.
        /// </summary>
        public string GetTagName(string tagId)
        {
            string returnValue = string.Empty;

            try
            {
                string jsonResponse = RestWhitelistGetAllEntries();
                if (jsonResponse != null && jsonResponse != string.Empty)
                {
                    var jsonDoc = JsonDocument.Parse(jsonResponse);
                    var root = jsonDoc.RootElement;
                    if (root.TryGetProperty("tags", out var whitelist))
                    {
                        foreach (var element in whitelist.EnumerateArray())
                        {
                            if (element.TryGetProperty("id", out var id))
                            {
                                // Case is ignored, so "ab12" matches "AB12". A match without a
                                // "name" member is passed over and the scan continues with the
                                // next entry; the first match that has one ends the search.
                                if (string.Equals(id.GetString(), tagId, StringComparison.OrdinalIgnoreCase))
                                {
                                    if (element.TryGetProperty("name", out var name))
                                    {
                                        if (name.GetString() != null)
                                        {
                                            returnValue = name.GetString()!;
                                        }
                                        else
                                        {
                                            returnValue = string.Empty;
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "GetTagName: Error");
            }
            return returnValue;
        }

        public bool GetDataSetSolarDlm(ref DataSet_SolarDlm dataSet_SolarDlm)
        {
            // Reads eight settings in one request. RestGetMultipleParameter returns an empty
            // string rather than null on failure; the data set is then left untouched and false
            // is returned.
            var returnValue = false;
            JsonElement returnJsonElement = new();

            // Each name is already wrapped in JSON quotes and separated by commas, because
            // RestGetMultipleParameter inserts this text unchanged into {"params":[...]}.
            string keyList = @"""DlmCurrImbalanceLimitEnabled_dlm"",""DlmITNetworkEnabled_dlm"",""DlmPhaseLimit_dlm"",""DlmOperatorLimit_dlm"",""DlmExternalMeterMainDistLimit_dlm"",""DlmMinCurrentRating_dlm"",""PhaseSwitchingModule_vehicleif"",""DlmSolarMode_dlm""";

            try
            {
                string jsonResponse = RestGetMultipleParameter(keyList);
                if (jsonResponse != null && jsonResponse != string.Empty)
                {
                    // Set before any value is read; if a later GetInt32 or index throws, the catch
                    // returns false but the data set keeps Wallbox, Meter and every field assigned
                    // up to that point.
                    dataSet_SolarDlm.Wallbox = _serialNumber;
                    dataSet_SolarDlm.Meter = string.Empty;

                    if (JsonFindValueByKey(jsonResponse, "DlmCurrImbalanceLimitEnabled_dlm", ref returnJsonElement))
                    {
                        // Convert.ToBoolean(int) maps 0 to false and every other value to true, so
                        // 2 would also enable the flag.
                        dataSet_SolarDlm.ImbalanceProtection = Convert.ToBoolean(returnJsonElement.GetInt32());
                    }
                    else
                    {
                        dataSet_SolarDlm.ImbalanceProtection = false;
                    }
                    if (JsonFindValueByKey(jsonResponse, "DlmITNetworkEnabled_dlm", ref returnJsonElement))
                    {
                        dataSet_SolarDlm.ItNetworkAvailable = Convert.ToBoolean(returnJsonElement.GetInt32());
                    }
                    else
                    {
                        dataSet_SolarDlm.ItNetworkAvailable = false;
                    }
                    if (JsonFindValueByKey(jsonResponse, "DlmPhaseLimit_dlm", ref returnJsonElement))
                    {
                        // The limit arrives as a three-item array, one item per numbered field;
                        // fewer items or a non-array throws and ends the method through the catch.
                        // A missing key falls back to 16 for each of the three.
                        dataSet_SolarDlm.SubDistributionLimit1 = returnJsonElement[0].GetInt32();
                        dataSet_SolarDlm.SubDistributionLimit2 = returnJsonElement[1].GetInt32();
                        dataSet_SolarDlm.SubDistributionLimit3 = returnJsonElement[2].GetInt32();
                    }
                    else
                    {
                        dataSet_SolarDlm.SubDistributionLimit1 = 16;
                        dataSet_SolarDlm.SubDistributionLimit2 = 16;
                        dataSet_SolarDlm.SubDistributionLimit3 = 16;
                    }
                    if (JsonFindValueByKey(jsonResponse, "DlmOperatorLimit_dlm", ref returnJsonElement))
                    {
                        dataSet_SolarDlm.OperatorSubDistributionLimit1 = returnJsonElement[0].GetInt32();
                        dataSet_SolarDlm.OperatorSubDistributionLimit2 = returnJsonElement[1].GetInt32();
                        dataSet_SolarDlm.OperatorSubDistributionLimit3 = returnJsonElement[2].GetInt32();
                    }
                    else
                    {
                        dataSet_SolarDlm.OperatorSubDistributionLimit1 = 16;
                        dataSet_SolarDlm.OperatorSubDistributionLimit2 = 16;
                        dataSet_SolarDlm.OperatorSubDistributionLimit3 = 16;
                    }
                    if (JsonFindValueByKey(jsonResponse, "DlmExternalMeterMainDistLimit_dlm", ref returnJsonElement))
                    {
                        dataSet_SolarDlm.MainDistributionLimit1 = returnJsonElement[0].GetInt32();
                        dataSet_SolarDlm.MainDistributionLimit2 = returnJsonElement[1].GetInt32();
                        dataSet_SolarDlm.MainDistributionLimit3 = returnJsonElement[2].GetInt32();
                    }
                    else
                    {
                        // The main distribution default is 63 per item, against 16 for the two
                        // sub-distribution triples above.
                        dataSet_SolarDlm.MainDistributionLimit1 = 63;
                        dataSet_SolarDlm.MainDistributionLimit2 = 63;
                        dataSet_SolarDlm.MainDistributionLimit3 = 63;
                    }
                    if (JsonFindValueByKey(jsonResponse, "DlmMinCurrentRating_dlm", ref returnJsonElement))
                    {
                        dataSet_SolarDlm.MinimumCurrent = returnJsonElement.GetInt32();
                    }
                    else
                    {
                        dataSet_SolarDlm.MinimumCurrent = 6;
                    }
                    if (JsonFindValueByKey(jsonResponse, "PhaseSwitchingModule_vehicleif", ref returnJsonElement))
                    {
                        // Codes 0, 1 and 2 map to the three labels; an unknown code and a missing
                        // key both fall back to "No phase switching".
                        int phaseMode = returnJsonElement.GetInt32();
                        if (phaseMode == 0)
                        {
                            dataSet_SolarDlm.PhaseSwitchingMode = "No phase switching";
                        } 
                        else if (phaseMode == 1)
                        {
                            dataSet_SolarDlm.PhaseSwitchingMode = "Semp 1/3-phase switching";
                        } 
                        else if (phaseMode == 2)
                        {
                            dataSet_SolarDlm.PhaseSwitchingMode = "1/3-phase switching";
                        }
                        else
                        {
                            dataSet_SolarDlm.PhaseSwitchingMode = "No phase switching";
                        }
                    }
                    else
                    {
                        dataSet_SolarDlm.PhaseSwitchingMode = "No phase switching";
                    }
                    if (JsonFindValueByKey(jsonResponse, "DlmSolarMode_dlm", ref returnJsonElement))
                    {
                        // Codes 0 to 4 each map to a label. An unknown code falls back to "PV
                        // surplus", whereas a missing key gives "DLM standard", so code 7 and an
                        // absent setting show different labels.
                        int solarMode = returnJsonElement.GetInt32();
                        if (solarMode == 0)
                        {
                            dataSet_SolarDlm.SolarChargingMode = "DLM standard";
                        } 
                        else if (solarMode == 1)
                        {
                            dataSet_SolarDlm.SolarChargingMode = "PV surplus";
                        } 
                        else if (solarMode == 2)
                        {
                            dataSet_SolarDlm.SolarChargingMode = "PV surplus with 1ph/3ph switch";
                        }
                        else if (solarMode == 3)
                        {
                            dataSet_SolarDlm.SolarChargingMode = "PV surplus + grid support";
                        } 
                        else if (solarMode == 4)
                        {
                            dataSet_SolarDlm.SolarChargingMode = "PV surplus + grid support with 1ph/3ph switch";
                        }
                        else
                        {
                            dataSet_SolarDlm.SolarChargingMode = "PV surplus";
                        }
                    }
                    else
                    {
                        dataSet_SolarDlm.SolarChargingMode = "DLM standard";
                    }
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "GetDataSetSolarDlm: Error");
            }

            return returnValue;
        }

        public bool GetDataSetDlm(ref DataSet_Dlm dataSet_Dlm)
        {
            // Same shape and defaults as the solar data set, without phase switching or solar
            // mode, and with DlmDiscoveryNetworkId_dlm as GroupId (0 when missing). An empty reply
            // likewise leaves the data set untouched and gives false.
            var returnValue = false;
            JsonElement returnJsonElement = new();

            string keyList = @"""DlmDiscoveryNetworkId_dlm"",""DlmCurrImbalanceLimitEnabled_dlm"",""DlmITNetworkEnabled_dlm"",""DlmPhaseLimit_dlm"",""DlmOperatorLimit_dlm"",""DlmExternalMeterMainDistLimit_dlm"",""DlmMinCurrentRating_dlm""";

            try
            {
                string jsonResponse = RestGetMultipleParameter(keyList);
                if (jsonResponse != null && jsonResponse != string.Empty)
                {
                    dataSet_Dlm.MasterWallbox = _serialNumber;
                    dataSet_Dlm.Meter = string.Empty;
                    // GroupId is read first; a string or fractional value throws here, before any
                    // other field is filled, leaving only MasterWallbox and Meter set.
                    if (JsonFindValueByKey(jsonResponse, "DlmDiscoveryNetworkId_dlm", ref returnJsonElement))
                    {
                        dataSet_Dlm.GroupId = returnJsonElement.GetInt32();
                    }
                    else
                    {
                        dataSet_Dlm.GroupId = 0;
                    }
                    if (JsonFindValueByKey(jsonResponse, "DlmCurrImbalanceLimitEnabled_dlm", ref returnJsonElement))
                    {
                        dataSet_Dlm.ImbalanceProtection = Convert.ToBoolean(returnJsonElement.GetInt32());
                    }
                    else
                    {
                        dataSet_Dlm.ImbalanceProtection = false;
                    }
                    if (JsonFindValueByKey(jsonResponse, "DlmITNetworkEnabled_dlm", ref returnJsonElement))
                    {
                        dataSet_Dlm.ItNetworkAvailable = Convert.ToBoolean(returnJsonElement.GetInt32());
                    }
                    else
                    {
                        dataSet_Dlm.ItNetworkAvailable = false;
                    }
                    if (JsonFindValueByKey(jsonResponse, "DlmPhaseLimit_dlm", ref returnJsonElement))
                    {
                        dataSet_Dlm.SubDistributionLimit1 = returnJsonElement[0].GetInt32();
                        dataSet_Dlm.SubDistributionLimit2 = returnJsonElement[1].GetInt32();
                        dataSet_Dlm.SubDistributionLimit3 = returnJsonElement[2].GetInt32();
                    }
                    else
                    {
                        dataSet_Dlm.SubDistributionLimit1 = 16;
                        dataSet_Dlm.SubDistributionLimit2 = 16;
                        dataSet_Dlm.SubDistributionLimit3 = 16;
                    }
                    if (JsonFindValueByKey(jsonResponse, "DlmOperatorLimit_dlm", ref returnJsonElement))
                    {
                        dataSet_Dlm.OperatorSubDistributionLimit1 = returnJsonElement[0].GetInt32();
                        dataSet_Dlm.OperatorSubDistributionLimit2 = returnJsonElement[1].GetInt32();
                        dataSet_Dlm.OperatorSubDistributionLimit3 = returnJsonElement[2].GetInt32();
                    }
                    else
                    {
                        dataSet_Dlm.OperatorSubDistributionLimit1 = 16;
                        dataSet_Dlm.OperatorSubDistributionLimit2 = 16;
                        dataSet_Dlm.OperatorSubDistributionLimit3 = 16;
                    }
                    if (JsonFindValueByKey(jsonResponse, "DlmExternalMeterMainDistLimit_dlm", ref returnJsonElement))
                    {
                        dataSet_Dlm.MainDistributionLimit1 = returnJsonElement[0].GetInt32();
                        dataSet_Dlm.MainDistributionLimit2 = returnJsonElement[1].GetInt32();
                        dataSet_Dlm.MainDistributionLimit3 = returnJsonElement[2].GetInt32();
                    }
                    else
                    {
                        dataSet_Dlm.MainDistributionLimit1 = 63;
                        dataSet_Dlm.MainDistributionLimit2 = 63;
                        dataSet_Dlm.MainDistributionLimit3 = 63;
                    }
                    if (JsonFindValueByKey(jsonResponse, "DlmMinCurrentRating_dlm", ref returnJsonElement))
                    {
                        dataSet_Dlm.MinimumCurrent = returnJsonElement.GetInt32();
                    }
                    else
                    {
                        dataSet_Dlm.MinimumCurrent = 6;
                    }
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "GetDataSetDlm: Error");
            }

            return returnValue;
        }

        /// <summary>
        /// Reads the external-input settings together with the limits they depend on in one
        /// request. An empty reply leaves the data set untouched and returns false, and an
        /// exception part way leaves the fields assigned so far. Meter is not touched here, unlike
        /// the other two data-set readers.
        /// </summary>
        public bool GetDataSetExternalInput(ref DataSet_ExternalInput dataSet_ExternalInput)
        {
            var returnValue = false;
            JsonElement returnJsonElement = new();

            string keyList = @"""DlmInput1CurrOffsetConfig_dlm"",""DlmInput1Polarity_dlm"",""DlmPhaseLimit_dlm"",""DlmInput1OffsetPhase_dlm"",""DlmOperatorLimit_dlm"",""DlmMinCurrentRating_dlm""";

            try
            {
                string jsonResponse = RestGetMultipleParameter(keyList);
                if (jsonResponse != null && jsonResponse != string.Empty)
                {
                    dataSet_ExternalInput.Wallbox = _serialNumber;
                    if (JsonFindValueByKey(jsonResponse, "DlmInput1CurrOffsetConfig_dlm", ref returnJsonElement))
                    {
                        dataSet_ExternalInput.ExternalInput1Enable = Convert.ToBoolean(returnJsonElement.GetInt32());
                    }
                    else
                    {
                        dataSet_ExternalInput.ExternalInput1Enable = false;
                    }
                    if (JsonFindValueByKey(jsonResponse, "DlmInput1Polarity_dlm", ref returnJsonElement))
                    {
                        dataSet_ExternalInput.ExternalInput1Polarity = Convert.ToBoolean(returnJsonElement.GetInt32());
                    }
                    else
                    {
                        dataSet_ExternalInput.ExternalInput1Polarity = false;
                    }
                    if (JsonFindValueByKey(jsonResponse, "DlmPhaseLimit_dlm", ref returnJsonElement))
                    {
                        dataSet_ExternalInput.SubDistributionLimit1 = returnJsonElement[0].GetInt32();
                        dataSet_ExternalInput.SubDistributionLimit2 = returnJsonElement[1].GetInt32();
                        dataSet_ExternalInput.SubDistributionLimit3 = returnJsonElement[2].GetInt32();
                    }
                    else
                    {
                        dataSet_ExternalInput.SubDistributionLimit1 = 16;
                        dataSet_ExternalInput.SubDistributionLimit2 = 16;
                        dataSet_ExternalInput.SubDistributionLimit3 = 16;
                    }
                    if (JsonFindValueByKey(jsonResponse, "DlmInput1OffsetPhase_dlm", ref returnJsonElement))
                    {
                        // LimitedCurrent is derived from two settings, which is why
                        // DlmPhaseLimit_dlm is read before this: the first item of
                        // DlmInput1OffsetPhase_dlm is added to SubDistributionLimit1. With a sub
                        // limit of 16 and an offset array starting with -10 the result is 6. If
                        // DlmPhaseLimit_dlm was missing, the default 16 serves as the base.
                        dataSet_ExternalInput.LimitedCurrent = dataSet_ExternalInput.SubDistributionLimit1 + returnJsonElement[0].GetInt32();
                    }
                    else
                    {
                        // A missing offset gives 6 directly instead of the sub limit plus an
                        // offset.
                        dataSet_ExternalInput.LimitedCurrent = 6;
                    }
                    if (JsonFindValueByKey(jsonResponse, "DlmOperatorLimit_dlm", ref returnJsonElement))
                    {
                        dataSet_ExternalInput.OperatorSubDistributionLimit1 = returnJsonElement[0].GetInt32();
                        dataSet_ExternalInput.OperatorSubDistributionLimit2 = returnJsonElement[1].GetInt32();
                        dataSet_ExternalInput.OperatorSubDistributionLimit3 = returnJsonElement[2].GetInt32();
                    }
                    else
                    {
                        dataSet_ExternalInput.OperatorSubDistributionLimit1 = 16;
                        dataSet_ExternalInput.OperatorSubDistributionLimit2 = 16;
                        dataSet_ExternalInput.OperatorSubDistributionLimit3 = 16;
                    }
                    if (JsonFindValueByKey(jsonResponse, "DlmMinCurrentRating_dlm", ref returnJsonElement))
                    {
                        dataSet_ExternalInput.MinimumCurrent = returnJsonElement.GetInt32();
                    }
                    else
                    {
                        dataSet_ExternalInput.MinimumCurrent = 6;
                    }
                    returnValue = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "GetDataSetExternalInput: Error");
            }

            return returnValue;
        }

        /// <summary>
        /// Rebuilds Whitelist from the station's local whitelist. True means at least one entry was
        /// added; an empty "tags" array returns false even though the request worked. Members
        /// absent from an element stay null in the entry, and SetWhitelist would then send them as
        /// JSON null.
        /// </summary>
        public bool GetWhitelist()
        {
            var returnValue = false;
            WhitelistEntry whitelistEntry = new();
            JsonElement value = new();

            // Cleared before the request, so a failed request leaves Whitelist empty and a parse
            // error leaves only the entries read before it.
            _whitelist.Clear();

            try
            {
                string jsonResponse = RestWhitelistGetAllEntries();
                if (jsonResponse != null && jsonResponse != string.Empty)
                {
                    // JSON parser
                    try
                    {
                        var jsonDoc = JsonDocument.Parse(jsonResponse);
                        var root = jsonDoc.RootElement;
                        if (root.TryGetProperty("tags", out var whitelist))
                        {
                            foreach (var element in whitelist.EnumerateArray())
                            {
                                // A fresh struct per element keeps one entry's members from
                                // leaking into the next.
                                whitelistEntry = new WhitelistEntry();
                                if (element.TryGetProperty("number", out value))
                                {
                                    if (value.GetString() != null)
                                    {
                                        whitelistEntry.number = value.GetString()!;
                                    }
                                    else
                                    {
                                        whitelistEntry.number = string.Empty;
                                    }
                                }
                                if (element.TryGetProperty("name", out value))
                                {
                                    if (value.GetString() != null)
                                    {
                                        whitelistEntry.name = value.GetString()!;
                                    }
                                    else
                                    {
                                        whitelistEntry.name = string.Empty;
                                    }
                                }
                                // The station's key is lowercase ("userid"), and
                                // RestWhitelistSetNewList writes it back under the same name.
                                if (element.TryGetProperty("userid", out value))
                                {
                                    if (value.GetString() != null)
                                    {
                                        whitelistEntry.userID = value.GetString()!;
                                    }
                                    else
                                    {
                                        whitelistEntry.userID = string.Empty;
                                    }
                                }
                                if (element.TryGetProperty("priority", out value))
                                {
                                    // priority is read as a string, so a numeric priority makes
                                    // GetString throw and ends the loop through the catch.
                                    if (value.GetString() != null)
                                    {
                                        whitelistEntry.priority = value.GetString()!;
                                    }
                                    else
                                    {
                                        whitelistEntry.priority = string.Empty;
                                    }
                                }
                                if (element.TryGetProperty("tagType", out value))
                                {
                                    if (value.GetString() != null)
                                    {
                                        whitelistEntry.tagType = value.GetString()!;
                                    }
                                    else
                                    {
                                        whitelistEntry.tagType = string.Empty;
                                    }
                                }
                                if (element.TryGetProperty("id", out value))
                                {
                                    if (value.GetString() != null)
                                    {
                                        whitelistEntry.id = value.GetString()!;
                                    }
                                    else
                                    {
                                        whitelistEntry.id = string.Empty;
                                    }
                                }
                                _whitelist.Add(whitelistEntry);
                                // Set inside the loop, so the result reflects whether at least one
                                // element was read, not whether the reply parsed.
                                returnValue = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Logger.Error(ex, "GetWhitelist: JSON parsing error");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "GetWhitelist: Error");
            }
            return returnValue;
        }

        /// <summary>
        /// Sends the current contents of Whitelist as they stand; an empty list is still sent, as
        /// an empty tags array. False only when login fails, the request throws or the reply body
        /// is empty; the reply text is not checked.
        /// </summary>
        public bool SetWhitelist()
        {
            var returnValue = false;

            try
            {
                returnValue = RestWhitelistSetNewList();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "SetWhitelist: Error");
            }
            return returnValue;
        }

        /// <summary>
        /// Asks the station to clear its local whitelist; the Whitelist list in memory is left
        /// unchanged. True means only that a non-empty reply came back.
        /// </summary>
        public bool ClearWhitelist()
        {
            var returnValue = false;

            try
            {
                returnValue = RestWhitelistPostClearList();
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "ClearWhitelist: Error");
            }
            return returnValue;
        }


        // REST Calls Wallbox
        private string RestWhitelistGetAllEntries()
        {
            string jsonResponse = string.Empty;

            try
            {
                // Each Rest* method begins with a full login; an empty session id means the login
                // failed, and the method then returns its empty default without sending its own
                // request.
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    // A new client per call, built from IpAddress as it is now, so an address
                    // change takes effect on the next request.
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    // Only the list of type local is requested; the same type is named in the add
                    // and clear commands below.
                    var request = new RestRequest("/v1/whitelist?type=local", Method.Get);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    var response = client.Execute(request);
                    // Any non-empty body is returned, whatever its HTTP status; callers notice a
                    // problem only when parsing fails or finds no "tags".
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        jsonResponse = response.Content;
                    }

                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestWhitelistGetAllEntries: REST Error while trying to get whitelist.");
            }
            return jsonResponse;
        }

        private bool RestWhitelistSetNewList()
        {
            bool returnValue = false;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    var request = new RestRequest("/v1/whitelist", Method.Post);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    // Default serializer options: property names as declared (id, number, name,
                    // tagType, priority) and userID as "userid", and null strings written as null.
                    string jsontags = JsonSerializer.Serialize(_whitelist);
                    // The serialized array goes after type and command; with two entries the body
                    // reads {"type":"local","command":"add","tags":[{...},{...}]}.
                    string jsonwhitelist = @"{""type"":""local"",""command"":""add"",""tags"":" + jsontags + "}";
                    request.AddStringBody(jsonwhitelist, ContentType.Json);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        // Success means only that a non-empty body came back; the reply is not
                        // parsed.
                        returnValue = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestWhitelistSetNewList: REST Error while trying to set new whitelist.");
            }
            return returnValue;
        }

        private bool RestWhitelistPostClearList()
        {
            bool returnValue = false;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    var request = new RestRequest("/v1/whitelist", Method.Post);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    // Same wrapper as the add command but with no tags member, so the request
                    // carries no entries.
                    string command = @"{""type"":""local"",""command"":""clear""}";
                    request.AddStringBody(command, ContentType.Json);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        returnValue = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestWhitelistPostClearList: REST Error while trying to clear whitelist.");
            }
            return returnValue;
        }
        private string RestGetActiveTransaction()
        {
            string jsonResponse = string.Empty;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    var request = new RestRequest("/v1/transactions/active", Method.Get);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        jsonResponse = response.Content;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestGetActiveTransaction: REST Error while trying to get the active transaction.");
            }
            return jsonResponse;
        }

        /// <summary>
        /// Unfiltered list; the overload below adds from and to query parameters.
        /// </summary>
        private string RestGetTransactions()
        {
            string jsonResponse = string.Empty;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    var request = new RestRequest("/v1/transactions", Method.Get);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        jsonResponse = response.Content;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestGetTransactions: REST Error while trying to get the active transaction.");
            }
            return jsonResponse;
        }

        private string RestGetTransactions(string startDate, string stopDate)
        {
            string jsonResponse = string.Empty;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    // "Z" is appended to both bounds, so a bound already ending in Z would arrive
                    // as ...ZZ.
                    var request = new RestRequest("/v1/transactions?from=" + startDate + "Z&to=" + stopDate + "Z", Method.Get);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        jsonResponse = response.Content;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestGetTransactions: Error");
            }
            return jsonResponse;
        }

        private string RestGetTransactionSummary(string startDate, string stopDate)
        {
            string jsonResponse = string.Empty;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    // Same date handling as the range query for transactions.
                    var request = new RestRequest("/v1/transactions/summary?from=" + startDate + "Z&to=" + stopDate + "Z", Method.Get);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        jsonResponse = response.Content;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestGetTransactionSummary: REST Error while trying to get the active transaction.");
            }
            return jsonResponse;
        }
        private string RestGetTransactionSummary()
        {
            string jsonResponse = string.Empty;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    var request = new RestRequest("/v1/transactions/summary", Method.Get);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        jsonResponse = response.Content;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestGetTransactionSummary: REST Error while trying to get the active transaction.");
            }
            return jsonResponse;
        }

        /// <summary>
        /// Performs the two-step login that every other REST call repeats before its own request:
        /// GET /v1/login yields a "token", then POST json/login/ sends the user "operator" with a
        /// SHA-256 hash of Password followed by that token, and the reply's session.id becomes the
        /// Authorization value. Any failure at either step gives an empty string, which the callers
        /// take as not logged in. Both requests share one client and the one-second timeout.
        /// </summary>
        private string RestGetSessionId()
        {
            string session_id = string.Empty;
            string token = string.Empty;
            string res = string.Empty;

            try
            {
                var options = new RestClientOptions("http://" + _ipAddress)
                {
                    Timeout = TimeSpan.FromSeconds(_timeOut)
                };
                var client = new RestClient(options);
                var request = new RestRequest("/v1/login", Method.Get);
                var response = client.Execute(request);
                // Only the token request checks the HTTP status; a failed status leaves token
                // empty and skips the login post.
                if (response.IsSuccessful)
                {
                    res = response.Content!;
                    if (res != null)
                    {
                        using (var document = JsonDocument.Parse(res))
                        {
                            if (document.RootElement.TryGetProperty("token", out var tokenElement))
                            {
                                if (tokenElement.GetString() != null)
                                {
                                    token = tokenElement.GetString()!;
                                }
                                else
                                {
                                    token = string.Empty;
                                }
                            }
                        }
                    }
                }
                if (token != null && token != string.Empty)
                {
                    // The hash covers the UTF-8 bytes of password and token joined with no
                    // separator: password "p" and token "t" hash the bytes of "pt". An empty
                    // Password still produces a hash, over the token alone.
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(_password + token);
                    string hash = string.Empty;
                    using (System.Security.Cryptography.SHA256 sha256 = System.Security.Cryptography.SHA256.Create())
                    {
                        // BitConverter writes uppercase hex pairs joined by dashes, e.g. "0A-FF";
                        // removing the dashes and lowercasing A to F below gives "0aff", so the
                        // 32-byte digest becomes 64 lowercase hex characters.
                        hash = BitConverter.ToString(sha256.ComputeHash(bytes)).Replace("-", "");
                    }
                    // Lowercasing only A to F is enough because the string holds nothing but hex
                    // digits at this point.
                    hash = hash.Replace("A", "a");
                    hash = hash.Replace("B", "b");
                    hash = hash.Replace("C", "c");
                    hash = hash.Replace("D", "d");
                    hash = hash.Replace("E", "e");
                    hash = hash.Replace("F", "f");

                    // The user name is the literal "operator"; only the password hash depends on
                    // Password and the token.
                    var cred = new WbCred
                    {
                        username = "operator",
                        password = hash
                    };

                    string credJson = System.Text.Json.JsonSerializer.Serialize(cred);

                    request = new RestRequest("json/login/", Method.Post)
                    {
                        RequestFormat = DataFormat.Json
                    };
                    request.AddBody(credJson, ContentType.Json);

                    // The login reply is not status-checked; it is parsed whenever a body came
                    // back, and a non-JSON body makes Parse throw into the outer catch, which logs
                    // and returns an empty id.
                    response = client.Execute(request);
                    res = response.Content!;

                    if (res != null)
                    {
                        WbSession returnedSession = new();
                        using (var jsonDoc = JsonDocument.Parse(res))
                        {
                            try
                            {
                                // GetProperty throws KeyNotFoundException when the reply has no
                                // "session" member; the inner catch turns that, and any
                                // deserialization error, into an empty id.
                                returnedSession = System.Text.Json.JsonSerializer.Deserialize<WbSession>(jsonDoc.RootElement.GetProperty("session"));
                                if (returnedSession != null)
                                {
                                    if (returnedSession.id != null)
                                    {
                                        session_id = returnedSession.id;
                                    }
                                    else
                                    {
                                        session_id = string.Empty;
                                    }
                                }
                            }
                            catch 
                            {
                                session_id = string.Empty;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                session_id = string.Empty;
                LogHelper.Logger.Error(ex, "RestGetSessionId: REST Error while trying to get a session id.");
            }
            return session_id;
        }

        /// <summary>
        /// Serves both SynchronizeStateData and TestConnection; the body is returned raw.
        /// </summary>
        private string RestGetSystemState()
        {
            string jsonResponse = string.Empty;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    var request = new RestRequest("/v1/system_state", Method.Get);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        jsonResponse = response.Content;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestGetSystemState: REST Error while trying to get the system state.");
            }
            return jsonResponse;
        }

        private string RestGetUsers()
        {
            string jsonResponse = string.Empty;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    var request = new RestRequest("/v1/users", Method.Get);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        jsonResponse = response.Content;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "REST Error while trying to get the users.");
            }
            return jsonResponse;
        }

        private string RestGetMessages()
        {
            string jsonResponse = string.Empty;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    var request = new RestRequest("/v1/messages", Method.Get);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        jsonResponse = response.Content;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestGetMessages: REST Error while trying to get the messages.");
            }
            return jsonResponse;
        }

        private string RestGetMap()
        {
            string jsonResponse = string.Empty;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    var request = new RestRequest("/v1/map", Method.Get);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        jsonResponse = response.Content;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestGetMap: REST Error while trying to get the map.");
            }
            return jsonResponse;
        }

        /// <summary>
        /// No selection is sent, so the reply holds whatever the station returns for all its
        /// settings, which SynchronizeJsonData stores whole.
        /// </summary>
        private string RestGetAllSettings()
        {
            string jsonResponse = string.Empty;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    var request = new RestRequest("/v1/settings", Method.Get);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        jsonResponse = response.Content;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestGetAllSettings: REST Error while trying to get all settings.");
            }
            return jsonResponse;
        }

        /// <summary>
        /// Asks for one setting by name and returns the raw reply for the caller to search.
        /// </summary>
        private string RestGetParameterValue(string parameter)
        {
            string jsonResponse = string.Empty;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    var request = new RestRequest("/v1/settings", Method.Get);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    // On a GET, RestSharp places this as the URL-encoded query parameter
                    // params=<name>; for several settings at once RestGetMultipleParameter sends a
                    // JSON body instead.
                    request.AddParameter("params", parameter, encode: true);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        jsonResponse = response.Content;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestGetParameterValue: REST Error while trying to get a parameter value.");
            }
            return jsonResponse;
        }

        /// <summary>
        /// parameterList must already be valid JSON array content: quoted names separated by
        /// commas. For two names A and B the caller passes "A","B" with the quotes, and the body
        /// becomes {"params":["A","B"]}.
        /// </summary>
        private string RestGetMultipleParameter(string parameterList)
        {
            string jsonResponse = string.Empty;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    var request = new RestRequest("/v1/settings", Method.Get);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    // The body travels with a GET request; the raw reply is returned for
                    // JsonFindValueByKey to pick apart once per key.
                    string command = @"{""params"":[" + parameterList + "]}";
                    request.AddStringBody(command, ContentType.Json);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        jsonResponse = response.Content;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestGetMultipleParameter: REST Error while trying to get multiple parameter values.");
            }
            return jsonResponse;
        }

        private string RestGetWallboxName()
        {
            string jsonResponse = string.Empty;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    var request = new RestRequest("/v1/map/wallbox_name?", Method.Get);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        jsonResponse = response.Content;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestGetWallboxName: REST Error while trying to get the wallbox name.");
            }
            return jsonResponse;
        }

        /// <summary>
        /// Writes the station name with a PUT to the same path RestGetWallboxName reads. True means
        /// only that a non-empty reply came back; Name in memory is not updated.
        /// </summary>
        public bool RestSetWallboxName(string value)
        {
            bool returnValue = false;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    var request = new RestRequest("/v1/map/wallbox_name?", Method.Put);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    string command = "{\"wallbox_name\":" + JsonSerializer.Serialize(value) + "}";
                    request.AddStringBody(command, ContentType.Json);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        returnValue = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestSetParameter (string): REST Error while trying to set a parameter value.");
            }
            return returnValue;
        }

        /// <summary>
        /// Writes several settings in one PUT and reports results through dialogs placed at
        /// location. The reply is handled in order: a general failure with a text cause is thrown
        /// into the catch, so no dialog appears and false is returned; a reboot request triggers a
        /// soft reboot before the per-setting results are checked; finally keys with success false
        /// are listed in one error dialog.
        /// </summary>
        public bool RestSetMultipleParameter(string keyValueList, System.Drawing.Point location, Translator translator)
        {
            bool returnValue = false;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    var request = new RestRequest("/v1/settings", Method.Put);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    // keyValueList is inserted as is, so it must be comma-separated JSON objects,
                    // e.g. {"key":"A","value":1},{"key":"B","value":2}.
                    string command = @"{""params"":[" + keyValueList + "]}";
                    request.AddStringBody(command, ContentType.Json);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        var root = JsonDocument.Parse(response.Content).RootElement;
                        // A general failure without a string cause is not thrown; processing goes
                        // on to the reboot check and the per-setting results.
                        if (root.TryGetProperty("success", out var general_success) && general_success.ValueKind == JsonValueKind.False)
                        {
                            if (root.TryGetProperty("cause", out var general_cause) && general_cause.ValueKind == JsonValueKind.String)
                            {
                                // The exception text is the station's cause; it reaches only the
                                // log, since the catch below shows no dialog.
                                throw new Exception(general_cause.GetString());
                            }
                        }
                        if (root.TryGetProperty("reboot_required", out var reboot_required) && reboot_required.ValueKind == JsonValueKind.True)
                        {
                            bool isRebooting = false;
                            // The reboot command logs in again and sends its own request;
                            // isRebooting starts false and stays false if the reply has no
                            // "rebooting" member, which leads to the error dialog.
                            if (RestPostSpecialCommand("soft_reboot_requested", ref isRebooting))
                            {
                                if (isRebooting)
                                {
                                    CustomMessageBox.Show(translator.Translate("infoMessage1RestSetMultipleParameter"), translator.Translate("infoMessage2RestSetMultipleParameter"), CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Information, location, translator);
                                }
                                else
                                {
                                    CustomMessageBox.Show(translator.Translate("errorMessage1RestSetMultipleParameter"), translator.Translate("errorMessage2RestSetMultipleParameter"), CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, location, translator);
                                }
                            }
                            else
                            {
                                CustomMessageBox.Show(translator.Translate("errorMessage1RestSetMultipleParameter"), translator.Translate("errorMessage2RestSetMultipleParameter"), CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, location, translator);
                                LogHelper.Logger.Error("RestSetMultipleParameter: Error rebooting wallbox.");
                            }
                        }
                        // Collects the keys whose per-setting success is false; settings without a
                        // success member are neither counted as failed nor as succeeded.
                        string failedValue = string.Empty;
                        if (root.TryGetProperty("params", out var paramsList))
                        {
                            foreach (var element in paramsList.EnumerateArray())
                            {
                                if (element.TryGetProperty("success", out var success))
                                {
                                    if (success.ValueKind == JsonValueKind.False)
                                    {
                                        if (element.TryGetProperty("key", out var key))
                                        {
                                            // Each failed key is followed by ", ", so keys A and B
                                            // give "A, B, " with a trailing separator in the
                                            // dialog text.
                                            failedValue += key.GetString() + ", ";
                                        }
                                    }
                                    else if (success.ValueKind == JsonValueKind.True)
                                    {
                                        // A single success among failures is enough for true; a
                                        // reply whose params carry no success members returns
                                        // false even when nothing failed.
                                        returnValue = true;
                                    }
                                }
                            }

                        }
                        if (failedValue != string.Empty)
                        {
                            CustomMessageBox.Show(translator.Translate("errorMessage3RestSetMultipleParameter") + failedValue, translator.Translate("errorMessage4RestSetMultipleParameter"), CustomMessageBox.CustomMessageBoxButtons.Ok, CustomMessageBox.CustomMessageBoxIcon.Error, location, translator);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestSetMultipleParameter: REST Error while trying to set a parameter value.");
            }
            return returnValue;
        }

        /// <summary>
        /// Writes one setting with its value sent as a JSON string. True means only that a
        /// non-empty reply came back; per-setting success flags in the reply are not read, unlike
        /// RestSetMultipleParameter.
        /// </summary>
        public bool RestSetParameter(string parameter, string value)
        {
            bool returnValue = false;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    var request = new RestRequest("/v1/settings", Method.Put);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    // Parameter K and value 5 give {"params":[{"key":"K","value":"5"}]}, the value
                    // in quotes.
                    string command = @"{""params"":[{""key"":""" + parameter + @""",""value"":""" + value + @"""}]}";
                    request.AddStringBody(command, ContentType.Json);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        returnValue = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestSetParameter (string): REST Error while trying to set a parameter value.");
            }
            return returnValue;
        }

        /// <summary>
        /// Same request and success rule as the string overload, but the value is written as a bare
        /// JSON number.
        /// </summary>
        public bool RestSetParameter(string parameter, int value)
        {
            bool returnValue = false;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    var request = new RestRequest("/v1/settings", Method.Put);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    // Parameter K and value 5 give {"params":[{"key":"K","value":5}]}, with no
                    // quotes around the number.
                    string command = @"{""params"":[{""key"":""" + parameter + @""",""value"":" + value.ToString() + @"}]}";
                    request.AddStringBody(command, ContentType.Json);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        returnValue = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestSetParameter (int): REST Error while trying to set a parameter value.");
            }
            return returnValue;
        }


        /// <summary>
        /// Triggers a command-style setting with a POST rather than the PUT used for ordinary
        /// settings. Only an empty reply counts as failure.
        /// </summary>
        public bool RestPostButtonCommand(string command)
        {
            bool returnValue = false;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    var request = new RestRequest("/v1/settings", Method.Post);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    // The value is the string "true" in quotes, not a JSON boolean: command C
                    // gives {"params":[{"key":"C","value":"true"}]}.
                    string cmd = @"{""params"":[{""key"":""" + command + @""",""value"":""true""}]}";
                    request.AddStringBody(cmd, ContentType.Json);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        returnValue = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestPostButtonCommand: REST Error while trying to send a command.");
            }
            return returnValue;
        }

        /// <summary>
        /// Sends the command as a top-level boolean member next to an empty params array. Any
        /// non-empty JSON reply counts as success. isRebooting is written only when the reply has a
        /// "rebooting" member; otherwise the caller's value stays.
        /// </summary>
        public bool RestPostSpecialCommand(string command, ref bool isRebooting)
        {
            bool returnValue = false;

            try
            {
                string session_id = RestGetSessionId();
                if (session_id != null && session_id != string.Empty)
                {
                    var options = new RestClientOptions("http://" + _ipAddress)
                    {
                        Timeout = TimeSpan.FromSeconds(_timeOut)
                    };
                    var client = new RestClient(options);
                    var request = new RestRequest("/v1/settings", Method.Post);
                    request.RequestFormat = DataFormat.Json;
                    request.AddHeader("Authorization", session_id);
                    // Command soft_reboot_requested gives
                    // {"soft_reboot_requested":true,"params":[]}.
                    string cmd = @"{""" + command + @""":true,""params"":[]}";
                    request.AddStringBody(cmd, ContentType.Json);
                    var response = client.Execute(request);
                    if (response.Content != null && response.Content != string.Empty)
                    {
                        // Parsed before returnValue is set, so a non-JSON reply makes Parse throw
                        // and the result is false with isRebooting unchanged.
                        var root = JsonDocument.Parse(response.Content).RootElement;
                        returnValue = true;
                        if (root.TryGetProperty("rebooting", out var rebooting))
                        {
                            if (rebooting.ValueKind == JsonValueKind.True)
                            {
                                isRebooting = true;
                            }
                            else
                            {
                                isRebooting = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "RestPostSpecialCommand: REST Error while trying to send a command.");
            }
            return returnValue;
        }

        /// <summary>
        /// A connection counts as working when both login steps succeed and /v1/system_state
        /// returns any non-empty body; the body is not parsed. The check takes three requests, each
        /// limited by the one-second timeout.
        /// </summary>
        public bool TestConnection()
        {
            try
            {
                string jsonResponse = RestGetSystemState();
                if (jsonResponse != string.Empty && jsonResponse != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
