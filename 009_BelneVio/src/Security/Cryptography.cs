/*
 * Offers MD5 hashing into lowercase hex with a case-insensitive comparison, and Rijndael
 * encryption to Base64 text. Encryption uses a key and IV derived from the fixed password and
 * salt. Encrypt and Decrypt round-trip only while both derive the same key and IV and use the same
 * text encoding.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace BelneVio.Security
{
    public static class Cryptography
    {
        /// <summary>
        /// Changing the password or the salt changes the derived key and IV, after which strings
        /// encrypted earlier no longer decrypt.
        /// </summary>
        private const string ENCRYPTION_PASSWORD = "ENCRYPTION_PASSWORD_PLACEHOLDER";
        private static readonly byte[] ENCRYPTION_SALT = UTF8Encoding.UTF8.GetBytes("ENCRYPTION_SALT_PLACEHOLDER");
        private const string HASH_PROVIDER = "SHA1Managed";


        public static string ComputeMD5Hash(string value)
        {
            StringBuilder hashText = new StringBuilder();

            UTF8Encoding encoding = new UTF8Encoding();

            using (MD5 md5 = new MD5CryptoServiceProvider())
            {
                byte[] hashBytes = md5.ComputeHash(encoding.GetBytes(value));

                foreach (byte b in hashBytes)
                {
                    // Writes two lowercase hex digits per byte, so the 16-byte MD5 digest gives a
                    // 32-character string.
                    hashText.AppendFormat("{0:x2}", b);
                }
            }

            return hashText.ToString();
        }

        public static bool CompareMD5Hash(string plainValue, string hashedValue)
        {
            // Ignores case, so an uppercase hex hash still matches the lowercase output of
            // ComputeMD5Hash.
            return String.Compare(ComputeMD5Hash(plainValue), hashedValue, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public static string Encrypt(string clearText)
        {
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(ENCRYPTION_PASSWORD, ENCRYPTION_SALT);
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            // Key and IV come from one PasswordDeriveBytes stream, so the 32 key bytes are taken
            // before the 16 IV bytes; Decrypt repeats this order to get the same pair.
            alg.Key = pdb.GetBytes(32);
            alg.IV = pdb.GetBytes(16);

            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearBytes, 0, clearBytes.Length);
            // Closing the CryptoStream writes the final padded block; reading the MemoryStream
            // before this would lose it.
            cs.Close();
            byte[] encryptedData = ms.ToArray();
            return Convert.ToBase64String(encryptedData);
        }

        public static string Decrypt(string cipherText)
        {
            // A null input returns null; text that is not valid Base64 makes FromBase64String
            // throw a FormatException.
            if (cipherText == null)
                return null;
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(ENCRYPTION_PASSWORD, ENCRYPTION_SALT);
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = pdb.GetBytes(32);
            alg.IV = pdb.GetBytes(16);
            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherBytes, 0, cipherBytes.Length);
            cs.Close();
            byte[] decryptedData = ms.ToArray();
            return Encoding.Unicode.GetString(decryptedData);
        }
    }
}
