using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;

namespace Wallbox_Verwaltungs_Tool
{
    /// <summary>
    /// Keeps the users of the program in users.json inside the UserData folder. A password is
    /// never stored: only a salted PBKDF2 hash of it, as "salt:hash" in Base64.
    /// </summary>
    public class UserService
    {
        /// <summary>
        /// SaltSize may change, since each salt is stored with its hash.
        /// </summary>
        private const int SaltSize = 16;
        /// <summary>
        /// A different HashSize makes every stored hash fail the length check in ValidateLogin.
        /// </summary>
        private const int HashSize = 32;
        /// <summary>
        /// The count is not stored with the hash, so changing it makes every existing password
        /// fail.
        /// </summary>
        private const int Iterations = 10000;

        private readonly string _usersFilePath;
        private List<User> _users;

        public UserService(string userDataFolder)
        {
            _usersFilePath = Path.Combine(userDataFolder, "users.json");
            _users = LoadUsers();
        }

        public bool UsernameExists(string username)
        {
            return FindUser(username) != null;
        }

        /// <summary>
        /// Adds the user with the hash of the password and saves the list.
        /// </summary>
        public void AddUser(string username, string password, User.UserLevel userLevel)
        {
            // Adds without looking for an existing name.
            _users.Add(new User { Username = username, EncryptedHash = HashPassword(password), Userlevel = userLevel });
            SaveUsers();
        }

        public List<string> GetUsernames()
        {
            return _users.Select(user => user.Username).ToList();
        }

        public void RemoveUser(string username)
        {
            // Removes every user with that exact name; an unknown name still rewrites the file.
            _users.RemoveAll(user => user.Username == username);
            SaveUsers();
        }

        /// <summary>
        /// True when the user exists and the password gives the stored hash.
        /// </summary>
        public bool ValidateLogin(string username, string password)
        {
            User user = FindUser(username);
            // Rfc2898DeriveBytes throws on a null password, so it is refused first.
            if (user == null || password == null)
            {
                return false;
            }
            string[] parts = user.EncryptedHash.Split(':');
            if (parts.Length != 2)
            {
                return false;
            }
            byte[] salt = Convert.FromBase64String(parts[0]);
            byte[] expected = Convert.FromBase64String(parts[1]);
            byte[] actual = DeriveHash(password, salt);
            // Every byte is compared without stopping at the first difference, so the time taken
            // does not show where the hashes differ. A length mismatch alone makes the result
            // false.
            int difference = expected.Length ^ actual.Length;
            for (int i = 0; i < Math.Min(expected.Length, actual.Length); i++)
            {
                difference |= expected[i] ^ actual[i];
            }
            return difference == 0;
        }

        /// <summary>
        /// Writes the level of the user into userLevel; false when there is no such user.
        /// </summary>
        public bool GetUserLevel(string username, ref User.UserLevel userLevel)
        {
            User user = FindUser(username);
            if (user == null)
            {
                return false;
            }
            userLevel = user.Userlevel;
            return true;
        }

        private User FindUser(string username)
        {
            // Exact, case-sensitive match; of several equal names the first wins.
            return _users.FirstOrDefault(user => user.Username == username);
        }

        private static string HashPassword(string password)
        {
            byte[] salt = new byte[SaltSize];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            // Base64 contains no ':', so the split gives two parts. Example: 16 salt bytes give 24
            // characters and 32 hash bytes give 44, so 69 in all.
            return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(DeriveHash(password, salt));
        }

        private static byte[] DeriveHash(string password, byte[] salt)
        {
            // Salt, iteration count, algorithm and length must match those used at hashing, or the
            // same password gives another hash.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, Iterations, HashAlgorithmName.SHA256))
            {
                return pbkdf2.GetBytes(HashSize);
            }
        }

        private List<User> LoadUsers()
        {
            try
            {
                if (File.Exists(_usersFilePath))
                {
                    // A file holding JSON null gives an empty list. So does a read or parse error,
                    // which is logged; the next save then overwrites the file.
                    return JsonSerializer.Deserialize<List<User>>(File.ReadAllText(_usersFilePath)) ?? new List<User>();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Logger.Error(ex, "UserService: Error reading " + _usersFilePath);
            }
            return new List<User>();
        }

        private void SaveUsers()
        {
            // Rewrites the whole file each time. Write errors are not caught here, and the list in
            // memory already holds the change.
            File.WriteAllText(_usersFilePath, JsonSerializer.Serialize(_users, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
