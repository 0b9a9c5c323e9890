/*
 * Holds an absolute URL as separate parts that can be edited one by one and joins them again in
 * ToString. The Uri property and both parsing paths go through System.Uri, so the parts read from
 * a string are the ones Uri reports. The query is kept in a UrlQuery that is replaced on each
 * parse.
 */
using System;

namespace BRIDETOR.InetLib.Common
{
    /// <summary>
    /// An absolute URL kept in parts: scheme, host (with its port, if any), path and query.
    /// </summary>
    public class Url
    //---------------------------
    {
        private string scheme;
        private string host;
        private string path;
        private UrlQuery query;

        //-------------
        public Url()
        {
            scheme = Uri.UriSchemeHttp;
            host = string.Empty;
            path = "/";
            query = new UrlQuery();
        }

        //-------------
        public Url(Uri uri) : this()
        {
            FromUri(uri);
        }

        //-------------
        public string Scheme
        {
            get { return scheme; }
            set { scheme = value; }
        }

        /// <summary>
        /// Host name or address, followed by ":port" when the port is not the scheme's default.
        /// </summary>
        public string Host
        {
            get { return host; }
            set { host = value; }
        }

        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        public UrlQuery Query
        {
            get { return query; }
        }

        public Uri Uri
        {
            // A new Uri is built from ToString on every read, so later edits to the parts show up
            // in it.
            get { return new Uri(ToString()); }
        }

        //-------------
        public void FromString(string url)
        {
            FromUri(new Uri(url));
        }

        //-------------
        private void FromUri(Uri uri)
        {
            scheme = uri.Scheme;
            host = uri.Authority;
            path = uri.AbsolutePath;
            // A new UrlQuery replaces the previous one, so a query object held by a caller is no
            // longer this Url's query after a parse.
            query = new UrlQuery(uri.Query);
        }

        //-------------
        public override string ToString()
        {
            // An empty or relative path is given a leading slash: null becomes "/" and "a/b"
            // becomes "/a/b".
            string p = string.IsNullOrEmpty(path) ? "/" : path;
            if (!p.StartsWith("/"))
            {
                p = "/" + p;
            }

            string q = query.ToString();
            return string.Format("{0}://{1}{2}{3}", scheme, host, p, q.Length > 0 ? "?" + q : string.Empty);
        }
    }
}
