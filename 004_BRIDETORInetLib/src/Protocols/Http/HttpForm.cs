/*
 * Holds form fields as name/value pairs and renders them as an "a=1&b=2" body through
 * UrlQuery.ToString, with no encoding. AddField appends under a name and SetField replaces, while
 * InitFrom and Merge copy another form's fields.
 */
using System.Collections.Specialized;
using BRIDETOR.InetLib.Common;

namespace BRIDETOR.InetLib.Protocols.Http
{
    public class HttpForm
    //--------------------
    {
        private NameValueCollection formVals;

        //-------------
        public HttpForm()
        {
            formVals = new NameValueCollection();
        }

        //-------------
        public bool HasData
        {
            get { return (formVals.Count > 0); }
        }

        //-------------
        public void ClearAll()
        {
            formVals.Clear();
        }

        public void InitFrom(HttpForm other)
        {
            ClearAll();
            Merge(other);
        }

        public void Merge(HttpForm other)
        {
            // Copying uses SetField, so other's value replaces a field here with the same name.
            // Several values under one name in other arrive as one comma-joined value.
            for (int i = 0; i < other.formVals.Count; i++)
            {
                SetField(other.formVals.GetKey(i), other.formVals.Get(i));
            }
        }

        //-------------
        public void AddField(string fieldName, string fieldValue)
        {
            // A second AddField for the same name joins the values, so "a"="1" followed by "a"="2"
            // renders as "a=1,2".
            formVals.Add(fieldName, fieldValue);
        }

        //-------------
        public void SetField(string fieldName, string fieldValue)
        {
            formVals[fieldName] = fieldValue;
        }

        //-------------
        public string GetData()
        {
            return UrlQuery.ToString(formVals);
        }
    }
}
