/*
 * Checks that EncryptJson hides the serial number, that DecryptJson with the same password returns
 * the exact text, and that a password differing only in one letter's case throws a
 * CryptographicException.
 */
using System.Security.Cryptography;
using Wallbox_Verwaltungs_Tool;

namespace Wallbox_Verwaltungs_Tool.Tests
{
    public class JsonEncryptorTests
    {
        [Fact]
        public void ExportedTextComesBackOnlyWithItsPassword()
        {
            string json = "{\"Wallboxes\":[{\"SerialNumber\":\"1234567-123\"}]}";

            string encrypted = JsonEncryptor.EncryptJson(json, "park-secret");

            Assert.DoesNotContain("1234567-123", encrypted);
            Assert.Equal(json, JsonEncryptor.DecryptJson(encrypted, "park-secret"));
            Assert.ThrowsAny<CryptographicException>(() => JsonEncryptor.DecryptJson(encrypted, "park-secreT"));
        }
    }
}
