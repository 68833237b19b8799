/*
 * Finds and installs newer files by comparing a local and a server update list in XML.
 * GetUpdateInfo runs first. It reads the server address and Url from the local list, probes the
 * server over TCP, downloads the server list into a per-application Temp folder and loads it, then
 * reports a status string. CheckForUpdate then picks the files to fetch, and UpdateFile later
 * copies the fetched files from the Temp folder into the current directory. After GetUpdateInfo,
 * the public fields give the caller the Url, the Temp folder and the loaded list.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml;

namespace AutoUpdate
{
  public class AppUpdater : IDisposable
  {
    public Hashtable htUpdateFile = new Hashtable();
    private System.ComponentModel.Component component = new System.ComponentModel.Component();
    public XmlFiles updaterXmlFiles;
    public string updateUrl;
    public string tempUpdatePath;
    public string serverXmlFile;
    private string _updaterUrl;
    private bool disposed;
    private IntPtr handle;

    public string UpdaterUrl
    {
      get
      {
        return this._updaterUrl;
      }
      set
      {
        this._updaterUrl = value;
      }
    }

    public AppUpdater()
    {
    }

    [DllImport("Kernel32")]
    private static extern bool CloseHandle(IntPtr handle);

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The finalizer passes false so that the managed component is left alone, and the disposed
    /// flag turns repeat calls into no-ops.
    /// </summary>
    private void Dispose(bool disposing)
    {
      if (!this.disposed)
      {
        if (disposing)
          this.component.Dispose();
        AppUpdater.CloseHandle(this.handle);
        this.handle = IntPtr.Zero;
      }
      this.disposed = true;
    }

    ~AppUpdater()
    {
      this.Dispose(false);
    }

    /// <summary>
    /// Returns -1 when either file is missing. Otherwise returns how many server entries are absent
    /// locally or carry a newer Ver, and puts them in updateFileList under keys 0, 1, 2 and on,
    /// each as string[4] {Name, Ver, path, null}.
    /// </summary>
    public int CheckForUpdate(string serverXmlFile, string localXmlFile, out Hashtable updateFileList)
    {
      int count = 0;
      updateFileList = new Hashtable();
      if (!File.Exists(localXmlFile) || !File.Exists(serverXmlFile))
        return -1;
      XmlFiles serverXml = new XmlFiles(serverXmlFile);
      XmlFiles localXml = new XmlFiles(localXmlFile);
      XmlNodeList serverFiles = serverXml.GetNodeList("AutoUpdater/Files");
      XmlNodeList localFiles = localXml.GetNodeList("AutoUpdater/Files");
      for (int serverIndex = 0; serverIndex < serverFiles.Count; ++serverIndex)
      {
        string[] fileInfo = new string[4];
        string name = serverFiles.Item(serverIndex).Attributes["Name"].Value.Trim();
        string version = serverFiles.Item(serverIndex).Attributes["Ver"].Value.Trim();
        string filePath = serverFiles.Item(serverIndex).Attributes["path"].Value.Trim();
        ArrayList localList = new ArrayList();
        for (int localIndex = 0; localIndex < localFiles.Count; ++localIndex)
        {
          string localName = localFiles.Item(localIndex).Attributes["Name"].Value.Trim();
          string localVersion = localFiles.Item(localIndex).Attributes["Ver"].Value.Trim();
          string localPath = localFiles.Item(localIndex).Attributes["path"].Value.Trim();
          localList.Add(localName);
          localList.Add(localVersion);
          localList.Add(localPath);
        }
        // localList holds flat triples of name, version and path. Example: local A 1.0 and B 2.0
        // give [A, 1.0, pA, B, 2.0, pB]. A server entry B 2.1 finds index 3, reads "2.0" at index
        // 4, and is listed as newer.
        int foundIndex = localList.IndexOf(name);
        if (foundIndex == -1)
        {
          fileInfo[0] = name;
          fileInfo[1] = version;
          fileInfo[2] = filePath;
          updateFileList.Add(count, fileInfo);
          ++count;
        }
        else if (foundIndex > -1 && AppUpdater.IsNewer(version, localList[foundIndex + 1].ToString()))
        {
          fileInfo[0] = name;
          fileInfo[1] = version;
          fileInfo[2] = filePath;
          updateFileList.Add(count, fileInfo);
          ++count;
        }
      }
      return count;
    }

    /// <summary>
    /// Compares numbered versions part by part (1.10 is newer than 1.9); others as text.
    /// </summary>
    private static bool IsNewer(string version, string localVersion)
    {
      Version serverVersion;
      Version currentVersion;
      // Version.TryParse needs two to four numeric parts, so a "5" or "1.0b" on either side falls
      // back to the culture-sensitive text comparison.
      if (Version.TryParse(version, out serverVersion) && Version.TryParse(localVersion, out currentVersion))
        return serverVersion > currentVersion;
      return version.CompareTo(localVersion) > 0;
    }

    /// <summary>
    /// Downloads UpdaterUrl to downpath/UpdateList.xml only when the server reports a positive
    /// Content-Length, and any network or file error gives false. UpdaterUrl must already be set,
    /// as CheckServerConnect does.
    /// </summary>
    public bool DownAutoUpdateFile(string downpath)
    {
      bool result = false;
      if (!Directory.Exists(downpath))
        Directory.CreateDirectory(downpath);
      string localFile = downpath + "/UpdateList.xml";
      try
      {
        using (WebResponse response = WebRequest.Create(this.UpdaterUrl).GetResponse())
        {
          if (response.ContentLength > 0L)
          {
            try
            {
              new WebClient().DownloadFile(this.UpdaterUrl, localFile);
              result = true;
            }
            catch
            {
              result = false;
            }
          }
        }
      }
      catch
      {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Creates each folder along a backslash-separated path, treating the last part as the file
    /// name. Example: C:\tmp\a\b.dll creates C:\, C:\tmp\ and C:\tmp\a\. Nothing happens if the
    /// file already exists.
    /// </summary>
    public void CreateDirtory(string path)
    {
      if (File.Exists(path))
        return;
      string[] parts = path.Split('\\');
      string current = string.Empty;
      for (int index = 0; index < parts.Length - 1; ++index)
      {
        current = current + parts[index].Trim() + "\\";
        if (!Directory.Exists(current))
          Directory.CreateDirectory(current);
      }
    }

    /// <summary>
    /// Status strings: "0" ready, "1" server reachable but list download failed, "2" server
    /// unreachable, "3" downloaded list missing, "4" downloaded list not parseable. The server list
    /// is read only after the connection step returns "0".
    /// </summary>
    public string GetUpdateInfo(string localXmlFile)
    {
      string state = this.CheckServerConnect(localXmlFile);
      if (state == "0")
        return this.ReadServerXmlFile();
      return state;
    }

    private string ReadServerXmlFile()
    {
      string state = "0";
      this.serverXmlFile = this.tempUpdatePath + "\\UpdateList.xml";
      if (!File.Exists(this.serverXmlFile))
      {
        state = "3";
        return state;
      }
      try
      {
        this.updaterXmlFiles = new XmlFiles(this.serverXmlFile);
        return state;
      }
      catch
      {
        state = "4";
        return state;
      }
    }

    /// <summary>
    /// Reads Url, ServerIp, ServerPort and the applicationId from the local list. Any stale
    /// UpdateList.xml in the Temp folder is deleted first, so ReadServerXmlFile cannot load an old
    /// copy after a failed download.
    /// </summary>
    private string CheckServerConnect(string localXmlFile)
    {
      string state = "0";
      this.updaterXmlFiles = new XmlFiles(localXmlFile);
      this.updateUrl = this.updaterXmlFiles.GetNodeValue("//Url");
      this.UpdaterUrl = this.updateUrl + "/UpdateList.xml";
      string serverIp = this.updaterXmlFiles.GetNodeValue("//ServerIp");
      string serverPort = this.updaterXmlFiles.GetNodeValue("//ServerPort");
      if (IsConnect.CheckServerState(serverIp, Convert.ToInt32(serverPort)))
      {
        this.tempUpdatePath = Environment.GetEnvironmentVariable("Temp") + "\\_" + this.updaterXmlFiles.FindNode("//Application").Attributes["applicationId"].Value + "_y_x_m_\\";
        if (File.Exists(this.tempUpdatePath + "UpdateList.xml"))
          File.Delete(this.tempUpdatePath + "UpdateList.xml");
        if (!this.DownAutoUpdateFile(this.tempUpdatePath))
          state = "1";
      }
      else
        state = "2";
      return state;
    }

    /// <summary>
    /// Copies each entry from the flat Temp folder to the current directory plus the entry's path
    /// prefix, joined to the name without a separator, so "plugins\" and "x.dll" give
    /// plugins\x.dll. Entries that resolve outside either folder are skipped. UpdateList.xml is
    /// copied last so the next comparison sees the new versions, and the Temp folder is deleted
    /// only if every copy succeeded.
    /// </summary>
    public bool UpdateFile(Hashtable htUpdateFile, string tempUpdatePath)
    {
      try
      {
        string currentDirectory = Directory.GetCurrentDirectory();
        try
        {
          for (int index = 0; index < htUpdateFile.Count; ++index)
          {
            string[] fileInfo = (string[]) htUpdateFile[index];
            if (!AppUpdater.IsUnderFolder(currentDirectory, currentDirectory + "\\" + fileInfo[2] + fileInfo[0]) || !AppUpdater.IsUnderFolder(currentDirectory, currentDirectory + "\\" + fileInfo[2]) || !AppUpdater.IsUnderFolder(tempUpdatePath, tempUpdatePath + "\\" + fileInfo[0]))
              continue;
            if (!File.Exists(currentDirectory + "\\" + fileInfo[2] + fileInfo[0]))
              Directory.CreateDirectory(currentDirectory + "\\" + fileInfo[2]);
            File.Copy(tempUpdatePath + "\\" + fileInfo[0], currentDirectory + "\\" + fileInfo[2] + fileInfo[0], true);
          }
          File.Copy(tempUpdatePath + "\\UpdateList.xml", currentDirectory + "\\UpdateList.xml", true);
        }
        catch
        {
          return false;
        }
        Directory.Delete(tempUpdatePath, true);
      }
      catch
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// The root gets exactly one trailing separator, so C:\app rejects C:\app2\x. C:\app\..\x.dll
    /// resolves to C:\x.dll and is rejected too. Case is ignored, and any path that GetFullPath
    /// cannot parse counts as outside.
    /// </summary>
    private static bool IsUnderFolder(string folder, string path)
    {
      try
      {
        string root = Path.GetFullPath(folder.Replace('\\', Path.DirectorySeparatorChar)).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
        return Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar)).StartsWith(root, StringComparison.OrdinalIgnoreCase);
      }
      catch
      {
        return false;
      }
    }
  }
}
