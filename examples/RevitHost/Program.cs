// Example host: does Revit's part for the add-ins in this repository and no more. It reads the
// .addin manifest it is given, loads the add-in assembly, builds the sample project below in the
// Revit stand-in's document, starts the manifest's applications, runs the command named on the
// command line through IExternalCommand.Execute, shuts the applications down, and prints the
// result, the message and what the command added to the document.
//   mono RevitHost.exe <manifest.addin> [<command's FullClassName>]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            Document doc = SampleProject.Build();
            int before = doc.Elements.Count;
            string message;
            Result result = Run(args[0], args.Length > 1 ? args[1] : null, doc, out message);
            if (args.Length > 1)
            {
                Console.WriteLine("Result: " + result);
                Console.WriteLine("Message: " + message);
                foreach (Element e in doc.Elements.Skip(before))
                    Console.WriteLine(Describe(e));
            }
            return result == Result.Succeeded ? 0 : 1;
        }

        /// <summary>
        /// Loads the manifest's add-ins as Revit does, starts its applications, runs the command
        /// whose FullClassName is given (if any) on the document, then shuts the applications down.
        /// </summary>
        public static Result Run(string manifest, string commandName, Document doc, out string message)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(manifest));
            UIControlledApplication controlled = new UIControlledApplication();
            List<IExternalApplication> applications = new List<IExternalApplication>();
            IExternalCommand command = null;
            foreach (XElement addIn in XDocument.Load(manifest).Root.Elements("AddIn"))
            {
                string assembly = Path.Combine(folder, addIn.Element("Assembly").Value.Replace('\\', '/'));
                object instance = Assembly.LoadFrom(assembly).CreateInstance(addIn.Element("FullClassName").Value);
                if ((string)addIn.Attribute("Type") == "Application")
                {
                    applications.Add((IExternalApplication)instance);
                    Console.WriteLine("OnStartup: " + applications.Last().OnStartup(controlled));
                }
                else if (addIn.Element("FullClassName").Value == commandName)
                    command = (IExternalCommand)instance;
            }
            message = "";
            Result result = command == null ? Result.Succeeded : command.Execute(new ExternalCommandData { Application = new UIApplication(doc) }, ref message, new ElementSet());
            foreach (IExternalApplication application in applications)
                Console.WriteLine("OnShutdown: " + application.OnShutdown(controlled));
            return result;
        }

        static string Describe(Element e)
        {
            if (e is TextNote)
                return "text " + ((TextNote)e).Coord + " " + ((TextNote)e).Text.Replace("\n", "\\n");
            if (e is DetailCurve)
            {
                DetailCurve curve = (DetailCurve)e;
                return "line " + curve.GeometryCurve.GetEndPoint(0) + " - " + curve.GeometryCurve.GetEndPoint(1) + " " + curve.LineStyle.Name;
            }
            if (e is FamilyInstance)
                return "symbol " + ((FamilyInstance)e).Symbol.Name + " " + ((FamilyInstance)e).Point;
            return e.GetType().Name.ToLowerInvariant() + " " + e.Name;
        }
    }

    /// <summary>
    /// A small sample project: two levels; a three-phase board with lighting, socket and
    /// air-conditioning circuits, an SPD and reserves, which also feeds a single-phase emergency
    /// board fitted with an IO module; fire-alarm devices of several kinds on both levels.
    /// </summary>
    public static class SampleProject
    {
        public static Document Build()
        {
            Document doc = new Document();
            Level second = doc.Add(new Level { Name = "2F", Elevation = 13.12 });
            Level first = doc.Add(new Level { Name = "1F", Elevation = 0 });

            FamilyInstance al1 = AddBoard(doc, "照明配电箱", "AL1", ElectricalPhase.ThreePhase, first);
            al1.Parameters.Add(new Parameter("是否加装SPD", ParameterType.YesNo, StorageType.Integer, 1));
            al1.Parameters.Add(new Parameter("单相预留功率(KW)", ParameterType.Number, StorageType.Double, 2.0));
            al1.Parameters.Add(new Parameter("三相预留功率(KW)", ParameterType.Number, StorageType.Double, 5.0));
            AddCircuit(al1, "WL1", "1F照明", 1, 5, 0, 0, 16, "3-#4");
            AddCircuit(al1, "WL2", "1F插座", 1, 0, 8, 0, 20, "3-#4");
            AddCircuit(al1, "WP1", "空调", 3, 20, 20, 20, 32, "5-#6");
            FamilyInstance ale1 = AddBoard(doc, "应急照明箱", "ALE1", ElectricalPhase.SinglePhase, first);
            ale1.Parameters.Add(new Parameter("是否加装IO模块", ParameterType.YesNo, StorageType.Integer, 1));
            ale1.MEPModel.ElectricalSystems.Insert(AddCircuit(al1, "WL3", "ALE1", 1, 0, 0, 3, 10, "3-#4"));
            AddCircuit(ale1, "WE1", "应急照明", 1, 2, 0, 0, 10, "3-#4");

            foreach (string device in new[] { "消防-烟感探测器", "消防-烟感探测器", "消防-手动报警按钮", "消防-声光报警器", "消防-IC模块", "消防-接线箱", "消防-广播" })
                AddDevice(doc, device, first);
            foreach (string device in new[] { "消防-烟温复合探测器", "消防-消火栓启泵按钮", "消防-消防电话", "消防-消防信号隔离器", "消防-手动报警按钮" })
                AddDevice(doc, device, second);
            // A device hosted without a level, placed through its schedule level instead.
            AddDevice(doc, "消防-广播", null).Parameters.Add(new Parameter("明细表标高", ParameterType.Text, StorageType.ElementId, "2F"));
            return doc;
        }

        /// <summary>An instance of the named family (made on first use) in the given category.</summary>
        public static FamilyInstance AddInstance(Document doc, string familyName, BuiltInCategory category, Level level)
        {
            Category cat = doc.Settings.Categories.get_Item(category);
            Family family = doc.Elements.OfType<Family>().FirstOrDefault(f => f.Name == familyName)
                ?? doc.Add(new Family { Name = familyName, Category = cat, FamilyCategory = cat });
            FamilySymbol symbol = doc.Add(new FamilySymbol { Name = familyName, Category = cat, Family = family });
            return doc.Add(new FamilyInstance { Name = familyName, Category = cat, Symbol = symbol, LevelId = level == null ? ElementId.InvalidElementId : level.Id });
        }

        public static FamilyInstance AddDevice(Document doc, string familyName, Level level)
        {
            return AddInstance(doc, familyName, BuiltInCategory.OST_FireAlarmDevices, level);
        }

        public static FamilyInstance AddBoard(Document doc, string familyName, string name, ElectricalPhase phase, Level level)
        {
            FamilyInstance board = AddInstance(doc, familyName, BuiltInCategory.OST_ElectricalEquipment, level);
            board.Name = name;
            board.MEPModel = new ElectricalEquipment { DistributionSystem = new DistributionSysType { ElectricalPhase = phase } };
            return board;
        }

        /// <summary>A circuit that the board supplies; currents in amperes on phases A, B and C.</summary>
        public static ElectricalSystem AddCircuit(FamilyInstance board, string name, string loadName, int poles, double a, double b, double c, double rating, string wireSize)
        {
            ElectricalSystem circuit = new ElectricalSystem
            {
                Name = name, LoadName = loadName, PanelName = board.Name, PolesNumber = poles, Rating = rating,
                ApparentCurrentPhaseA = a, ApparentCurrentPhaseB = b, ApparentCurrentPhaseC = c, ApparentCurrent = Math.Max(a, Math.Max(b, c)),
                WireType = new WireType { Name = "BV-" }, WireSizeString = wireSize,
            };
            board.MEPModel.AssignedElectricalSystems.Insert(circuit);
            board.MEPModel.ElectricalSystems.Insert(circuit);
            return circuit;
        }
    }
}
