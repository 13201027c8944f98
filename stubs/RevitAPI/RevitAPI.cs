// Stand-in for Revit's API (RevitAPI.dll and RevitAPIUI.dll). Revit is a CAD host that can't be had
// here: this assembly holds only the Autodesk.Revit.* types and members that the add-ins in this
// repository call, written from those callers, so that their commands run. Its document draws
// nothing: it keeps the elements that a command creates, for a host or a test to read back.
// Members marked "Stand-in only" are not Revit's: they let a host build a sample project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }
    public enum RegenerationOption { Manual }
    public enum JournalingMode { NoCommandData, UsingCommandData }

    /// <summary>
    /// The mode or option is ignored here; Revit's attributes keep it, and Revit reads it before it
    /// runs the command.
    /// </summary>
    public class TransactionAttribute : Attribute { public TransactionAttribute(TransactionMode mode) { } }
    public class RegenerationAttribute : Attribute { public RegenerationAttribute(RegenerationOption option) { } }
    public class JournalingAttribute : Attribute { public JournalingAttribute(JournalingMode mode) { } }
}

namespace Autodesk.Revit.UI
{
    using Autodesk.Revit.DB;

    public enum Result { Succeeded, Failed, Cancelled }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class UIControlledApplication { }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class UIApplication
    {
        /// <summary>Stand-in only: an application whose active document is the given one.</summary>
        public UIApplication(Document document) { ActiveUIDocument = new UIDocument(document); }
        public UIDocument ActiveUIDocument { get; }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection { }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class MechanicalSystem : Autodesk.Revit.DB.Element { }
}

namespace Autodesk.Revit.DB.Electrical
{
    using Autodesk.Revit.DB;

    public enum ElectricalPhase { SinglePhase, ThreePhase }

    public class DistributionSysType : Element
    {
        public ElectricalPhase ElectricalPhase { get; set; }
    }

    public class ElectricalEquipment : MEPModel
    {
        public DistributionSysType DistributionSystem { get; set; }
    }

    public class ElectricalSystemSet : IEnumerable
    {
        private readonly List<ElectricalSystem> systems = new List<ElectricalSystem>();
        public int Size { get { return systems.Count; } }
        /// <summary>Stand-in only.</summary>
        public void Insert(ElectricalSystem system) { systems.Add(system); }
        public IEnumerator GetEnumerator() { return systems.GetEnumerator(); }
    }

    public class WireType : Element { }

    public class ElectricalSystem : Element
    {
        public string LoadName { get; set; }
        public int PolesNumber { get; set; }
        public double ApparentCurrent { get; set; }
        public double ApparentCurrentPhaseA { get; set; }
        public double ApparentCurrentPhaseB { get; set; }
        public double ApparentCurrentPhaseC { get; set; }
        public double Rating { get; set; }
        public string PanelName { get; set; }
        public WireType WireType { get; set; }
        public string WireSizeString { get; set; }
    }

    public class Wire : Element
    {
        public ConnectorManager ConnectorManager { get; set; }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    /// <summary>Creates elements in its document and records what each was asked for.</summary>
    public class ItemFactoryBase
    {
        private readonly Autodesk.Revit.DB.Document document;

        internal ItemFactoryBase(Autodesk.Revit.DB.Document document) { this.document = document; }

        /// <summary>
        /// Only origin and text are kept here: the view, direction vectors, width and alignment are
        /// ignored, whereas Revit places the note in that view with them.
        /// </summary>
        public TextNote NewTextNote(View view, XYZ origin, XYZ baseVec, XYZ upVec, double lineWidth, TextAlignFlags textAlign, string text)
        {
            return document.Add(new TextNote { Coord = origin, Text = text });
        }

        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
            // The view is ignored, and LineStyle stays null until the caller sets it; Revit gives
            // a new detail curve a default line style.
            return document.Add(new DetailCurve { GeometryCurve = geometryCurve });
        }

        public FamilyInstance NewFamilyInstance(XYZ origin, FamilySymbol symbol, View specView)
        {
            if (!symbol.IsActive)
                throw new InvalidOperationException("The symbol is not active.");
            return document.Add(new FamilyInstance { Symbol = symbol, Point = origin, Name = symbol.Name, Category = symbol.Category });
        }
    }

    public class Document : ItemFactoryBase
    {
        internal Document(Autodesk.Revit.DB.Document document) : base(document) { }
    }

