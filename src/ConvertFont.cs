using System;
using System.Text;

namespace NorroLix
{
    /// <summary>
    /// Turns Unicode Vietnamese text into the TCVN3 (ABC) codes that the VarChar columns hold, one
    /// character for one. Every other character stays as it is.
    /// </summary>
    public class ConvertFont
    {
        private const string Unicode =
            "àảãáạ" + "ăằẳẵắặ" + "âầẩẫấậ" + "đ" + "èẻẽéẹ" + "êềểễếệ" + "ìỉĩíị" + "òỏõóọ" + "ôồổỗốộ"
            + "ơờởỡớợ" + "ùủũúụ" + "ưừửữứự" + "ỳỷỹýỵ" + "ĂÂÊÔƠƯĐ";
        private static readonly int[] Tcvn3 =
        {
            0xB5, 0xB6, 0xB7, 0xB8, 0xB9, 0xA8, 0xBB, 0xBC, 0xBD, 0xBE, 0xC6, 0xA9, 0xC7, 0xC8, 0xC9, 0xCA, 0xCB,
            0xAE, 0xCC, 0xCE, 0xCF, 0xD0, 0xD1, 0xAA, 0xD2, 0xD3, 0xD4, 0xD5, 0xD6, 0xD7, 0xD8, 0xDC, 0xDD, 0xDE,
            0xDF, 0xE1, 0xE2, 0xE3, 0xE4, 0xAB, 0xE5, 0xE6, 0xE7, 0xE8, 0xE9, 0xAC, 0xEA, 0xEB, 0xEC, 0xED, 0xEE,
            0xEF, 0xF1, 0xF2, 0xF3, 0xF4, 0xAD, 0xF5, 0xF6, 0xF7, 0xF8, 0xF9, 0xFA, 0xFB, 0xFC, 0xFD, 0xFE,
            0xA1, 0xA2, 0xA3, 0xA4, 0xA5, 0xA6, 0xA7
        };
        // Capitals without a tone mark that TCVN3 has codes of their own for.
        private const string Capitals = "ĂÂÊÔƠƯĐ";

        public static string UtoTcvn(string text)
        {
            if (text == null)
                return "";
            StringBuilder result = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                // A capital with a tone mark takes the code of its small letter.
                int i = Unicode.IndexOf(Capitals.IndexOf(c) != -1 ? c : Char.ToLowerInvariant(c));
                result.Append(i == -1 ? c : (char)Tcvn3[i]);
            }
            return result.ToString();
        }
    }
}
