/*
 * Collects CSS declarations for one class selector and renders them as a rule such as "box { ...
 * }". Properties known to HtmlTextWriterStyle go in one dictionary and free-form property names in
 * another. Set inserts or overwrites in either, MergeCssStyle copies another style's items over
 * this one, and ToString writes the known properties first, then the others.
 */
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Web.UI;

namespace BRIDETOR.InetLib.Html
{
    public class CssStyle
    //----------------
    {
        private string cssClass;
        /// <summary>
        /// Holds one item per key; setting a key twice keeps a single item whose value is updated.
        /// </summary>
        private Dictionary<HtmlTextWriterStyle, CssStyleItem> styleItems;
        private Dictionary<string, CssStyleItem> styleItemsOther;

        public CssStyle()
        {
            cssClass = string.Empty;
            styleItems = new Dictionary<HtmlTextWriterStyle, CssStyleItem>();
            styleItemsOther = new Dictionary<string,CssStyleItem>();
        }

        public string CssClass
        {
            get { return cssClass; }
            set { cssClass = value; }
        }

        public IEnumerable StyleItems
        {
            get { return styleItems.Values; }
        }

        public IEnumerable StyleItemsOther
        {
            get { return styleItemsOther.Values; }
        }

        //-------------
        public void Set(HtmlTextWriterStyle key, string value)
        {
            if (!styleItems.ContainsKey(key))
            {
                CssStyleItem csi = new CssStyleItem(key, value);
                styleItems.Add(key, csi);
            }
            else
            {
                // The existing item object is changed in place, so code holding it from StyleItems
                // sees the new value.
                styleItems[key].Value = value;
            }
        }

        public void Set(string key, string value)
        {
            if (!styleItemsOther.ContainsKey(key))
            {
                CssStyleItem csi = new CssStyleItem(key, value);
                styleItemsOther.Add(key, csi);
            }
            else
            {
                styleItemsOther[key].Value = value;
            }
        }

        /// <summary>
        /// Values from cssStyle overwrite equal keys here, keys found only here are kept, and the
        /// class name is not copied.
        /// </summary>
        public void MergeCssStyle(CssStyle cssStyle)
        {
            foreach (CssStyleItem csi in cssStyle.StyleItems)
            {
                Set(csi.Key, csi.Value);
            }
            foreach (CssStyleItem csi in cssStyle.StyleItemsOther)
            {
                Set(csi.KeyOther, csi.Value);
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (CssStyleItem csi in StyleItems)
            {
                sb.Append(csi.ToString());
                sb.Append("; ");
            }
            foreach (CssStyleItem csi in StyleItemsOther)
            {
                sb.Append(csi.ToString());
                sb.Append("; ");
            }
            // Each item adds "; ", so the last separator is cut off. With no items the builder is
            // empty and the result is, for example, "box {  }".
            if (sb.Length > 2)
            {
                sb.Remove(sb.Length - 2, 2);
            }

            return string.Format("{0} {{ {1} }}", cssClass, sb.ToString());
        }
    }
}
