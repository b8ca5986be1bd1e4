namespace Wallbox_Verwaltungs_Tool
{
    /// <summary>
    /// Login body sent to a wallbox: the user name and the hashed password. The property names
    /// are the JSON names the wallbox expects.
    /// </summary>
    public class WbCred
    {
        public string username { get; set; }
        public string password { get; set; }
    }
}