    public class FamilyItemFactory : ItemFactoryBase
    {
        internal FamilyItemFactory(Autodesk.Revit.DB.Document document) : base(document) { }
    }
}

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory { OST_Lines, OST_DetailComponents, OST_ElectricalEquipment, OST_FireAlarmDevices }
    public enum DisplayUnitType { DUT_DECIMAL_FEET, DUT_DECIMAL_INCHES, DUT_METERS, DUT_CENTIMETERS, DUT_MILLIMETERS }
    public enum UnitType { UT_Length }
    public enum ParameterType { Text, Number, YesNo }
    public enum StorageType { None, Integer, Double, String, ElementId }
    public enum GraphicsStyleType { Projection, Cut }
    public enum ConnectorType { End, Curve, Physical }

    [Flags]
    public enum TextAlignFlags { TEF_ALIGN_TOP = 1, TEF_ALIGN_MIDDLE = 2, TEF_ALIGN_BOTTOM = 4, TEF_ALIGN_LEFT = 8, TEF_ALIGN_CENTER = 16, TEF_ALIGN_RIGHT = 32 }

    public class FormatOptions
    {
        public DisplayUnitType DisplayUnits { get; set; }
    }

    public class Units
    {
        private readonly FormatOptions length = new FormatOptions { DisplayUnits = DisplayUnitType.DUT_MILLIMETERS };
        /// <summary>
        /// Every document reports millimetres here, whatever unit type is asked for; Revit returns
        /// the project's own format options.
        /// </summary>
        public FormatOptions GetFormatOptions(UnitType unitType) { return length; }
    }

    public static class UnitUtils
    {
        /// <summary>Revit's internal length unit is the decimal foot.</summary>
        public static double ConvertToInternalUnits(double value, DisplayUnitType displayUnit)
        {
            switch (displayUnit)
            {
                case DisplayUnitType.DUT_DECIMAL_INCHES: return value / 12;
                case DisplayUnitType.DUT_METERS: return value / 0.3048;
                case DisplayUnitType.DUT_CENTIMETERS: return value / 30.48;
                case DisplayUnitType.DUT_MILLIMETERS: return value / 304.8;
                default: return value;
            }
        }
    }

    public class XYZ
    {
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public override string ToString() { return string.Format("({0:0.###}, {1:0.###}, {2:0.###})", X, Y, Z); }
    }

    public abstract class Curve
    {
        protected XYZ[] ends;
        public XYZ GetEndPoint(int index) { return ends[index]; }
    }

