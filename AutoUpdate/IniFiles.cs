/*
 * Reads and writes keys of one INI file through the Win32 private profile functions, with the file
 * path fixed at construction.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace AutoUpdate
{
  public class IniFiles
  {
    public string path;

    [DllImport("kernel32")]
    private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

    [DllImport("kernel32")]
    private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

    public IniFiles(string INIPath)
    {
      this.path = INIPath;
    }

    public void IniWritevalue(string Section, string Key, string value)
    {
      IniFiles.WritePrivateProfileString(Section, Key, value, this.path);
    }

    /// <summary>
    /// A missing key returns an empty string. The 255-character buffer includes the terminator, so
    /// longer values come back cut to 254 characters.
    /// </summary>
    public string IniReadvalue(string Section, string Key)
    {
      StringBuilder retVal = new StringBuilder(byte.MaxValue);
      IniFiles.GetPrivateProfileString(Section, Key, "", retVal, byte.MaxValue, this.path);
      return retVal.ToString();
    }
  }
}
