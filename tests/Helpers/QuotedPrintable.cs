/*
 * Turns quoted-printable text back into bytes and decodes them with the caller's encoding.
 */
using System.Collections.Generic;
using System.Text;

namespace BRIDETOR.Tests.Helpers
{
    public static class QuotedPrintable
    {
        /// <summary>Decodes a quoted-printable text (soft line breaks and =XX bytes).</summary>
        public static string Decode(string text, Encoding enc)
        {
            // Soft line breaks, with CRLF or a bare LF, are removed before escapes are read.
            text = text.Replace("=\r\n", "").Replace("=\n", "");
            var bytes = new List<byte>();
            for (int i = 0; i < text.Length; i++)
            {
                // "=C9" becomes byte 0xC9. An "=" without two hex digits after it is kept as it
                // is.
                if (text[i] == '=' && i + 2 < text.Length && Hex(text[i + 1]) >= 0 && Hex(text[i + 2]) >= 0)
                {
                    bytes.Add((byte)(Hex(text[i + 1]) * 16 + Hex(text[i + 2])));
                    i += 2;
                }
                else
                    bytes.Add((byte)text[i]);
            }
            return enc.GetString(bytes.ToArray());
        }

        private static int Hex(char c)
        {
            // Gives -1 for a character that is not a hex digit; lowercase digits are accepted.
            return "0123456789ABCDEF".IndexOf(char.ToUpper(c));
        }
    }
}
