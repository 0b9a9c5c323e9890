/*
 * Kinds of HTML token: tag, text or CDATA section.
 */
namespace BRIDETOR.InetLib.Html
{
	public enum HtmlTokenType { httTag, httText, httCData }
}
