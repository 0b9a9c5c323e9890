/*
 * Holds one error incident: its event, application and system parts plus a global and a local id,
 * converted to and from XML whose root element is incident. Save(Stream) writes the ver attribute,
 * the ids, then eventinfo, appinfo and sysinfo, each through the part's own Save. Load(byte[])
 * parses the bytes and fills the same parts through their Load methods. An id of -1 means not set:
 * it is left out of the XML and out of both id strings.
 */
using System;

using System.IO;
using System.Xml;
using System.Text;

namespace BRIDETOR.ERep.ErrorIncident
{
  public class Incident
  {
    private const int incidentVer = 1;

    private string filename;
    private int version;
    private int globalId;
    private int localId;

    private IncEventInfo eventInfo;
    private IncAppInfo appInfo;
    private IncSysInfo sysInfo;

    public Incident()
    {
      filename = String.Empty;
      version = incidentVer;

      globalId = -1;
      localId = -1;

      eventInfo = new IncEventInfo();
      appInfo = new IncAppInfo();
      sysInfo = new IncSysInfo();
    }

    public string Filename
    {
      get { return filename; }
    }

    public int Version
    {
      get { return version; }
    }

    /// <summary>
    /// Unikatny id incidentu pridelovany sluzbou v case podania reportu
    /// </summary>
    public int GlobalId
    {
      get { return globalId; }
      set { globalId = value; }
    }

    /// <summary>
    /// Lokalny id incidentu pridelovany v case jeho vytvorenia
    /// </summary>
    public int LocalId
    {
      get { return localId; }
      set { localId = value; }
    }

    public IncEventInfo EventInfo { get { return eventInfo; } }
    public IncAppInfo AppInfo { get { return appInfo; } }
    public IncSysInfo SysInfo { get { return sysInfo; } }

    #region Ukladanie a nacitanie XML

    /// <summary>
    /// Filename stays String.Empty until this is called, and Save() opens whatever it holds, so an
    /// incident built in memory needs this overload first.
    /// </summary>
    public void Save(string fname)
    {
      filename = fname;
      Save();
    }

    public void Save()
    {
      // FileMode.Create truncates an existing file, so saving again overwrites the previous
      // incident file. The file is closed even when writing fails.
      using (FileStream fs = new FileStream(filename, FileMode.Create))
      {
        Save(fs);
        fs.Flush();
      }
    }

    public void Save(Stream stream)
    {
      XmlWriterSettings xws = new XmlWriterSettings();
      xws.Encoding = Encoding.GetEncoding(1250);
      xws.Indent = true;

      // Closing the writer at the end does not close the stream, because CloseOutput defaults to
      // false. Callers such as GetIncidentData read the stream afterwards.
      XmlWriter w = XmlWriter.Create(stream, xws);
      w.WriteStartDocument();
      w.WriteStartElement("incident");

      w.WriteAttributeString("ver", this.version.ToString());

      if (globalId != -1)
        w.WriteElementString("globalid", globalId.ToString());

      if (localId != -1)
        w.WriteElementString("localid", localId.ToString());

      w.WriteStartElement("eventinfo");
      eventInfo.Save(w);
      w.WriteEndElement();

      w.WriteStartElement("appinfo");
      appInfo.Save(w);
      w.WriteEndElement();

      w.WriteStartElement("sysinfo");
      sysInfo.Save(w);
      w.WriteEndElement();

      w.WriteEndElement();
      w.WriteEndDocument();

      w.Flush();
      w.Close();
    }

    public void Load(byte[] data)
    {
      XmlDocument xml;

      try
      {
        MemoryStream stream = new MemoryStream(data);
        xml = new XmlDocument();
        xml.XmlResolver = null;
        xml.Load(stream);
      }
      catch (Exception ex)
      {
        // Only parse errors are wrapped here. A non-numeric ver attribute or id fails later in
        // Load(XmlDocument) with the Int32.Parse exception itself.
        throw new ApplicationException("Error loading incident XML data", ex);
      }

      Load(xml);
    }

    private void Load(XmlDocument xml)
    {
      bool incidentFound = false;

      foreach (XmlNode child in xml.ChildNodes)
      {
        if (child.NodeType == XmlNodeType.Element && child.Name == "incident")
        {
          incidentFound = true;

          if ((child as XmlElement).HasAttribute("ver"))
          {
            this.version = Int32.Parse((child as XmlElement).GetAttribute("ver"));
          }

          LoadIncident(child.ChildNodes);
        }
      }

      if (!incidentFound)
        throw new ApplicationException("Missing incident node");
    }

    /// <summary>
    /// Children are matched by name, so their order does not matter and unknown elements are
    /// skipped. An absent id element leaves the current value, which is -1 for a new incident.
    /// </summary>
    private void LoadIncident(XmlNodeList nodes)
    {
      foreach (XmlNode node in nodes)
      {
        if (node.NodeType != XmlNodeType.Element)
          continue;

        switch (node.Name)
        {
          case "globalid": 
            globalId = Int32.Parse(node.InnerXml);
            break;

          case "localid": 
            localId = Int32.Parse(node.InnerXml);
            break;

          case "eventinfo": eventInfo.Load(node.ChildNodes); break;
          case "appinfo": appInfo.Load(node.ChildNodes); break;
          case "sysinfo": sysInfo.Load(node.ChildNodes); break;
        }
      }
    }

    #endregion

    /// <summary>
    /// With globalId 12 and localId 7 this gives "GID_12 LID_7". With only globalId 12 it gives
    /// "GID_12 " with a trailing space, and with neither it gives "?".
    /// </summary>
    public string GetIncidentId()
    {
      StringBuilder sb = new StringBuilder();
      if (globalId != -1) sb.Append(String.Format("GID_{0} ", globalId));
      if (localId != -1) sb.Append(String.Format("LID_{0}", localId));
      if (sb.Length == 0) sb.Append("?");

      return sb.ToString();
    }

    public string GetFullIncidentId()
    {
      StringBuilder sb = new StringBuilder();

      // d2 pads the application type number to at least two digits, so 3 gives "ap03"; every field
      // keeps a trailing space.
      sb.Append(String.Format("ap{0:d2} ", (int)this.appInfo.AppType)); // ap08
      sb.Append(String.Format("it{0} ", (int)this.eventInfo.IncType)); // it39

      sb.Append(String.Format("ec{0} ", this.EventInfo.FirstError.ErrorCode)); // ec0xc000071516
      // The address and source line are appended only when the first error has a call stack to
      // take them from.
      if (!this.EventInfo.FirstError.CallStack.IsEmpty)
      {
        sb.Append(String.Format("ip{0} ", this.EventInfo.FirstError.CallStack.FirstFrame.Address)); // ip0x004cfd11
        sb.Append(String.Format("sl{0} ", this.EventInfo.FirstError.CallStack.FirstFrame.SrcLine)); // sl1104
      }

      sb.Append(String.Format("dt{0} ", (int)this.SysInfo.DbSystem)); // dt02
      sb.Append(String.Format("dv{0} ", this.SysInfo.DbVersion)); // dv1320

      return sb.ToString();
    }
  }
}
