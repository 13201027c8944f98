/*
 * Reads and writes INI settings through IniAccess across three files under the user profile: a
 * per-user config named after USERNAME, a shared config, and a promotion record file. The static
 * constructor sets all three paths before any member runs. Keys containing "LastRecordTime" go to
 * the promotion record file in Read and in the three-argument Write. The bool overloads choose the
 * shared file. The fileName overloads build a path under the Addins folder on each call, so they
 * never use the stored fields.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;


internal class OTSetting
{
    // Stores the config path string.
    public static string mConfigFilePath;
    // Stores the share config path string.
    public static string mConfigFilePathShare;

    // Stores the promotionRecord path string.
    private static string promotionRecordFile;

    /// <summary>
    /// Rebuilds the per-user path the same way the static constructor does, for example
    /// &lt;profile&gt;\Autodesk\Revit\Addins\&lt;user&gt;_FamilyExplorer.ini. As a side effect it
    /// resets mConfigFilePathShare, but it leaves mConfigFilePath untouched.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetConfigFile()
    {
        string value = "C:\\Users\\calrinix", str = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
        value = System.Environment.GetEnvironmentVariable("USERNAME");
        OTSetting.mConfigFilePathShare = str + "\\Autodesk\\Revit\\Addins\\FamilyExplorer_Share.ini";
        // If USERNAME is unset, the null concatenates as an empty string, and the file name
        // becomes "_FamilyExplorer.ini".
        return str + "\\Autodesk\\Revit\\Addins\\" + value + "_FamilyExplorer.ini";
    }

    // Initializes the static configuration file paths.
    static OTSetting()
    {
        string value = "C:\\Users\\calrinix", str = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
        value = System.Environment.GetEnvironmentVariable("USERNAME");
        OTSetting.mConfigFilePathShare = str + "\\Autodesk\\Revit\\Addins\\FamilyExplorer_Share.ini";
        OTSetting.mConfigFilePath = str + "\\Autodesk\\Revit\\Addins\\" + value + "_FamilyExplorer.ini";
        // The promotion record lives under "autodesk\Additional Modules", which is outside the
        // Addins folder that holds the two config files.
        OTSetting.promotionRecordFile = str + "\\autodesk\\Additional Modules\\PromotionRecord.ini";
    }
    // Writes string into a section.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Write(string lpAppName, string lpKeyName, string lpString)
    {
        // This is a substring test, so any key containing "LastRecordTime" matches, for example
        // "UserLastRecordTime". Such keys are written to the promotion file and then also to the
        // per-user file, because there is no else branch.
        if (lpKeyName.Contains("LastRecordTime"))
        {
            IniAccess.WritePrivateProfileString(lpAppName, lpKeyName, lpString, OTSetting.promotionRecordFile);
        }
        IniAccess.WritePrivateProfileString(lpAppName, lpKeyName, lpString, OTSetting.mConfigFilePath);
    }
    // Writes string into a section.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Write(string lpAppName, string lpKeyName, string lpString, string fielName)
    {
        // The path comes from the profile folder on each call, so reassigning mConfigFilePath has
        // no effect here.
        IniAccess.WritePrivateProfileString(lpAppName, lpKeyName, lpString, System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + "\\Autodesk\\Revit\\Addins\\" + fielName);
    }

    // Writes string into a section.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Write(string lpAppName, string lpKeyName, string lpString, bool share)
    {
        // The per-user file is always written. When share is true, the same key is also written to
        // the shared file, which keeps the two files in step for that key.
        IniAccess.WritePrivateProfileString(lpAppName, lpKeyName, lpString, OTSetting.mConfigFilePath);
        if (share)
        {
            IniAccess.WritePrivateProfileString(lpAppName, lpKeyName, lpString, OTSetting.mConfigFilePathShare);
        }
    }
    // Read string from a section.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string Read(string lpAppName, string lpKeyName, string lpDefault, int nSize)
    {
        // This uses the same routing as Write: keys containing "LastRecordTime" are read only from
        // the promotion file, and the per-user copy is never consulted.
        if (lpKeyName.Contains("LastRecordTime"))
        {
            // nSize serves as both the buffer capacity and the size given to Win32. Longer values
            // are cut to nSize minus one characters, and lpDefault is returned when the key is
            // absent.
            StringBuilder pString = new StringBuilder(nSize);
            IniAccess.GetPrivateProfileString(lpAppName, lpKeyName, lpDefault, pString, nSize, OTSetting.promotionRecordFile);
            return pString.ToString();
        }
        StringBuilder pString_ = new StringBuilder(nSize);
        IniAccess.GetPrivateProfileString(lpAppName, lpKeyName, lpDefault, pString_, nSize, OTSetting.mConfigFilePath);
        return pString_.ToString();
    }
    // Read string from a section.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string Read(string lpAppName, string lpKeyName, string lpDefault, int nSize, string fileName)
    {
        StringBuilder pString = new StringBuilder(nSize);
        IniAccess.GetPrivateProfileString(lpAppName, lpKeyName, lpDefault, pString, nSize, System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + "\\Autodesk\\Revit\\Addins\\" + fileName);
        return pString.ToString();
    }
    // Read string from a section.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string Read(string lpAppName, string lpKeyName, string lpDefault, int nSize, bool share)
    {
        // The share flag selects exactly one file. A key missing from the shared file yields
        // lpDefault; there is no fallback to the per-user file.
        if (!share)
        {
            StringBuilder pString = new StringBuilder(nSize);
            IniAccess.GetPrivateProfileString(lpAppName, lpKeyName, lpDefault, pString, nSize, OTSetting.mConfigFilePath);
            return pString.ToString();
        }
        StringBuilder pString_ = new StringBuilder(nSize);
        IniAccess.GetPrivateProfileString(lpAppName, lpKeyName, lpDefault, pString_, nSize, OTSetting.mConfigFilePathShare);
        return pString_.ToString();
    }

    // Writes string into a section.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void WritePrompt(string lpAppName, string lpKeyName, string lpString)
    {
        // This always targets the promotion record file, whatever the key name, unlike Write,
        // which routes by key.
        IniAccess.WritePrivateProfileString(lpAppName, lpKeyName, lpString, OTSetting.promotionRecordFile);
    }
    // Read string from a section.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string ReadPrompt(string lpAppName, string lpKeyName, string lpDefault, int nSize)
    {
        // This reads only the promotion record file, so it sees the same values as Read for
        // "LastRecordTime" keys.
        StringBuilder temp = new StringBuilder(nSize);
        IniAccess.GetPrivateProfileString(lpAppName, lpKeyName, lpDefault, temp, nSize, OTSetting.promotionRecordFile);
        return temp.ToString();
    }
}
