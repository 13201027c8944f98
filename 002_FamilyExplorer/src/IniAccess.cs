/*
 * Declares Win32 kernel32 entry points for reading and writing keys in INI files, so OTSetting can
 * persist settings as text.
 */
using System.Runtime.InteropServices;
using System.Text;

internal class IniAccess
{
    /// <summary>
    /// Win32 copies at most size minus one characters into retVal and returns how many it copied.
    /// </summary>
    [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
    public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
    [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
    public static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
}
