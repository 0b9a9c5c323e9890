/*
 * Sends an incident to a web service and, as a fallback, hands it to the mail client. Report
 * serializes the incident to XML bytes, posts them, parses the pipe-separated reply into
 * respParams and copies the returned id into GlobalId; each failed step ends in a distinct
 * ReportResult. CreateEMail opens a MAPI session, attaches the saved incident file and sends it.
 * When any of those steps throws, it shows the user the file path and the address instead.
 */
using System;

using System.IO;
using System.Windows.Forms;
using System.Collections.Specialized;

using BRIDETOR.InetLib.Protocols.Mapi;
using BRIDETOR.InetLib.Protocols.Http;

using BRIDETOR.ERep.Common;
using BRIDETOR.ERep.ErrorIncident;

namespace BRIDETOR.ERep.Process
{
  public class IncidentReporting
  {
    private const string sdReportUrl = "https://servicedesk.example/Pub/Ifc/ReportIncident.aspx";
    private const string erepEmail = "incidents@servicedesk.example";

    /// <summary>
    /// Shared by ParseResponse, which rebuilds it on each call, and GetRespParam, so it holds the
    /// reply of the latest parse.
    /// </summary>
    private NameValueCollection respParams;

    /// <summary>
    /// Vrati ID ulozeneho incidentu
    /// </summary>
    public ReportResult Report(Incident inc)
    {
      if (ERepConfig.IsReportingDisabled())
      {
        return ReportResult.rrReportingDisabled;
      }

      HttpClient cli = new HttpClient();
      cli.Url.FromString(ERepConfig.GetReportUrl(sdReportUrl));
      cli.Method = HttpClientMethod.hrmPost;
      cli.RequestData = GetIncidentData(inc);

      HttpClientResult httpRes = cli.Read();
      if (httpRes != HttpClientResult.hcrOK)
      {
        return ReportResult.rrErrorPosting;
      }

      if (!ParseResponse(cli.ResponseData))
      {
        return ReportResult.rrInvalidResponse;
      }

      string serviceRes = GetRespParam("RES");
      if (serviceRes != "INCIDENT_ACCEPTED")
      {
        return ReportResult.rrInvalidResponse;
      }

      string globalIdStr = GetRespParam("INCIDENT_ID");
      if (String.IsNullOrEmpty(globalIdStr))
      {
        return ReportResult.rrInvalidResponse;
      }

      // A non-numeric id makes Int32.Parse throw here, so Report then ends in an exception rather
      // than a ReportResult.
      inc.GlobalId = Int32.Parse(globalIdStr);
      return ReportResult.rrOk;
    }

    private byte[] GetIncidentData(Incident inc)
    {
      MemoryStream strm = new MemoryStream();
      inc.Save(strm);
      // Save leaves the stream open and positioned at its end, so it is rewound before its whole
      // length is read into the array.
      strm.Seek(0, SeekOrigin.Begin);

      BinaryReader reader = new BinaryReader(strm);
      return reader.ReadBytes((int)strm.Length);
    }

    private bool ParseResponse(string responseData)
    {
      respParams = new NameValueCollection();
      
      // The reply "H|RES=INCIDENT_ACCEPTED|INCIDENT_ID=42" splits into a header H, which is
      // compared with a fixed string, and two entries. Keys are uppercased, so lookups use upper
      // case. A piece with no "=" or with more than one rejects the whole reply.
      string[] lines = responseData.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
      if (lines.Length == 0)
        return false;

      if (lines[0] != "BRIDETOR ServiceDesk Web Interface")
        return false;

      for (int i = 1; i < lines.Length; i++)
      {
        string line = lines[i];
        string[] entry = line.Split(new char[] { '=' });
        if (entry.Length != 2)
          return false;

        // Add keeps duplicates and the indexer joins them with commas, so a repeated RES no longer
        // equals INCIDENT_ACCEPTED.
        respParams.Add(entry[0].ToUpper(), entry[1]);
      }

      return true;
    }

    private string GetRespParam(string name)
    {
      return respParams[name];
    }

    /// <summary>
    /// Vytvori emailovu spravu a prilozi k nej reportovany incident
    /// </summary>
    public void CreateEMail(IWin32Window owner, Incident inc)
    {
      try
      {
        MapiWrapper mapi = new MapiWrapper();

        IntPtr hWndOwner = IntPtr.Zero;
        if(owner != null)
          hWndOwner = owner.Handle;

        mapi.Logon(hWndOwner);
        try
        {
          mapi.AddRecip(erepEmail, erepEmail, false);

          string txtHead = String.Format("ERep Incident [{0}]", inc.GetIncidentId());
          string txtBody = "Technické informácie o probléme.";

          mapi.Attach(inc.Filename);
          mapi.Send(txtHead, txtBody);
        }
        finally
        {
          // The MAPI session is closed when attaching or sending fails too.
          mapi.Logoff();
        }
      }
      catch
      {
        string msg = String.Format("Systému sa nepodarilo vytvoriť e-mailovú správu automaticky. Odošlite prosím súbor\n\n{0}\n\nna adresu [{1}].",
          inc.Filename, erepEmail);
        MessageBox.Show(owner, msg, "Hlásenie o probléme", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
  }
}
