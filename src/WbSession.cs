namespace Wallbox_Verwaltungs_Tool
{
    /// <summary>
    /// The "session" object a wallbox answers to a login; id goes into the Authorization header.
    /// </summary>
    public class WbSession
    {
        public string id { get; set; }
    }
}
