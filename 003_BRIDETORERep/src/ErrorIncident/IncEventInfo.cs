/*
 * Describes one incident: when it happened (local time at construction, or the saved time after
 * Load), its type, the module it occurred in, and the errors it carries. Errors come from
 * SaveError calls or from Load, and GetSubSystem maps the incident type to the subsystem it
 * belongs to. Save writes the time as invariant text and the type as an integer so that Load can
 * parse them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Globalization;

namespace BRIDETOR.ERep.ErrorIncident
{
  public class IncEventInfo
  {
    DateTime time;
    IncidentType incType;
    string modulePath;
    string moduleFName;
    List<ErrorDescriptor> errorList;

    public IncEventInfo()
    {
      time = DateTime.Now;
      modulePath = String.Empty;
      moduleFName = String.Empty;
      errorList = new List<ErrorDescriptor>();
    }

    public DateTime Time
    {
			get { return time; }
    }

    public IncidentType IncType
    {
      get { return incType; }
      set { incType = value; }
    }

    public string ModulePath
    {
      get { return modulePath; }
    }

    public string ModuleFName
    {
      get { return moduleFName; }
    }

    /// <summary>
    /// For "C:\app\tool.exe", SetModule stores "C:\app" and "tool.exe", and this returns "tool".
    /// </summary>
    public string Module
    {
			get { return Path.GetFileNameWithoutExtension(moduleFName); }
    }

    public List<ErrorDescriptor> ErrorList
    {
			get { return errorList; }
    }

    /// <summary>
    /// On an empty list a new blank descriptor is returned without being added, so callers get an
    /// object either way; after SaveError(Exception) the first entry is the innermost exception.
    /// </summary>
    public ErrorDescriptor FirstError
    {
      get 
			{
				if (errorList.Count == 0)
					return new ErrorDescriptor();

				return errorList[0];
			}
    }

    public void SetModule(string fullModulePath)
    {
      modulePath = Path.GetDirectoryName(fullModulePath);
      moduleFName = Path.GetFileName(fullModulePath);
    }

    public void SaveError(ErrorDescriptor error)
    {
			errorList.Add(error);
    }

		/// <summary>
		/// Walks the inner-exception chain inserting each at index 0, so an outer A wrapping B
		/// leaves [B, A] ahead of any errors already listed.
		/// </summary>
		public void SaveError(Exception exc)
		{
			if (exc == null)
				return;

			do
			{
				ErrorDescriptor error = new ErrorDescriptor();
				error.InitManagedException(exc);
				errorList.Insert(0, error);

				exc = exc.InnerException;

			} while (exc != null);
		}

		/// <summary>
		/// Native and managed exceptions, and any type not listed, map to the application
		/// subsystem.
		/// </summary>
		public SubSystemType GetSubSystem()
		{
			switch (incType)
			{
				case IncidentType.itNativeException:
				case IncidentType.itManagedException:
				default:
					return SubSystemType.ssApplication;

				case IncidentType.itOLEDBError:
					return SubSystemType.ssDBInterface;

				case IncidentType.itHumanMacroError:
					return SubSystemType.ssMacro;
			}
		}

    public void Save(XmlWriter writer)
    {
      // The invariant general format keeps whole seconds only, so fractions of a second are lost
      // on reload.
      writer.WriteElementString("time",
        time.ToString(DateTimeFormatInfo.InvariantInfo));
      
			writer.WriteElementString("type", ((int)incType).ToString());
      
			if (!String.IsNullOrEmpty(modulePath))
        writer.WriteElementString("modulepath", modulePath);

      if (!String.IsNullOrEmpty(moduleFName))
        writer.WriteElementString("modulename", moduleFName);

      if (errorList.Count > 0)
      {
				foreach (ErrorDescriptor error in errorList)
				{
					writer.WriteStartElement("error");
						error.Save(writer);
					writer.WriteEndElement();
				}
      }
    }

    public void Load(XmlNodeList nodes)
    {
			// The error list is replaced, not appended to; other fields keep their values when
			// their element is missing.
			errorList.Clear();

      foreach (XmlNode iiNode in nodes)
      {
				if (iiNode.NodeType == XmlNodeType.Element)
        {
					switch (iiNode.Name)
          {
            case "time":
							time = DateTime.Parse(iiNode.InnerXml, DateTimeFormatInfo.InvariantInfo);
							break;
						case "type":
							incType = (IncidentType)int.Parse(iiNode.InnerXml);
							break;
						case "modulepath":
							modulePath = iiNode.InnerText;
							break;
						case "modulename":
							moduleFName = iiNode.InnerText;
							break;
						case "error":
							ErrorDescriptor errorDsc = new ErrorDescriptor();
							errorDsc.Load(iiNode.ChildNodes);
							errorList.Add(errorDsc);
							break;
          }
        }
      }
    }
  }
}
