using System;
using System.Text;
using System.Text.RegularExpressions;

namespace BaseTools
{
    public static class extendFunc
    {
        /// <summary>
        /// The bytes of str in the named encoding as hex digits, two per byte, as
        /// MU.FromUnicodeToAscii gives them for "Unicode" and MU.FromHexStr reads them back.
        /// </summary>
        public static string ConverToUnicodeStr(string str, string encodingName)
        {
            byte[] bytes = Encoding.GetEncoding(encodingName).GetBytes(str);
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        /// <summary>
        /// Turns each \uXXXX escape of str into its character.
        /// </summary>
        public static string UnicodeToGB(string str)
        {
            return Regex.Replace(str, @"\\u([0-9a-fA-F]{4})",
                m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
        }
    }
}
