/*
 * Checks HTML output and parsing. A document collects style rules and body text, merges another
 * document and renders with a windows-1250 charset. Two text helpers are checked alongside it. A
 * tokenizer yields tags, text and CDATA, can peek at the next token and can seek past a named tag.
 */
using System.Web.UI;
using BRIDETOR.InetLib.Html;
using Xunit;

namespace BRIDETOR.Tests.InetLib
{
    // I6: HtmlDocument, CssStyle, HtmlUtil and HtmlParser.
    public class HtmlTests
    {
        [Fact]
        public void HtmlDocument_WritesStylesAndEncodedText_AndMergesAnotherDocument()
        {
            var doc = new HtmlDocument();
            doc.DefineStyle("head", "x-note", "1");
            doc.DefineStyle("head", HtmlTextWriterStyle.BackgroundColor, "red");
            doc.WriteText("<b> & \"q\"");
            doc.WriteLineBreak();

            var other = new HtmlDocument();
            // The merged document redefines background-color, and its value, blue, is expected to
            // win.
            other.DefineStyle("head", HtmlTextWriterStyle.BackgroundColor, "blue");
            other.DefineStyle("head", HtmlTextWriterStyle.ZIndex, "2");
            other.WriteHtml("<i>x</i>");
            doc.MergeHtmlDocument(other);

            string html = doc.ToString();
            Assert.Contains("charset=windows-1250", html);
            Assert.Contains("<style type=\"text/css\">head { background-color: blue; z-index: 2; x-note: 1 }", html);
            // WriteText encodes markup characters, while WriteHtml passes its text through
            // unchanged.
            Assert.Contains("<body>&lt;b&gt; &amp; &quot;q&quot;<br><i>x</i></body>", html);
            Assert.Equal("a<br />b<br />c", HtmlUtil.TextToHtmlText("a\r\nb\nc"));
            // Entities are decoded once, so "&amp;lt;" ends as "&lt;".
            Assert.Equal("<b>&lt;", HtmlUtil.DecodeTags("&lt;b&gt;&amp;lt;"));
        }

        [Fact]
        public void HtmlParser_ReadsTagsTextAndCData_AndSeeks()
        {
            var p = new HtmlParser();
            p.SetData("<html><body class=x>Hi<![CDATA[a]b<c]]></body></html>");

            var html = Assert.IsType<HtmlTokenTag>(p.PopToken());
            Assert.Equal("html", html.tagName);
            var body = Assert.IsType<HtmlTokenTag>(p.PopToken());
            Assert.Equal("body", body.tagName);
            // The attributes come back as raw text, not parsed.
            Assert.Equal("class=x", body.attributes);
            // PeekToken returns the next token without consuming it.
            Assert.Equal("Hi", Assert.IsType<HtmlTokenText>(p.PeekToken()).text);
            Assert.Equal("Hi", Assert.IsType<HtmlTokenText>(p.PopToken()).text);
            Assert.Equal("a]b<c", Assert.IsType<HtmlTokenCData>(p.PopToken()).content);
            Assert.Equal("/body", Assert.IsType<HtmlTokenTag>(p.PopToken()).tagName);

            p.SetData("<p>one</p><BODY id=7>two");
            // With false the uppercase BODY is not matched, and the seek runs to the end of the
            // input.
            Assert.False(p.SeekAfterTag(HtmlTokenType.httTag, "body", false));
            Assert.True(p.IsEof);
            p.SetData("<p>one</p><BODY id=7>two");
            // SetData resets the input, and with true BODY matches and reading stops just after
            // it.
            Assert.True(p.SeekAfterTag(HtmlTokenType.httTag, "body", true));
            Assert.Equal("two", Assert.IsType<HtmlTokenText>(p.PopToken()).text);
        }
    }
}
