/*
 * Keeps incident XML files under an ERepStore directory inside an existing directory given by the
 * caller. New holds unsent incidents and Reported holds sent ones. StoreNew gives an incident a
 * random local id and saves it to New as I_<id>.xml. MoveToReported, called after StoreNew, saves
 * it to Reported under the same name and deletes the New file.
 */
using System;
using System.Collections.Generic;

using System.IO;

using BRIDETOR.ERep.ErrorIncident;

namespace BRIDETOR.ERep.Process
{
  public class LocalIncidentStorage
  {
    private const string incFNPrefix = "I_";
    private const string incFNExt = "xml";

    private const string storeRootDir = "ERepStore";
    private const string newSubDir = "New";
    private const string reportedSubDir = "Reported";
    
    private string dirRoot; // root directory

    public LocalIncidentStorage(string sd)
    {
      if (!Directory.Exists(sd)) // otestuj ci adresar existuje
      {
        throw new ApplicationException(String.Format("Incident storage directory [{0}] doesn't exists.", sd));
      }

      dirRoot = Path.Combine(sd, storeRootDir);
      EnsureDir(dirRoot);
      EnsureDir(DirNew);
      EnsureDir(DirReported);
    }

    string DirNew { get { return Path.Combine(dirRoot, newSubDir); } }
    string DirReported { get { return Path.Combine(dirRoot, reportedSubDir); } }

    private void EnsureDir(string path)
    {
      if (!Directory.Exists(path))
      {
        Directory.CreateDirectory(path);
      }
    }

    public void StoreNew(Incident inc)
    {
      // The id comes from the hash of a new GUID's text, so ids follow no order. The absolute
      // value keeps it from being -1, the not-set marker. For example, id 123 gives New\I_123.xml.
      inc.LocalId = ComputeNextIncidentId();
      string path = Path.Combine(DirNew, GetIncidentFilename(inc.LocalId));
      inc.Save(path);
    }

    public void MoveToReported(Incident inc)
    {
      // Saves to Reported, which also changes the incident's Filename to the Reported path, then
      // deletes the New copy, so an incident whose save fails stays in New.
      string newPath = Path.Combine(DirNew, GetIncidentFilename(inc.LocalId));
      string path = Path.Combine(DirReported, GetIncidentFilename(inc.LocalId));
      inc.Save(path);

      if (File.Exists(newPath))
      {
        File.Delete(newPath);
      }
    }

    /// <summary>
    /// Reverses GetIncidentFilename: "I_123.xml" gives 123, while a name without the prefix or with
    /// a non-numeric rest gives -1.
    /// </summary>
    private static int GetIncidentId(string filename)
    {
      string name = Path.GetFileNameWithoutExtension(filename);
      if (!name.StartsWith(incFNPrefix))
        return -1;

      name = name.Remove(0, incFNPrefix.Length);

      int id;
      if (!Int32.TryParse(name, out id))
        return -1;

      return id;
    }

    private int ComputeNextIncidentId()
    {
      string str = Guid.NewGuid().ToString();
      return Math.Abs(str.GetHashCode());
    }

    private static string GetIncidentFilename(int localId)
    {
      return String.Format("{0}{1}.{2}", incFNPrefix, localId, incFNExt);
    }
  }
}
