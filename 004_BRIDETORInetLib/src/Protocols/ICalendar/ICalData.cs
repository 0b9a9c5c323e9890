/*
 * Builds iCalendar text in a string builder. Each property becomes a line of name, parameters,
 * colon and value, folded at 74 characters and ended with CRLF, while nested components are
 * appended as their finished text. Static helpers escape text and format dates, times and
 * durations for those values.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BRIDETOR.InetLib.Protocols.ICalendar
{
	internal class ICalData
	{
		const string CRLF = "\r\n";
		/// <summary>
		/// A folded continuation starts on a new line with a tab, which readers join back onto the
		/// previous line.
		/// </summary>
		const string foldedLineSep = "\r\n\t";

		StringBuilder data;

		public ICalData()
		{
			data = new StringBuilder();
		}

		public string Data {
			get { return data.ToString(); }
		}

		public void DefineObjectBegin(string objName) {
			AddProperty("BEGIN", objName);
		}
		public void DefineObjectEnd(string objName) {
			AddProperty("END", objName);
		}

		public void AddProperty(string name, DateTime value, bool utc) {
			AddProperty(name, FormatDateTime(value, utc));
		}
		public void AddProperty(string name, string value) {
			AddProperty(name, value, null);
		}
		/// <summary>
		/// Produces name + parameter text + ":" + value; for example, ("SEQUENCE", "0") with no
		/// list gives SEQUENCE:0 followed by CRLF.
		/// </summary>
		public void AddProperty(string name, string value, ICalDPList paramList) {
			string strDPList = string.Empty;
			if (paramList != null) {
				strDPList = paramList.ToString();
			}
			AddLine(string.Format("{0}{2}:{1}", name, value, strDPList));
		}
		/// <summary>
		/// Splits the line into chunks of 74 characters joined by the fold separator. A
		/// 160-character line becomes 74, 74 and 12 characters on three physical lines. Length is
		/// counted in string characters, not encoded bytes.
		/// </summary>
		private void AddLine(string val) {
			StringBuilder strVal = new StringBuilder();
			bool isFirst = true;
			while (val.Length > 0)
			{
				string str = string.Empty;
				if (val.Length > 74)
				{
					str = val.Substring(0, 74);
					val = val.Remove(0, 74);
				}
				else
				{
					str = val;
					val = string.Empty;
				}
				if (str.Length > 0)
				{
					if (!isFirst)
					{
						strVal.Append(foldedLineSep);
					}
					strVal.Append(str);
					isFirst = false;
				}
			}
			AppendData(string.Format("{0}{1}", strVal.ToString(), CRLF));
		}

		/// <summary>
		/// The component's text already has its own CRLF endings, so it is appended directly and
		/// not passed through AddLine.
		/// </summary>
		public void AddComponent(BaseComponent component) {
			AppendData(component.GetContent());
		}

		public void AppendData(string strData) {
			data.Append(strData);
		}

		/// <summary>
		/// Backslashes are escaped first so the backslashes added by later steps are not doubled.
		/// CRLF is cut down to LF before LF becomes the two characters \n, so "a;b\r\nc" turns into
		/// a\;b\nc. Because Replace is called on val, a null value throws.
		/// </summary>
		public static string FormatText(string val) {
			val = val.Replace("\\", "\\\\");
			val = val.Replace(CRLF, "\n");
			val = val.Replace("\n", "\\n");
			val = val.Replace(";", "\\;");
			val = val.Replace(",", "\\,");
			return val;
		}
		/// <summary>
		/// Gives yyyyMMddTHHmmss, with Z appended only when utc is true; the DateTime itself is
		/// never converted.
		/// </summary>
		public static string FormatDateTime(DateTime val, bool utc) {
			return string.Format("{0}T{1}", FormatDate(val), FormatTime(val, utc));
		}
		public static string FormatDate(DateTime val) {
			return string.Format("{0:yyyyMMdd}", val);
		}
		public static string FormatTime(DateTime val, bool utc) {
			return string.Format("{0:HHmmss}{1}", val, utc ? "Z" : "");
		}
		/// <summary>
		/// The sign comes only from the negative flag, since the &gt;0 checks ignore negative
		/// components. Milliseconds are dropped. Examples: 15 minutes gives PT15M, 2h 0m 30s gives
		/// PT2H0M30S, zero gives PT0S, and exactly one day gives P1DT0S because the time part falls
		/// into the else branch.
		/// </summary>
		public static string FormatDuration(TimeSpan dur, bool negative) {
			StringBuilder strVal = new StringBuilder();
			if (negative) {
				strVal.Append("-");
			}
			strVal.Append("P");
			if (dur.Days > 0) {
				strVal.Append(string.Format("{0}D", dur.Days));
			}
			if (dur.Hours > 0 || dur.Minutes > 0 || dur.Seconds > 0) {
				strVal.Append("T");
				if (dur.Hours > 0) {
					strVal.Append(string.Format("{0}H", dur.Hours));
				}
				if (dur.Minutes > 0 || (dur.Hours > 0 && dur.Seconds > 0)) {
					strVal.Append(string.Format("{0}M", dur.Minutes));
				}
				if (dur.Seconds > 0) {
					strVal.Append(string.Format("{0}S", dur.Seconds));
				}
			} else {
				strVal.Append("T0S");
			}
			return strVal.ToString();
		}
	}
}
