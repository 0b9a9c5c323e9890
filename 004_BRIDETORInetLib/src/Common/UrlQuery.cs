/*
 * Parses and rebuilds the query part of a URL as ordered name/value pairs held in a
 * NameValueCollection. FromString replaces the whole collection, Add appends to it, and ToString
 * joins the pairs back with '=' and '&'. Names and values are kept exactly as stored, with no
 * escaping in either direction. HttpForm reuses the static ToString overload for its form bodies.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Collections.Specialized;

namespace BRIDETOR.InetLib.Common
{
    public class UrlQuery
    //---------------------------
    {
        private NameValueCollection values;

        //-------------
        public UrlQuery()
        {
            values = new NameValueCollection();
        }

        //-------------
        public UrlQuery(string query) : this()
        {
            FromString(query);
        }

        //-------------
        public void Clear()
        {
            values.Clear();
        }

        //-------------
        public bool ContainsKey(string name)
        {
            // The search compares names with exact case. NameValueCollection itself merges names
            // that differ only in case, so "A=1&a=2" is stored under "A" and ContainsKey("a") is
            // false.
            for (int i = 0; i < values.Count; i++)
            {
                if (values.GetKey(i) == name)
                {
                    return true;
                }
            }

            return false;
        }

        //-------------
        public string GetValue(string name)
        {
            for (int i = 0; i < values.Count; i++)
            {
                if (values.GetKey(i) == name)
                {
                    // Get(i) joins all values added under one name with commas, so after parsing
                    // "a=1&a=2" this returns "1,2".
                    return values.Get(i);
                }
            }

            return null;
        }

        //-------------
        public void Add(string name, string value)
        {
            if (value == null)
            {
                // Null is stored as an empty string, so GetValue returns "" for a name added this
                // way and keeps null for names that are absent.
                value = string.Empty;
            }

            values.Add(name, value);
        }

        //-------------
        public void FromString(string query)
        {
            // A new collection is made first, so earlier pairs are discarded even when the input
            // is empty.
            values = new NameValueCollection();

            if (query.Length == 0)
            {
                return;
            }
            if (query[0] == '?')
            {
                query = query.Remove(0, 1);
            }

            // Example: "?x=1&flag&y=a=b" gives x="1" and y="a=b", because the split limit of 2
            // keeps later '=' in the value. "flag" has no '=' and is dropped, as are the empty
            // pieces from "&&".
            string[] tuples = query.Split(new char[] { '&' });
            foreach (string s in tuples)
            {
                string[] tuple = s.Split(new char[] { '=' }, 2);
                if (tuple.Length >= 2)
                {
                    Add(tuple[0], tuple[1]);
                }
            }
        }

        //-------------
        public override string ToString()
        {
            return ToString(values);
        }

        public static string ToString(NameValueCollection nvc)
        {
            // An '&' goes before every pair but the first, so pairs x=1 and y=2 give "x=1&y=2",
            // and an empty collection gives "".
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < nvc.Count; i++)
            {
                if (sb.Length > 0)
                {
                    sb.Append("&");
                }
                sb.Append(string.Format("{0}={1}", nvc.GetKey(i), nvc.Get(i)));
            }

            return sb.ToString();
        }
    }
}
