using System.Text;
using System.Web.UI;

namespace BRIDETOR.InetLib.Html
{
    /// <summary>
    /// One CSS declaration, keyed either by a known HtmlTextWriterStyle or by a free-form name.
    /// </summary>
    public class CssStyleItem
    //----------------
    {
        private HtmlTextWriterStyle key;
        private string keyOther;
        private string value;

        public CssStyleItem(HtmlTextWriterStyle key, string value)
        {
            this.key = key;
            this.keyOther = null;
            this.value = value;
        }

        public CssStyleItem(string keyOther, string value)
        {
            this.keyOther = keyOther;
            this.value = value;
        }

        public HtmlTextWriterStyle Key
        {
            get { return key; }
        }

        public string KeyOther
        {
            get { return keyOther; }
        }

        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// The CSS name of the property: a known key is hyphenated at its capitals, so
        /// BackgroundColor is written as background-color.
        /// </summary>
        private string Name
        {
            get
            {
                if (keyOther != null)
                {
                    return keyOther;
                }

                string k = key.ToString();
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < k.Length; i++)
                {
                    if (i > 0 && char.IsUpper(k[i]))
                    {
                        sb.Append('-');
                    }
                    sb.Append(char.ToLower(k[i]));
                }
                return sb.ToString();
            }
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}", Name, value);
        }
    }
}
