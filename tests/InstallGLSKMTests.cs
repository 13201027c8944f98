/*
 * Runs the installer's entry point in-process and checks what it leaves on the machine: Revit
 * add-in manifests under the common application data folder, AutoCAD profile keys in the current
 * user's registry, and a certificate in two local-machine stores. Main with the argument "1"
 * installs, and Main with no argument uninstalls. Each test seeds manifests or registry keys
 * first. Dispose then deletes the whole Autodesk folder and key and removes the certificate, but
 * first refuses to touch a machine that had either the folder or the key before the test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class InstallGLSKMTests : IDisposable
    {
        /// <summary>
        /// The installer is looked for in 003_InstallGLSKM under Support.Root, and the certificate
        /// file is read from its Start folder.
        /// </summary>
        static readonly string InstallFolder = Path.Combine(Support.Root, "003_InstallGLSKM");
        /// <summary>
        /// The machine-wide Revit Addins folder, whose year subfolders each hold one manifest.
        /// </summary>
        static readonly string Addins = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Autodesk", "Revit", "Addins");
        const string AutoCad = @"SOFTWARE\Autodesk\AutoCAD";
        static readonly X509Certificate2 Certificate = new X509Certificate2(Path.Combine(InstallFolder, "Start", "BRIRODORCert.cer"));

        /// <summary>Runs InstallGLSKM.exe's Main, from the folder it is installed in.</summary>
        static void Main(params string[] args)
        {
            // args is wrapped in an object array because Invoke spreads that array over the entry
            // point's parameters, and Main takes the whole string array as its one parameter.
            Assembly.LoadFrom(Path.Combine(InstallFolder, "bin", "InstallGLSKM.exe")).EntryPoint.Invoke(null, new object[] { args });
        }

        static string Manifest(int year)
        {
            // Example: 2015 gives Addins\2015\1BrirodorRevitKM.addin.
            return Path.Combine(Addins, year.ToString(), "1BrirodorRevitKM.addin");
        }

        static void WriteManifest(int year)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Manifest(year)));
            // Seeds a manifest whose one Application add-in points at a bare RevitKM.dll, so a
            // rewritten Assembly shows that the installer changed it.
            File.WriteAllText(Manifest(year), "<RevitAddIns><AddIn Type=\"Application\"><Assembly>RevitKM.dll</Assembly><FullClassName>RevitKM.App</FullClassName></AddIn></RevitAddIns>");
        }

        static bool InStore(StoreName name)
        {
            X509Store store = new X509Store(name, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            // Matched by thumbprint, so only this certificate counts, whatever else the store
            // holds.
            bool found = store.Certificates.Find(X509FindType.FindByThumbprint, Certificate.Thumbprint, false).Count > 0;
            store.Close();
            return found;
        }

        /// <summary>
        /// Two levels above Addins is the Autodesk folder under common application data, which
        /// Dispose deletes whole.
        /// </summary>
        static readonly string Autodesk = Path.GetFullPath(Path.Combine(Addins, "..", ".."));
        /// <summary>
        /// Both flags are taken when the instance is built, which xUnit does once per test, so they
        /// show the machine's state before that test ran.
        /// </summary>
        readonly bool hadAutodesk = Directory.Exists(Autodesk);
        readonly bool hadAutodeskKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Autodesk") != null;

        /// <summary>Removes what the test made: Autodesk's folder and key, and the certificate.</summary>
        public void Dispose()
        {
            // Fails before any delete, so a machine that already had the folder or key is left as
            // it was.
            Assert.False(hadAutodesk || hadAutodeskKey, "This machine already holds Autodesk's folder or key: left as it is.");
            Directory.Delete(Autodesk, true);
            // With false, a key that is already gone raises no error.
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Autodesk", false);
            foreach (StoreName name in new[] { StoreName.AuthRoot, StoreName.TrustedPublisher })
            {
                X509Store store = new X509Store(name, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadWrite);
                store.Remove(Certificate);
                store.Close();
            }
        }

        [Fact]
        public void InstallPointsRevitAndAutoCadAtTheInstallFolder()
        {
            // Only 2015 has a manifest. Three AutoCAD profiles exist: R18.0 without an
            // Applications key, R18.2 with one, and R19.0.
            WriteManifest(2015);
            Registry.CurrentUser.CreateSubKey(AutoCad + @"\R18.0\ACAD-8001:804").Close();
            Registry.CurrentUser.CreateSubKey(AutoCad + @"\R18.2\ACAD-A001:804\Applications").Close();
            Registry.CurrentUser.CreateSubKey(AutoCad + @"\R19.0\ACAD-B001:804").Close();

            Main("1");

            // The 2015 manifest's Assembly now points into the install folder's 2015 subfolder.
            XmlAssert(Manifest(2015), InstallFolder + "\\2015\\RevitKM.dll");
            // No manifest is created for a year that had none.
            Assert.False(File.Exists(Manifest(2014)));
            Assert.True(InStore(StoreName.AuthRoot));
            Assert.True(InStore(StoreName.TrustedPublisher));
            // Both R18 profiles get a GLSKM application key; the installer creates Applications
            // under R18.0, where it was missing.
            foreach (string profile in new[] { @"\R18.0\ACAD-8001:804", @"\R18.2\ACAD-A001:804" })
            {
                using (RegistryKey app = Registry.CurrentUser.OpenSubKey(AutoCad + profile + @"\Applications\GLSKM"))
                {
                    Assert.Equal("星河快模", app.GetValue("DESCRIPTION"));
                    // LOADCTRLS must come back as the integer 2; a string value would not be
                    // equal.
                    Assert.Equal(2, app.GetValue("LOADCTRLS"));
                    Assert.EndsWith(@"RevitKM.bundle\Contents\Windows\CAD2010~2012_x64\fff.arx", (string)app.GetValue("LOADER"));
                }
            }
            // The R19.0 profile still has no Applications key.
            Assert.Null(Registry.CurrentUser.OpenSubKey(AutoCad + @"\R19.0\ACAD-B001:804\Applications"));
        }

        static void XmlAssert(string manifest, string assembly)
        {
            Assert.Equal(assembly, (string)System.Xml.Linq.XDocument.Load(manifest).Root.Element("AddIn").Element("Assembly"));
        }

        [Fact]
        public void UninstallRemovesTheManifestsTheAutoCadLoaderAndTheCertificate()
        {
            // Two years of manifests, plus one R18.1 profile holding the GLSKM key beside an
            // unrelated one.
            WriteManifest(2014);
            WriteManifest(2017);
            Registry.CurrentUser.CreateSubKey(AutoCad + @"\R18.1\ACAD-9001:804\Applications\GLSKM").Close();
            Registry.CurrentUser.CreateSubKey(AutoCad + @"\R18.1\ACAD-9001:804\Applications\Other").Close();

            // Installs first so the certificate is in the stores, then uninstalls with no
            // argument.
            Main("1");
            Main();

            Assert.False(InStore(StoreName.AuthRoot));
            Assert.False(InStore(StoreName.TrustedPublisher));

            Assert.False(File.Exists(Manifest(2014)));
            Assert.False(File.Exists(Manifest(2017)));
            // Only the unrelated key survives; names are lower-cased before comparing because
            // registry key names ignore case.
            using (RegistryKey apps = Registry.CurrentUser.OpenSubKey(AutoCad + @"\R18.1\ACAD-9001:804\Applications"))
                Assert.Equal(new[] { "other" }, apps.GetSubKeyNames().Select(n => n.ToLowerInvariant()));
        }
    }
}
