/*
 * Collects one property's parameters in the order they are added and writes them as one string to
 * put after the property name. An empty list writes as an empty string.
 */
using System.Collections.Generic;
using System.Text;

namespace BRIDETOR.InetLib.Protocols.ICalendar
{
	/// <summary>
	/// Parameters of one property, written in order as ";NAME=value" each.
	/// </summary>
	internal class ICalDPList
	{
		List<ICalDataParam> paramList;

		public ICalDPList()
		{
			paramList = new List<ICalDataParam>();
		}

		public void Add(string name, string value) {
			ICalDataParam dp = new ICalDataParam();
			dp.name = name;
			dp.value = value;
			// Duplicate names are kept, and each one is written again.
			paramList.Add(dp);
		}

		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			foreach (ICalDataParam dp in paramList) {
				// Each parameter is preceded by ";", so the string can be joined directly after
				// the property name.
				sb.Append(";");
				sb.Append(dp.ToString());
			}
			return sb.ToString();
		}
	}
}
