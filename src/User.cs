namespace Wallbox_Verwaltungs_Tool
{
    /// <summary>
    /// One user of the program: name, password hash and the level that decides which menus are
    /// shown. The level names are shown to the user and parsed back (Form1.Users.cs).
    /// </summary>
    public class User
    {
        public enum UserLevel
        {
            User,
            Admin,
            Super
        }

        public string Username { get; set; } = string.Empty;
        public string EncryptedHash { get; set; } = string.Empty;
        public UserLevel Userlevel { get; set; } = UserLevel.User;
    }
}
