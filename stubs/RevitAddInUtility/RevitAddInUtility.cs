// Stand-in for Autodesk.RevitAddIns, Revit's add-in manifest utility, which can't be had here. It
// reads a .addin manifest file (its RevitAddIns/AddIn elements of Type="Application", with their
// Assembly) and writes the changes back to the same file on Save. Only the members that
// InstallGLSKM calls are here.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.RevitAddIns
{
    public static class AddInManifestUtility
    {
        public static RevitAddInManifest GetRevitAddInManifest(string manifestFile)
        {
            return new RevitAddInManifest(manifestFile);
        }
    }

    public class RevitAddInManifest
    {
        private readonly string path;
        private readonly XDocument document;

        internal RevitAddInManifest(string path)
        {
            this.path = path;
            using (Stream stream = File.OpenRead(path))
                document = XDocument.Load(stream);
            AddInApplications = AddIns("Application").Select(e => new RevitAddInApplication(e)).ToList();
        }

        public IList<RevitAddInApplication> AddInApplications { get; }

        public void Save()
        {
            using (Stream stream = File.Create(path))
                document.Save(stream);
        }

        private IEnumerable<XElement> AddIns(string type)
        {
            return document.Root.Elements("AddIn").Where(e => (string)e.Attribute("Type") == type);
        }
    }

    public abstract class RevitAddInItem
    {
        private readonly XElement element;

        internal RevitAddInItem(XElement element) { this.element = element; }

        public string Assembly
        {
            get { return (string)element.Element("Assembly"); }
            set { element.SetElementValue("Assembly", value); }
        }
    }

    public class RevitAddInApplication : RevitAddInItem
    {
        internal RevitAddInApplication(XElement element) : base(element) { }
    }
}
