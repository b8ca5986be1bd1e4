namespace Wallbox_Verwaltungs_Tool
{
    /// <summary>
    /// One wallbox found by the mDNS search: its serial number (the service instance name) and
    /// its IP address.
    /// </summary>
    public struct MdnsDataStruct
    {
        public string SerialNumber { get; set; }
        public string Ip { get; set; }

        public MdnsDataStruct(string serialNumber, string ip)
        {
            SerialNumber = serialNumber;
            Ip = ip;
        }
    }
}
