/*
 * Turns text into Base64 Windows DPAPI ciphertext and back, scoped to the current user, so only
 * that same user account can decrypt it.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Wallbox_Verwaltungs_Tool
{
    public static class EncryptionService
    {
        public static string Encrypt(string plainText)
        {
            var protectedData = ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(protectedData);
        }

        /// <summary>
        /// Throws if the text is not Base64 or cannot be unprotected.
        /// </summary>
        public static string Decrypt(string encryptedText)
        {
            var data = ProtectedData.Unprotect(Convert.FromBase64String(encryptedText), null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(data);
        }
    }
}
