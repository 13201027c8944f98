/*
 * Installs or removes a plugin for Revit and AutoCAD without user interaction, choosing which by
 * the Action value when the form loads. Installing rewrites existing Revit add-in manifests so
 * they point at year-specific DLLs next to the installer, then adds a certificate to two
 * LocalMachine certificate stores, then registers an ARX loader entry under the current user's
 * AutoCAD registry keys. Uninstalling deletes the manifests, removes the same certificate from
 * both stores and deletes the registry entry. Both paths derive the install folder from this
 * assembly's own location, so the installer must stay inside that folder tree.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using Autodesk.RevitAddIns;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using System.Linq;
namespace InstallGLSKM
{
    public partial class Form1 : Form
    {

        public Form1()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Revit manifests and the certificate are handled before the AutoCAD registry step, so an
        /// exception there, such as a missing certificate file, stops the handler before the
        /// registry is touched.
        /// </summary>
        private void button_Install_Click(object sender, EventArgs e)
        {
            InstallRevit();//dll 加载程序

            string strCommonAppDatadir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The ARX path is written into the registry as given; its existence is not checked
            // here.
            string strArxPath = strCommonAppDatadir + "\\Autodesk\\ApplicationPlugins\\RevitKM.bundle\\Contents\\Windows\\CAD2010~2012_x64\\fff.arx";
            InstallAcad2010to2012("GLSKM", strArxPath);//把插件加载到acad.exe中
        }

        /// <summary>
        /// Uninstall follows the same order as install: Revit manifests and certificate first, then
        /// the AutoCAD registry entry.
        /// </summary>
        private void button_UnInstall_Click(object sender, EventArgs e)
        {
            UnInstallRevit();//dll 加载程序

            UnInstallAcad2010to2012("GLSKM");//反加载插件到acad.exe中

        }
        
        /// <summary>
        /// 加载Revit用户app
        /// </summary>
        private void InstallRevit()
        {
            //RevitKM.dll
            string appDllName = "RevitKM.dll"; //视你具体的项目而定
            //1BrirodorRevitKM.addin
            string addName = "1BrirodorRevitKM.addin";

            // Only years whose flag is true are processed: 2014 to 2017 are on and 2011 to 2013
            // are off.
            bool is2011Install = false;
            bool is2012Install = false;
            bool is2013Install = false;
            bool is2014Install = true;
            bool is2015Install = true;
            bool is2016Install = true;
            bool is2017Install = true;

            // The target folder is the parent of the folder holding this executable. For example,
            // an executable at C:\X\Start\Setup.exe gives C:\X, so DLLs resolve to
            // C:\X\2014\RevitKM.dll and the certificate to C:\X\Start\BRIRODORCert.cer.
            string appPath = Assembly.GetAssembly(this.GetType()).Location;
            string installTargetPath = Path.GetDirectoryName(appPath);
            installTargetPath = Directory.GetParent(installTargetPath).FullName;

            // These two variables are shared by every year block, and each block overwrites them
            // before use.
            RevitAddInManifest revitAddInManifest = null;
            IList<RevitAddInApplication> applications = null;
            string strCommonAppDatadir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            if (is2011Install)
            {
                revitAddInManifest = AddInManifestUtility.GetRevitAddInManifest(strCommonAppDatadir + "\\Autodesk\\Revit\\Addins\\2011\\" + addName);
                applications = revitAddInManifest.AddInApplications;
                foreach (RevitAddInApplication application in applications) application.Assembly = installTargetPath + "\\2011\\" + appDllName;
                revitAddInManifest.Save();            
            }

            if (is2012Install)
            {
                revitAddInManifest = AddInManifestUtility.GetRevitAddInManifest(strCommonAppDatadir + "\\Autodesk\\Revit\\Addins\\2012\\" + addName);
                applications = revitAddInManifest.AddInApplications;
                foreach (RevitAddInApplication application in applications) application.Assembly = installTargetPath + "\\2012\\" + appDllName;
                revitAddInManifest.Save();            
            }

            if (is2013Install)
            {
                revitAddInManifest = AddInManifestUtility.GetRevitAddInManifest(strCommonAppDatadir + "\\Autodesk\\Revit\\Addins\\2013\\" + addName);
                applications = revitAddInManifest.AddInApplications;
                foreach (RevitAddInApplication application in applications) application.Assembly = installTargetPath + "\\2013\\" + appDllName;
                revitAddInManifest.Save();
            }

            //Install 2014~2017
            if (is2014Install)
            {
                // The manifest is only updated if it already exists. The installer never creates
                // it, and a missing year is skipped silently.
                string fileName = strCommonAppDatadir + "\\Autodesk\\Revit\\Addins\\2014\\" + addName;

                if (System.IO.File.Exists(fileName))
                {
                    revitAddInManifest = AddInManifestUtility.GetRevitAddInManifest(fileName);
                    applications = revitAddInManifest.AddInApplications;
                    // Every application entry in the manifest is pointed at the same year-specific
                    // DLL, and Save then writes the manifest back to its file.
                    foreach (RevitAddInApplication application in applications)
                        application.Assembly = installTargetPath + "\\2014\\" + appDllName;
                    revitAddInManifest.Save();
                }

            }

            if (is2015Install)
            {
                string fileName = strCommonAppDatadir + "\\Autodesk\\Revit\\Addins\\2015\\" + addName;

                if (System.IO.File.Exists(fileName))
                {
                    revitAddInManifest = AddInManifestUtility.GetRevitAddInManifest(fileName);
                    applications = revitAddInManifest.AddInApplications;
                    foreach (RevitAddInApplication application in applications)
                        application.Assembly = installTargetPath + "\\2015\\" + appDllName;
                    revitAddInManifest.Save();
                }

            }

            if (is2016Install)
            {
                string fileName = strCommonAppDatadir + "\\Autodesk\\Revit\\Addins\\2016\\" + addName;

                if (System.IO.File.Exists(fileName))
                {
                    revitAddInManifest = AddInManifestUtility.GetRevitAddInManifest(fileName);
                    applications = revitAddInManifest.AddInApplications;
                    foreach (RevitAddInApplication application in applications)
                        application.Assembly = installTargetPath + "\\2016\\" + appDllName;
                    revitAddInManifest.Save();
                }

            }

            if (is2017Install)
            {
                string fileName = strCommonAppDatadir + "\\Autodesk\\Revit\\Addins\\2017\\" + addName;

                if (System.IO.File.Exists(fileName))
                {
                    revitAddInManifest = AddInManifestUtility.GetRevitAddInManifest(fileName);
                    applications = revitAddInManifest.AddInApplications;
                    foreach (RevitAddInApplication application in applications)
                        application.Assembly = installTargetPath + "\\2017\\" + appDllName;
                    revitAddInManifest.Save();
                }

            }


            // Certificate registration runs once after the year blocks, however many manifests
            // were found.
            RegisterCertification(installTargetPath);
        }


        /// <summary>
        /// 安装证书
        /// </summary>
        /// <param name="installTargetPath"></param>
        public void RegisterCertification(string installTargetPath)
        {
            // The certificate is loaded from the Start subfolder, and a missing or unreadable file
            // throws here.
            X509Certificate2 cer = new X509Certificate2(installTargetPath + "\\Start\\BRIRODORCert.cer");

            // LocalMachine stores are opened read-write, which normally needs administrator
            // rights. The same certificate goes into the AuthRoot store and then into
            // TrustedPublisher.
            X509Store rootStore = new X509Store(StoreName.AuthRoot, StoreLocation.LocalMachine);
            rootStore.Open(OpenFlags.ReadWrite);
            rootStore.Add(cer);
            rootStore.Close();

            X509Store store = new X509Store(StoreName.TrustedPublisher, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            store.Add(cer);
            store.Close();

        }


        /// <summary>
        /// 以注册表为途径加载插件到acad.exe中
        /// </summary>
        /// <param name="strApplicationName"></param>
        /// <param name="strArxPath"></param>
        private void InstallAcad2010to2012(string strApplicationName, string strArxPath)
        {
            // The AutoCAD key under HKEY_CURRENT_USER is opened read-only just to enumerate
            // versions. If it is absent, nothing is registered.
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Autodesk\AutoCAD", false);
            if (regKey != null)
            {
                foreach (string keyName in regKey.GetSubKeyNames())
                {
                    // Only version keys named R18.0, R18.1 or R18.2 are handled, compared
                    // case-insensitively.
                    if (keyName.Equals("R18.0", StringComparison.OrdinalIgnoreCase) || keyName.Equals("R18.1", StringComparison.OrdinalIgnoreCase) || keyName.Equals("R18.2", StringComparison.OrdinalIgnoreCase))
                    {
                        Microsoft.Win32.RegistryKey regForProductKey = regKey.OpenSubKey(keyName, false);
                        if (regForProductKey != null)
                        {
                            foreach (string ownerKey in regForProductKey.GetSubKeyNames())
                            {
                                // Every child of a matched version key is opened writable, because
                                // an Applications subkey may need to be created under it.
                                Microsoft.Win32.RegistryKey secondRegKey = regForProductKey.OpenSubKey(ownerKey, true);
                                if (secondRegKey != null)
                                {
                                    Microsoft.Win32.RegistryKey loaderKey = secondRegKey.OpenSubKey("Applications", true);
                                    if (loaderKey == null)
                                        loaderKey = secondRegKey.CreateSubKey("Applications");
                                    if (loaderKey != null)
                                    {
                                        // CreateSubKey opens the key if it already exists, so
                                        // running install again overwrites the three values
                                        // instead of failing.
                                        Microsoft.Win32.RegistryKey appKey = loaderKey.CreateSubKey(strApplicationName);
                                        if (appKey != null)
                                        {
                                            appKey.SetValue("DESCRIPTION", "星河快模", Microsoft.Win32.RegistryValueKind.String);
                                            appKey.SetValue("LOADCTRLS", 2, Microsoft.Win32.RegistryValueKind.DWord);
                                            appKey.SetValue("LOADER", strArxPath, Microsoft.Win32.RegistryValueKind.String);
                                            appKey.Close();
                                        }
                                        loaderKey.Close();
                                    }
                                    secondRegKey.Close();
                                }
                            }
                            regForProductKey.Close();
                        }
                    }
                }
                regKey.Close();
            }
        }

        /// <summary>
        /// Removal covers only years 2014 to 2017. It deletes the whole manifest file rather than
        /// restoring the Assembly path.
        /// </summary>
        private void UnInstallRevit()
        {
            string strCommonAppDatadir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            for (int year = 2014; year <= 2017; year++)
            {
                // This file name must match addName in InstallRevit, or the manifest is left
                // behind.
                string fileName = strCommonAppDatadir + "\\Autodesk\\Revit\\Addins\\" + year + "\\1BrirodorRevitKM.addin";
                if (System.IO.File.Exists(fileName))
                    System.IO.File.Delete(fileName);
            }

            // The folder is derived the same way as in InstallRevit, so the same certificate file
            // is found.
            string installTargetPath = Directory.GetParent(Path.GetDirectoryName(Assembly.GetAssembly(this.GetType()).Location)).FullName;
            UnRegisterCertification(installTargetPath);
        }

        /// <summary>
        /// 卸载证书：从安装时加入的两个证书存储中移除
        /// </summary>
        /// <param name="installTargetPath"></param>
        public void UnRegisterCertification(string installTargetPath)
        {
            // Removal matches on the certificate read from the same file, so that file must still
            // exist at uninstall time.
            X509Certificate2 cer = new X509Certificate2(installTargetPath + "\\Start\\BRIRODORCert.cer");

            X509Store rootStore = new X509Store(StoreName.AuthRoot, StoreLocation.LocalMachine);
            rootStore.Open(OpenFlags.ReadWrite);
            rootStore.Remove(cer);
            rootStore.Close();

            X509Store store = new X509Store(StoreName.TrustedPublisher, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            store.Remove(cer);
            store.Close();
        }


        /// <summary>
        /// 从注册表中移除加载到acad.exe中的插件
        /// </summary>
        /// <param name="strApplicationName"></param>
        private void UnInstallAcad2010to2012(string strApplicationName)
        {
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Autodesk\AutoCAD", false);
            if (regKey != null)
            {
                foreach (string keyName in regKey.GetSubKeyNames())
                {
                    if (keyName.Equals("R18.0", StringComparison.OrdinalIgnoreCase) || keyName.Equals("R18.1", StringComparison.OrdinalIgnoreCase) || keyName.Equals("R18.2", StringComparison.OrdinalIgnoreCase))
                    {
                        Microsoft.Win32.RegistryKey regForProductKey = regKey.OpenSubKey(keyName, false);
                        if (regForProductKey != null)
                        {
                            foreach (string ownerKeyName in regForProductKey.GetSubKeyNames())
                            {
                                // The Applications subkey is opened directly by relative path, so
                                // owner keys without it return null and are skipped.
                                string registryKeyString = ownerKeyName + "\\Applications";
                                Microsoft.Win32.RegistryKey regForOwnerKey = regForProductKey.OpenSubKey(registryKeyString, true);
                                if (regForOwnerKey != null)
                                {
                                    List<string> applicationNameList = regForOwnerKey.GetSubKeyNames().ToList();
                                    // The search confirms the entry exists before deleting it,
                                    // because DeleteSubKeyTree throws when the named subkey is
                                    // missing.
                                    int index = applicationNameList.FindIndex(str => str.Equals(strApplicationName, StringComparison.OrdinalIgnoreCase));

                                    if (index != -1)
                                    {
                                        regForOwnerKey.DeleteSubKeyTree(strApplicationName);
                                    }

                                    regForOwnerKey.Close();
                                }
                            }
                            regForProductKey.Close();
                        }
                    }
                }
                regKey.Close();
            }
        }

        /// <summary>
        /// The form is hidden and does its work in Load. Action must be set before the form loads:
        /// 1 runs install, and any other value, including the default 0, runs uninstall.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            this.Visible = false;

            if (Action == 1)
            {
                this.button_Install_Click(sender,e);
            }
            else
            {
                this.button_UnInstall_Click(sender,e);
            }

            // Closing the form right after the chosen action means the window is never shown to
            // the user.
            this.Close();
        }


    }
}
