/*
 * Small string helpers for HTML: they turn line breaks into br tags and escape or unescape the
 * four characters &, <, > and ".
 */
using System;

using System.Web;

namespace BRIDETOR.InetLib.Html
{
    public static class HtmlUtil
    {
        public static string TextToHtmlText(string txt)
        {
            if (txt != null)
            {
                // CRLF is replaced before bare LF so "a\r\nb" gives one break, not a leftover CR
                // followed by a break.
                txt = txt.Replace("\r\n", "<br />");
                txt = txt.Replace("\n",   "<br />");
            }
            return txt;
        }


        public static string EncodeTags(string txt)
        {
            // The ampersand goes first so the '&' in entities made by the later lines isn't
            // escaped again: "a<b" becomes "a&lt;b", not "a&amp;lt;b".
            txt = txt.Replace("&", "&amp;");
            txt = txt.Replace("<", "&lt;");
            txt = txt.Replace(">", "&gt;");
            txt = txt.Replace("\"", "&quot;");

            return txt;
        }

        public static string DecodeTags(string txt)
        {
            txt = txt.Replace("&lt;", "<");
            txt = txt.Replace("&gt;", ">");
            txt = txt.Replace("&quot;", "\"");
            // The ampersand is decoded last, so "&amp;lt;" becomes "&lt;" instead of "<".
            txt = txt.Replace("&amp;", "&");

            return txt;
        }
    }
}
