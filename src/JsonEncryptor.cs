using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Wallbox_Verwaltungs_Tool
{
    /// <summary>
    /// Encrypts a whole JSON text with a password for export: AES-256-CBC with a key derived by
    /// PBKDF2 from the password and a random salt, followed by an HMAC-SHA256 over salt, IV and
    /// cipher text. The result is Base64 of salt | IV | cipher text | HMAC. Decrypting with a
    /// wrong password fails the HMAC check and throws CryptographicException.
    /// </summary>
    public static class JsonEncryptor
    {
        private const int SaltSize = 16;
        private const int IvSize = 16;
        private const int MacSize = 32;
        /// <summary>
        /// The iteration count is not stored in the output, so changing it, or the hash, makes
        /// earlier exports fail the HMAC check.
        /// </summary>
        private const int Iterations = 10000;

        public static string EncryptJson(string json, string password)
        {
            // A fresh salt per export gives new keys each time, even for the same password.
            byte[] salt = new byte[SaltSize];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            DeriveKeys(password, salt, out byte[] aesKey, out byte[] macKey);

            using (var aes = Aes.Create())
            {
                aes.Key = aesKey;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(json);
                byte[] cipher;
                using (var encryptor = aes.CreateEncryptor())
                {
                    // Aes.Create defaults to CBC with PKCS7 padding, so the cipher text is the
                    // plain text padded up to the next multiple of 16. For example, 20 bytes give
                    // 32, and 32 bytes give 48.
                    cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                }
                using (var stream = new MemoryStream())
                {
                    stream.Write(salt, 0, salt.Length);
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    stream.Write(cipher, 0, cipher.Length);
                    // Taken before the MAC is appended, so the MAC covers only salt, IV and cipher
                    // text.
                    byte[] signed = stream.ToArray();
                    using (var hmac = new HMACSHA256(macKey))
                    {
                        byte[] mac = hmac.ComputeHash(signed);
                        stream.Write(mac, 0, mac.Length);
                    }
                    // For example, 20 bytes of JSON give 16 + 16 + 32 + 32 = 96 bytes, which is
                    // 128 Base64 characters.
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }

        public static string DecryptJson(string text, string password)
        {
            // Trim lets surrounding whitespace and line breaks through. Text that is not Base64
            // throws FormatException.
            byte[] data = Convert.FromBase64String(text.Trim());
            // 64 bytes is the minimum, with no cipher text at all. Shorter input cannot hold salt,
            // IV and MAC.
            if (data.Length < SaltSize + IvSize + MacSize)
            {
                throw new CryptographicException("DecryptJson: The data is too short");
            }
            byte[] salt = new byte[SaltSize];
            Array.Copy(data, 0, salt, 0, SaltSize);
            DeriveKeys(password, salt, out byte[] aesKey, out byte[] macKey);

            int signedLength = data.Length - MacSize;
            using (var hmac = new HMACSHA256(macKey))
            {
                byte[] mac = hmac.ComputeHash(data, 0, signedLength);
                // All 32 bytes are compared without leaving early, so the time taken does not
                // depend on where the first difference lies.
                int difference = 0;
                for (int i = 0; i < MacSize; i++)
                {
                    difference |= mac[i] ^ data[signedLength + i];
                }
                if (difference != 0)
                {
                    throw new CryptographicException("DecryptJson: Wrong password or damaged data");
                }
            }

            // Decryption runs only after the MAC has matched.
            using (var aes = Aes.Create())
            {
                aes.Key = aesKey;
                byte[] iv = new byte[IvSize];
                Array.Copy(data, SaltSize, iv, 0, IvSize);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    int offset = SaltSize + IvSize;
                    byte[] plain = decryptor.TransformFinalBlock(data, offset, signedLength - offset);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private static void DeriveKeys(string password, byte[] salt, out byte[] aesKey, out byte[] macKey)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, Iterations, HashAlgorithmName.SHA256))
            {
                // Successive GetBytes calls continue the same output, so the first 32 bytes form
                // the AES key and the next 32 the MAC key. Both directions must ask for the keys
                // in this order.
                aesKey = pbkdf2.GetBytes(32);
                macKey = pbkdf2.GetBytes(32);
            }
        }
    }
}
