/*
 * Hashes strings with MD5 and encodes or decodes strings by XOR with a shared static key, which
 * PassWord can replace. Decoding reverses encoding only when the same key is set for both calls.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Common
{
    public static class Encrypt
    {
        public static string Md5(string text)
        {
            MD5CryptoServiceProvider m = new MD5CryptoServiceProvider();
            byte[] inbyte = System.Text.Encoding.UTF8.GetBytes(text);
            byte[] outbyte = m.ComputeHash(inbyte);
            // BitConverter yields hyphen-separated hex pairs, so removing hyphens gives 32
            // lowercase hex characters.
            return BitConverter.ToString(outbyte).Replace("-", "").ToLower();
        }

        private static string __passWord = "PLACEHOLDER_XOR_KEY";
        public static string PassWord
        {
            set { __passWord = value; }
        }

        public static string EncriptXOR(string stringToEncript)
        {
            string encripTedString = string.Empty;
            for (int i = 0; i < stringToEncript.Length; i++)
            {
                // The key repeats through i modulo its length, and each result is written in
                // decimal padded to two digits, so 7 becomes "07".
                encripTedString += string.Format("{0:00}", stringToEncript[i] ^ __passWord[i % __passWord.Length]);
            }

            return encripTedString;
        }

        public static string DecriptXOR(string encripTedString)
        {
            string decripTedString = string.Empty;

            for (int i = 0; i < encripTedString.Length; i = i + 2)
            {
                byte encriptedByte = Convert.ToByte(encripTedString.Substring(i, 2));
                // Halving i maps each two-digit chunk back to its character position, so the same
                // key character is used.
                decripTedString = decripTedString + (char)(encriptedByte ^ __passWord[(i / 2) % __passWord.Length]);
            }

            return decripTedString;
        }
    }
}
