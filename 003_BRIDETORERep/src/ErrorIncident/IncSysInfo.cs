/*
 * Captures the OS version, machine name and user name of the current process at construction,
 * while the database system and version are set by the caller. Save omits empty values and the
 * no-database value, and Load overwrites from XML, so a loaded record shows the saved data
 * wherever an element was present and the current machine's values otherwise.
 */
using System;
using System.Xml;

namespace BRIDETOR.ERep.ErrorIncident
{
	public class IncSysInfo
	{
		string osVersion;
		string machineName;
		string userName;
		DatabaseSystem dbSystem;
		string dbVersion;

		public IncSysInfo()
		{
			// Only the numeric version string is kept, not the platform name.
			osVersion = Environment.OSVersion.Version.ToString();

			machineName = Environment.MachineName;
			userName = Environment.UserName;
			dbSystem = DatabaseSystem.dsNoDbSystem;
			dbVersion = String.Empty;
		}

		public string OSVersion
		{
			get { return osVersion; }
		}

		public string MachineName
		{
			get { return machineName; }
		}

		public string UserName
		{
			get { return userName; }
		}

		public DatabaseSystem DbSystem
		{
			get { return dbSystem; }
			set { dbSystem = value; }
		}

		public string DbVersion
		{
			get { return dbVersion; }
			set { dbVersion = value; }
		}

		public void Save(XmlWriter writer)
		{
      if (!String.IsNullOrEmpty(osVersion))
        writer.WriteElementString("osversion", osVersion);

			if (!String.IsNullOrEmpty(machineName))
				writer.WriteElementString("machine", machineName);

			if (!String.IsNullOrEmpty(userName))
				writer.WriteElementString("user", userName);

			// The enum is stored as its integer value and Load casts it back, so reordering
			// DatabaseSystem members changes the meaning of saved files.
			if (dbSystem != DatabaseSystem.dsNoDbSystem)
				writer.WriteElementString("dbsystem", ((int)dbSystem).ToString());

			if (!String.IsNullOrEmpty(dbVersion))
				writer.WriteElementString("dbversion", dbVersion);
		}

		public void Load(XmlNodeList nodes)
		{
			foreach (XmlNode ssiNode in nodes)
			{
				if (ssiNode.NodeType == XmlNodeType.Element)
				{
					switch (ssiNode.Name)
					{
            case "osversion":
              osVersion = ssiNode.InnerText;
              break;
						case "machine":
							machineName = ssiNode.InnerText;
							break;
						case "user":
							userName = ssiNode.InnerText;
							break;
						case "dbsystem":
							dbSystem = (DatabaseSystem)int.Parse(ssiNode.InnerXml);
							break;
						case "dbversion":
							dbVersion = ssiNode.InnerText;
							break;
					}
				}
			}
		}
	}
}
