/*
 * Builds an HTML page in memory by collecting a body and a set of CSS class styles, then renders
 * them as one complete document in ToString. The Write methods append to the body buffer, and
 * DefineStyle creates or updates the style for a class name through GetCssStyle. Merging another
 * document folds its styles into the matching classes and appends its body.
 */
using System.Text;
using System.Collections.Generic;
using System.Web.UI;

namespace BRIDETOR.InetLib.Html
{
	/// <summary>
	/// This class lets constructing HTML document
	/// </summary>
	public class HtmlDocument
	{
		private Encoding charsetEncoding;
		private Dictionary<string, CssStyle> stylesDefinition;
		private StringBuilder htmlBody;

		/// <summary>
		/// Initializes a new instance of the <see cref="HtmlDocument"/> class.
		/// </summary>
		public HtmlDocument()
		{
			Clear();
		}

		public Encoding CharsetEncoding
		{
			get { return charsetEncoding; }
			set { charsetEncoding = value; }
		}

		public bool IsEmpty
		{
			// Only the body counts, so a document with styles but no written content still reports
			// empty.
			get { return (htmlBody.Length == 0); }
		}

		public void Clear()
		{
			// Clear also resets any encoding set earlier back to code page 1250.
			charsetEncoding = Encoding.GetEncoding(1250); //"Windows‑1250" is "default"
			stylesDefinition = new Dictionary<string, CssStyle>();
			htmlBody = new StringBuilder();
		}

		public void DefineStyle(string cssClass, HtmlTextWriterStyle key, string value)
		{
			CssStyle cssStyle = GetCssStyle(cssClass);
			cssStyle.Set(key, value);
		}

		public void DefineStyle(string cssClass, string key, string value)
		{
			CssStyle cssStyle = GetCssStyle(cssClass);
			cssStyle.Set(key, value);
		}

		private CssStyle GetCssStyle(string cssClass)
		{
			// Creates the style on first use, so DefineStyle never fails on an unknown class name.
			// Keys use the default case-sensitive comparer, so "Title" and "title" are two styles.
			if (!stylesDefinition.ContainsKey(cssClass))
			{
				CssStyle newStyle = new CssStyle();
				newStyle.CssClass = cssClass;
				stylesDefinition.Add(cssClass, newStyle);
			}
			return stylesDefinition[cssClass];
		}

		public void WriteText(string text)
		{
			// The text goes through HtmlUtil.EncodeTags, while WriteHtml appends markup unchanged.
			WriteHtml(HtmlUtil.EncodeTags(text));
		}

		public void WriteLineBreak()
		{
			WriteHtml("<br>");
		}

		public void WriteImageUrl(string url)
		{
			WriteHtml(string.Format("<img src=\"{0}\">", url));
		}

		public void WriteHtml(string html)
		{
			htmlBody.Append(html);
		}

		/// <summary>
		/// Add definition of specified html document to this document
		/// </summary>
		/// <param name="docSrc">html document to be added</param>
		public void MergeHtmlDocument(HtmlDocument docSrc)
		{
			MergeStyles(docSrc);
			// Reads the source's buffer directly and leaves the source document unchanged.
			WriteHtml(docSrc.htmlBody.ToString());
		}

		private void MergeStyles(HtmlDocument docSrc)
		{
			foreach (CssStyle srcStyle in docSrc.stylesDefinition.Values)
			{
				// A class missing here is created first, then the source's properties are merged
				// into it.
				CssStyle dstStyle = GetCssStyle(srcStyle.CssClass);
				dstStyle.MergeCssStyle(srcStyle);
			}
		}

		/// <summary>
		/// Get whole document as html text
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<html><head>");
			sb.Append(string.Format("<meta http-equiv=\"Content-Type\" content=\"text/html; charset={0}\">", charsetEncoding.WebName));
			sb.Append("<meta http-equiv=\"Content-Language\" content=\"sk\">");
			string stylesDef = GetStylesDefinition();
			// The style element is left out entirely when no class is defined.
			if (stylesDef.Length > 0)
			{
				sb.Append("<style type=\"text/css\">");
				sb.Append(stylesDef);
				sb.Append("</style>");
			}
			sb.Append("</head><body>");
			sb.Append(htmlBody.ToString());
			sb.Append("</body></html>");
			return sb.ToString();
		}

		/// <summary>
		/// Get formatted all definitions of styles
		/// </summary>
		private string GetStylesDefinition()
		{
			if (stylesDefinition.Count == 0)
				return string.Empty;
			StringBuilder sb = new StringBuilder();
			foreach (CssStyle cssStyle in stylesDefinition.Values)
			{
				// Writes one style per line, in the dictionary's enumeration order.
				sb.AppendLine(cssStyle.ToString());
			}
			return sb.ToString();
		}
	}
}
