using System;
using System.Xml;

namespace BRIDETOR.ERep.ErrorIncident
{
	// Informace o aplikaci (mohou se lisit pro ruzne aplikace)
	public class IncAppInfo
	{
		private ApplicationType appType;      // typ aplikace
		private string version;           // verze
		private string userName;          // uzivatel
		/// <summary>
		/// Uptimes use -1 as "not defined"; Save skips that value, so a missing element loads back
		/// as -1.
		/// </summary>
		private long appUptime;           // nepovinne, doba behu aplikace (-1 = nedefinovano)
		private long userUptime;          // nepovinne, doba prace uzivatele (-1 = nedefinovano)
		private string clientId;          // identifikace klienta

		public IncAppInfo()
		{
			version = String.Empty;
			userName = String.Empty;
			appUptime = -1;
			userUptime = -1;
			clientId = String.Empty;
		}

		// *****************************************************
		// propeties:

		public ApplicationType AppType
		{
			get { return appType; }
			set { appType = value; }
		}

		public string Version
		{
			get { return version; }
			set { version = value; }
		}

		public string UserName
		{
			get { return userName; }
			set { userName = value; }
		}

		public long AppUptime
		{
			get { return appUptime; }
			set { appUptime = value; }
		}

		public long UserUptime
		{
			get { return userUptime; }
			set { userUptime = value; }
		}

		public string ClientId
		{
			get { return clientId; }
			set { clientId = value; }
		}


		// *****************************************************
		// vrati jmeno aplikace podle jejiho typu
		public string GetAppName()
		{
			return GetAppName(appType);
		}

		// vrati aplikacni jmeno predaneho typu aplikace
		public static string GetAppName(ApplicationType at)
		{
			switch (at)
			{
				case ApplicationType.atHuman:
					return "Human";
				case ApplicationType.atEHuman:
					return "eHuman";
				case ApplicationType.atServiceDesk:
					return "ServiceDesk";
				case ApplicationType.atBiometricCom:
					return "BiometricCom";
				default:
					// Any value outside the four known types, including the default 0, gives an
					// empty name.
					return "";
			}
		}

		// *****************************************************
		// serializace a deserializace:
		public void Save(XmlWriter writer)
		{
			// typ aplikace se uklada vzdy,
			// ostatni hodnoty jen pokud jsou naplnene (dany node muze v xml chybet)
			writer.WriteElementString("apptype", ((int) appType).ToString());
			// Empty and null strings are both left out, and Load keeps String.Empty for absent
			// elements, so null does not survive a save and load.
			if (!String.IsNullOrEmpty(version))
				writer.WriteElementString("version", version);
			if (!String.IsNullOrEmpty(userName))
				writer.WriteElementString("username", userName);
			if (appUptime != -1)
				writer.WriteElementString("appuptime", appUptime.ToString());
			if (userUptime != -1)
				writer.WriteElementString("useruptime", userUptime.ToString());
			if (!String.IsNullOrEmpty(clientId))
				writer.WriteElementString("clientid", clientId);
		}

		// nacte hodnoty z predanych xml uzlu
		public void Load(XmlNodeList nodes)
		{
			foreach (XmlNode node in nodes)
			{
				// Whitespace and comment nodes are skipped; unknown element names fall through the
				// switch and are ignored.
				if (node.NodeType != XmlNodeType.Element)
					continue;

				switch (node.Name)
				{
					case "apptype":
						// A non-numeric value throws FormatException; a number outside the enum is
						// cast without a check.
						appType = (ApplicationType) int.Parse(node.InnerXml);
						break;

					case "version":
						version = node.InnerText;
						break;

					case "username":
						userName = node.InnerText;
						break;

					case "appuptime":
						// Parse with the current culture, matching ToString in Save on the same
						// machine.
						appUptime = long.Parse(node.InnerXml);
						break;

					case "useruptime":
						userUptime = long.Parse(node.InnerXml);
						break;

					case "clientid":
						clientId = node.InnerText;
						break;
				}
			}
		}

	}
}
