/*
 * Reads optional settings from an ERep.config XML file beside the executing assembly and turns
 * them into a reporting on/off flag and a report URL. Each public call reopens and reparses the
 * file through GetValue, so edits take effect on the next call. A missing file, a missing setting
 * or any read error gives the caller's default.
 */
using System;
using System.Xml;
using System.IO;
using System.Reflection;

namespace BRIDETOR.ERep.Common
{
  public static class ERepConfig
  {
    public static bool IsReportingDisabled()
    {
      return GetBoolValue("ReportingDisabled", false);
    }

    public static string GetReportUrl(string defaultUrl)
    {
      return GetValue("ReportUrl", defaultUrl);
    }

    private static bool GetBoolValue(string name, bool defaultValue)
    {
      // The "?" fallback matches no case, so a missing setting reaches the default branch. ToUpper
      // makes the match case-insensitive: "yes" gives true and "maybe" gives defaultValue.
      string val = GetValue(name, "?").ToUpper();

      switch (val)
      {
        case "FALSE":
        case "0":
        case "NO":
          return false;

        case "TRUE":
        case "1":
        case "YES":
          return true;

        default:
          return defaultValue;
      }
    }

    private static string GetValue(string name, string defaultValue)
    {
      try
      {
        // The local path of the CodeBase URI is the assembly's file path.
        string dllPath = new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath;
        string cfgPath = Path.Combine(Path.GetDirectoryName(dllPath), "ERep.config");

        if (!File.Exists(cfgPath))
        {
          return defaultValue;
        }

        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(cfgPath);

        XmlNode valueNode = doc.SelectSingleNode(String.Format("//configuration/setting[@name='{0}']", name));
        if (valueNode == null)
        {
          return defaultValue;
        }

        return valueNode.InnerText;
      }
      catch
      {
        return defaultValue;
      }
    }
  }
}
