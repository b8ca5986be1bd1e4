namespace Wallbox_Verwaltungs_Tool
{
    /// <summary>
    /// One changed setting of a wallbox waiting to be sent: its key, the new value and the field
    /// type ("int", "enum", "string", "password", ...) that decides how the value is written.
    /// </summary>
    public class KeyValueItem
    {
        public string Key { get; set; }
        public object Value { get; set; }
        public string Type { get; set; }

        public KeyValueItem(string key, object value, string type)
        {
            Key = key;
            Value = value;
            Type = type;
        }
    }
}
