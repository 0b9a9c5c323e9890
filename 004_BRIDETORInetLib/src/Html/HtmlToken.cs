/*
 * Tag tokens split raw tag text into a name and an attribute string, and compare both ignoring
 * case; CData tokens keep their text and compare it exactly.
 */
namespace BRIDETOR.InetLib.Html {
	public class HtmlTokenTag : HtmlToken {
		public string tagName;
		public string attributes;

		public HtmlTokenTag()
			: base() {
			type = HtmlTokenType.httTag;
		}

		public override void SetTagData(string data) {
			attributes = string.Empty;
			if (!data.Contains(" ")) {
				tagName = data;
				return;
			}

			// Only the first space splits: "a href=x b=y" gives tagName "a" and attributes "href=x
			// b=y".
			tagName = data.Substring(0, data.IndexOf(' '));
			data = data.Remove(0, tagName.Length + 1);
			attributes = data;
		}

		public override bool EqualsTo(HtmlToken cmpToken, bool ignoreAttr) {
			if (!base.EqualsTo(cmpToken, ignoreAttr))
				return false;

			HtmlTokenTag cmpTag = cmpToken as HtmlTokenTag;

			if (cmpTag.tagName.ToUpper() != tagName.ToUpper())
				return false;
			if (ignoreAttr)
				return true;

			// Attributes are compared as one whole string, so different order or spacing counts as
			// unequal.
			return cmpTag.attributes.ToUpper() == attributes.ToUpper();
		}
	}

	public class HtmlTokenCData : HtmlToken {
		public string content;

		public HtmlTokenCData()
			: base() {
			type = HtmlTokenType.httCData;
		}
		public override void SetTagData(string data) {
			content = data;
		}

		public override bool EqualsTo(HtmlToken cmpToken, bool ignoreAttr) {
			if (!base.EqualsTo(cmpToken, ignoreAttr))
				return false;

			HtmlTokenCData cmpTag = cmpToken as HtmlTokenCData;
			// Case-sensitive, unlike tag comparison.
			return cmpTag.content == content;
		}
	}
}