    public class Line : Curve
    {
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            // Only exactly equal points are rejected here; Revit also rejects a line shorter than
            // its short-curve tolerance.
            if (endpoint1.X == endpoint2.X && endpoint1.Y == endpoint2.Y && endpoint1.Z == endpoint2.Z)
                throw new ArgumentException("The two points are coincident.");
            return new Line { ends = new[] { endpoint1, endpoint2 } };
        }
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }

    public class ElementId
    {
        public static ElementId InvalidElementId { get; } = new ElementId(-1);
        public ElementId(int id) { IntegerValue = id; }
        public int IntegerValue { get; }
        public override bool Equals(object obj) { return obj is ElementId && ((ElementId)obj).IntegerValue == IntegerValue; }
        public override int GetHashCode() { return IntegerValue; }
        public static bool operator ==(ElementId a, ElementId b) { return Equals(a, b); }
        public static bool operator !=(ElementId a, ElementId b) { return !Equals(a, b); }
    }

    public class Definition
    {
        public string Name { get; set; }
        public ParameterType ParameterType { get; set; }
    }

    public class Parameter
    {
        private readonly object value;

        /// <summary>Stand-in only. A Yes/No value is an int, 1 or 0.</summary>
        public Parameter(string name, ParameterType type, StorageType storage, object value)
        {
            Definition = new Definition { Name = name, ParameterType = type };
            StorageType = storage;
            this.value = value;
        }

        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public string AsValueString() { return Definition.ParameterType == ParameterType.YesNo ? (Convert.ToInt32(value) != 0 ? "是" : "否") : Convert.ToString(value); }
        public string AsString() { return StorageType == StorageType.String ? (string)value : null; }
        public double AsDouble() { return StorageType == StorageType.Double ? Convert.ToDouble(value) : 0; }
    }

    public class Element
    {
        public ElementId Id { get; internal set; }
        public string Name { get; set; }
        public Category Category { get; set; }
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
        public List<Parameter> Parameters { get; } = new List<Parameter>();
    }

    public class ElementSet : IEnumerable
    {
        private readonly List<Element> elements = new List<Element>();
        public int Size { get { return elements.Count; } }
        public bool Insert(Element element)
        {
            if (elements.Contains(element)) return false;
            elements.Add(element);
            return true;
        }
        public IEnumerator GetEnumerator() { return elements.GetEnumerator(); }
    }

    public class View : Element { }

    public class Level : Element
    {
        public double Elevation { get; set; }
    }

    public class TextNote : Element
    {
        public string Text { get; set; }
        public XYZ Coord { get; set; }
    }

    public class DetailCurve : Element
    {
        public Curve GeometryCurve { get; set; }
        public Element LineStyle { get; set; }
    }

    public class GraphicsStyle : Element { }

    public class Family : Element
    {
        internal readonly HashSet<ElementId> SymbolIds = new HashSet<ElementId>();
        public Category FamilyCategory { get; set; }
        /// <summary>
        /// Only types added by LoadFamily appear here, not a FamilySymbol that merely points at the
        /// family, unlike Revit, which lists every type of the family.
        /// </summary>
        public ISet<ElementId> GetFamilySymbolIds() { return new HashSet<ElementId>(SymbolIds); }
    }

    public class FamilySymbol : Element
    {
        public Family Family { get; set; }
        public bool IsActive { get; private set; }
        public void Activate() { IsActive = true; }
    }

    public class MEPModel
    {
        public Autodesk.Revit.DB.Electrical.ElectricalSystemSet AssignedElectricalSystems { get; } = new Autodesk.Revit.DB.Electrical.ElectricalSystemSet();
        public Autodesk.Revit.DB.Electrical.ElectricalSystemSet ElectricalSystems { get; } = new Autodesk.Revit.DB.Electrical.ElectricalSystemSet();
    }

    public class FamilyInstance : Element
    {
        public FamilySymbol Symbol { get; set; }
        public MEPModel MEPModel { get; set; }
        /// <summary>Stand-in only: where the instance was placed.</summary>
        public XYZ Point { get; set; }
    }

    public class Connector
    {
        public ConnectorSet AllRefs { get; set; }
        public ConnectorType ConnectorType { get; set; }
        public Element Owner { get; set; }
    }

    public class ConnectorSet : IEnumerable
    {
        private readonly List<Connector> connectors = new List<Connector>();
        public IEnumerator GetEnumerator() { return connectors.GetEnumerator(); }
    }

    public class ConnectorManager
    {
        public ConnectorSet Connectors { get; set; }
    }

    public class CategoryNameMap
    {
        private readonly Dictionary<string, Category> map = new Dictionary<string, Category>();
        public bool Contains(string key) { return map.ContainsKey(key); }
        public Category get_Item(string key) { return map[key]; }
        internal void Insert(Category category) { map.Add(category.Name, category); }
        internal void Erase(string key) { map.Remove(key); }
    }

    public class Category
    {
        private GraphicsStyle projection;
        internal BuiltInCategory? BuiltIn;

        internal Category(string name) { Name = name; }
        public string Name { get; }
        public CategoryNameMap SubCategories { get; } = new CategoryNameMap();
        public Color LineColor { get; set; }
        /// <summary>
        /// Does nothing here; Revit sets the category's line weight for that graphics style.
        /// </summary>
        public void SetLineWeight(int lineWeight, GraphicsStyleType graphicsStyleType) { }
        public GraphicsStyle GetGraphicsStyle(GraphicsStyleType graphicsStyleType)
        {
            // The same style is returned for Projection and Cut here, unlike Revit, which keeps
            // one for each.
            return projection ?? (projection = new GraphicsStyle { Name = Name });
        }
    }

    public class Categories
    {
        private readonly Document document;
        private readonly Dictionary<BuiltInCategory, Category> builtIn = new Dictionary<BuiltInCategory, Category>();

        internal Categories(Document document) { this.document = document; }

        public Category get_Item(BuiltInCategory category)
        {
            Category found;
            if (!builtIn.TryGetValue(category, out found))
            {
                // The name is the enum name after OST_, so OST_ElectricalEquipment gives
                // ElectricalEquipment; Revit gives the localized display name instead.
                found = builtIn[category] = new Category(category.ToString().Substring(4)) { BuiltIn = category };
                // Revit's own line styles: a new document's Lines category already holds Thin Lines.
                if (category == BuiltInCategory.OST_Lines)
                    found.SubCategories.Insert(new Category("细线"));
            }
            return found;
        }

        public Category NewSubcategory(Category parentCategory, string name)
        {
            Category subcategory = new Category(name);
            parentCategory.SubCategories.Insert(subcategory);
            document.OnUndo(() => parentCategory.SubCategories.Erase(name));
            return subcategory;
        }
    }

    public class Settings
    {
        internal Settings(Document document) { Categories = new Categories(document); }
        public Categories Categories { get; }
    }

    public class Document
    {
        private readonly List<Element> elements = new List<Element>();
        private readonly List<Action> undo = new List<Action>();
        private readonly Units units = new Units();
        private int nextId = 1;

        public Document()
        {
            Settings = new Settings(this);
            Create = new Autodesk.Revit.Creation.Document(this);
            FamilyCreate = new Autodesk.Revit.Creation.FamilyItemFactory(this);
            ActiveView = Add(new View { Name = "Drafting View" });
        }

        public Settings Settings { get; }
        public Autodesk.Revit.Creation.Document Create { get; }
        public Autodesk.Revit.Creation.FamilyItemFactory FamilyCreate { get; }
        public View ActiveView { get; set; }
        public bool IsFamilyDocument { get; set; }
        public Family OwnerFamily { get; set; }

        public Units GetUnits() { return units; }

        public Element GetElement(ElementId id) { return elements.FirstOrDefault(e => e.Id == id); }

        /// <summary>Stand-in only: the document's elements, in the order they were added.</summary>
        public IList<Element> Elements { get { return elements.AsReadOnly(); } }

        /// <summary>Stand-in only: adds an element to the document and gives it the next id.</summary>
        public T Add<T>(T element) where T : Element
        {
            element.Id = new ElementId(nextId++);
            elements.Add(element);
            OnUndo(() => elements.Remove(element));
            return element;
        }

        /// <summary>
        /// Loads an .rfa file as a detail-component family named after the file, with one type of
        /// the same name. False where the file is missing or the family is already loaded.
        /// </summary>
        public bool LoadFamily(string filename)
        {
            string name = Path.GetFileNameWithoutExtension(filename);
            if (!File.Exists(filename) || elements.OfType<Family>().Any(f => f.Name == name))
                return false;
            Category category = Settings.Categories.get_Item(BuiltInCategory.OST_DetailComponents);
            Family family = Add(new Family { Name = name, Category = category, FamilyCategory = category });
            family.SymbolIds.Add(Add(new FamilySymbol { Name = name, Category = category, Family = family }).Id);
            return true;
        }

        /// <summary>Deletes the element and, for a family, its types; returns every id removed.</summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            Element element = GetElement(elementId);
            if (element == null)
                throw new ArgumentException("The element does not exist in the document.");
            // Only the family's types go with it here; Revit also deletes their placed instances
            // and other dependent elements.
            List<Element> removed = elements.Where(e => e == element || (e is FamilySymbol && ((FamilySymbol)e).Family == element)).ToList();
            foreach (Element e in removed)
            {
                int at = elements.IndexOf(e);
                elements.RemoveAt(at);
                OnUndo(() => elements.Insert(Math.Min(at, elements.Count), e));
            }
            return removed.Select(e => e.Id).ToList();
        }

        internal int UndoMark { get { return undo.Count; } }
        internal void OnUndo(Action action) { undo.Add(action); }
        internal void UndoTo(int mark)
        {
            for (int i = undo.Count - 1; i >= mark; i--)
                undo[i]();
            undo.RemoveRange(mark, undo.Count - mark);
        }
    }

    public class FilteredElementCollector
    {
        private IEnumerable<Element> elements;

        /// <summary>
        /// With no filter, ToElements here returns every element; Revit throws unless a filter has
        /// been applied first.
        /// </summary>
        public FilteredElementCollector(Document document) { elements = document.Elements; }

        public FilteredElementCollector OfClass(Type type)
        {
            elements = elements.Where(type.IsInstanceOfType);
            return this;
        }

        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            elements = elements.Where(e => e.Category != null && e.Category.BuiltIn == category);
            return this;
        }

        public IList<Element> ToElements() { return elements.ToList(); }
    }

    public class Transaction : IDisposable
    {
        private readonly Document document;
        private int mark = -1;

        public Transaction(Document document, string name) { this.document = document; }

        /// <summary>
        /// Start and Commit return nothing here, where Revit returns a TransactionStatus; this
        /// document also takes changes with no transaction open, which Revit refuses by throwing.
        /// </summary>
        public void Start() { mark = document.UndoMark; }
        public void Commit() { mark = -1; }
        /// <summary>Drops all that was created or changed since Start.</summary>
        public void RollBack()
        {
            document.UndoTo(mark);
            mark = -1;
        }
        public void Dispose() { if (mark >= 0) RollBack(); }
    }
}
