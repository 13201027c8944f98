/*
 * Builds a distribution-board system diagram in the active view of a Revit document from text
 * notes, styled detail lines and detail-component legend symbols. Execute reads the length display
 * unit, collects the electrical-equipment family instances, asks for a vertical or horizontal
 * layout, loads the legend families and then, inside one transaction, passes the boards to
 * CreateVerticalSystem or CreateHorizontalSystem. Both layouts place boards left to right and skip
 * a board whose name was already drawn. They sum per-phase power from each assigned circuit's
 * apparent current and feed that total, in watts, to the lookup methods for breaker rating, trunk
 * cable, demand factor and computed current. GetPanelPara supplies board parameters with defaults,
 * GetWire condenses a circuit's wire size text, and CreateFamilyInstance places the legend
 * symbols. Every coordinate is built in the display unit held in dut and converted when placed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Electrical;
using MiraDor.UI;
using System.Linq;


namespace MiraDor.Electrical
{
    /// <summary>
    /// Manual transaction mode lets Execute open, commit or roll back its own Transaction around
    /// the whole drawing run.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    public class CreatePowerSupplySystem : IExternalCommand
    {
        /// <summary>
        /// Length display unit of the document. Execute sets it before any drawing, and every
        /// DrawLine and every Unit.ConvertToAPI call in this class takes it. As a result, all the
        /// hard-coded offsets such as 6, 23 or 80 are read as lengths in whatever unit the project
        /// displays. It falls back to decimal feet when the format options can't be read.
        /// </summary>
        private DisplayUnitType dut;
        /// <summary>
        /// Document being edited. Execute sets it first, because CreateFamilyInstance and both
        /// drawing methods read it directly instead of taking it as a parameter.
        /// </summary>
        private Document m_Doc;

        /// <summary>
        /// Returns Failed with a message when the model has no electrical equipment, and Failed
        /// with no message when the dialog is cancelled. When anything inside the drawing throws,
        /// it returns Failed with the exception text after rolling back. Otherwise it returns
        /// Succeeded. The Result returned by the chosen drawing method is not read here, so the
        /// commit depends only on whether an exception escaped.
        /// </summary>
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData CommandData, ref string message, ElementSet elements)
        {
            UIApplication uiApp = CommandData.Application;
            m_Doc = uiApp.ActiveUIDocument.Document;
            // The family folder is found relative to the add-in assembly: take the assembly's
            // folder, go one level up, then add Family\Electrical. For example, an assembly in
            // root\bin gives root\Family\Electrical.
            var FilePath = System.IO.Path.GetDirectoryName(typeof(CreatePowerSupplySystem).Assembly.Location);
            var RootPath = System.IO.Path.GetDirectoryName(FilePath);
            string FamilyFolderPath = RootPath+"\\Family\\Electrical";
            //get default display unitType
            Autodesk.Revit.DB.UnitType unitType = Autodesk.Revit.DB.UnitType.UT_Length;
            Autodesk.Revit.DB.Units units = m_Doc.GetUnits();
            Autodesk.Revit.DB.FormatOptions formatOpt;
            try
            {
                // Asks the project units for the length format and keeps its display unit. If this
                // throws, dut becomes decimal feet so that later conversions still have a unit to
                // work from.
                formatOpt = units.GetFormatOptions(unitType);
                dut = formatOpt.DisplayUnits;
            }
            catch(System.Exception e)
            {
                dut = DisplayUnitType.DUT_DECIMAL_FEET;
            }

            //在revit项目浏览器中获取配电箱实例
            FilteredElementCollector PanelCollector = new FilteredElementCollector(m_Doc);
            // Keeps only family instances in the electrical equipment category. The drawing
            // methods treat each of these as a distribution board, and they skip any later
            // instance whose name repeats one already drawn.
            PanelCollector.OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_ElectricalEquipment);
            IList<Autodesk.Revit.DB.Element> Panels = PanelCollector.ToElements();

            // ToElements gives a list, so a model without electrical equipment reaches Count 0
            // here. The command then stops before showing the dialog or opening a transaction.
            if (Panels == null || Panels.Count() == 0)
            {
                message = "系统中无配电箱";
                return Result.Failed;
            }
            else
            {
                // The dialog's isVerticalType flag is read only after OK and picks the layout.
                // Cancelling returns Failed without touching the document.
                SelectElectricalSystematicDiagramType frmSelectDiagramType = new SelectElectricalSystematicDiagramType();
                if (frmSelectDiagramType.ShowDialog() == DialogResult.OK)
                {
                    // All loading and drawing for every board happens in this one transaction, so
                    // a single commit or a single rollback covers the whole diagram.
                    using (Transaction trans = new Transaction(m_Doc, "生成电气系统图"))
                    {
                        trans.Start();
                        try
                        {
                            // Symbols are loaded before drawing, because CreateFamilyInstance can
                            // only find families already in the document.
                            m_Doc.LoadFamily(FamilyFolderPath + "\\SPD浪涌保护器图例.rfa");
                            m_Doc.LoadFamily(FamilyFolderPath + "\\SPD浪涌保护器图例-横向.rfa");
                            m_Doc.LoadFamily(FamilyFolderPath + "\\熔断器图例.rfa");
                            m_Doc.LoadFamily(FamilyFolderPath + "\\熔断器图例-横向.rfa");
                            m_Doc.LoadFamily(FamilyFolderPath + "\\微型断路器图例.rfa");
                            m_Doc.LoadFamily(FamilyFolderPath + "\\微型断路器图例-横向.rfa");
                            m_Doc.LoadFamily(FamilyFolderPath + "\\微型漏电保护断路器图例.rfa");
                            m_Doc.LoadFamily(FamilyFolderPath + "\\微型漏电保护断路器图例-横向.rfa");

                            // Only one layout is drawn per run. The two layout methods share
                            // nothing except m_Doc and dut.
                            if (frmSelectDiagramType.isVerticalType)
                            {
                                CreateVerticalSystem(Panels);
                            }
                            else
                            {
                                CreateHorizontalSystem(Panels);
                            }
                            trans.Commit();
                        }
                        catch (Exception e)
                        {
                             // Rolling back removes the loaded families and every note, line and
                             // symbol already placed for earlier boards. The exception text then
                             // becomes the message Revit shows for the failure.
                             trans.RollBack();
                             message = e.Message;
                             return Result.Failed;
                        }
                        return Result.Succeeded;
                    }
                }
                else
                {
                    return Result.Failed;
                }
            }
        }

        /// <summary>
        /// Draws the vertical table for each board, side by side from x = 0. All coordinates are in
        /// display units and are converted with Unit.ConvertToAPI when placed. Every board gets six
        /// rows of height 6, a 23-wide header column, and one column per circuit, reserve or SPD.
        /// </summary>
        private Result CreateVerticalSystem(IList<Autodesk.Revit.DB.Element> PanelElements)
        {
            // CurrentX is the left edge of the current board's table. After each board it grows by
            // the board's width plus a gap of 15. CurrentY stays 0, so every board's table starts
            // on the same baseline.
            double CurrentX = 0;//用于记录当前字符串末尾的位置
            double CurrentY = 0;//用于记录当前字符串末尾的位置
            List<string> PanelNameList = new List<string>();//用于记录画过的配电箱
            foreach (Autodesk.Revit.DB.Element p in PanelElements)//循环绘制每一个配电箱的系统
            {
                FamilyInstance fPanel = p as FamilyInstance;
                // Column count for the board: one per assigned circuit, plus one each for a
                // single-phase reserve, a three-phase reserve and an SPD. It counts down as
                // columns are drawn so that the last divider knows it closes the table, and it is
                // rebuilt later for the widths. For example, 4 circuits, a 2 kW single-phase
                // reserve and an SPD give 6.
                int nElecSysCount = fPanel.MEPModel.AssignedElectricalSystems.Size;
                // GetPanelPara returns the reserve in kW as a number text with one decimal, or 0.0
                // when the parameter is unset. If Double.Parse throws on other text, the exception
                // reaches Execute, which rolls back.
                double fTriPhaseReserved = Double.Parse(GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.TRIPHASE_RESERVED, p));
                double fSinglePhaseReserved = Double.Parse(GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.SINGLE_PHASE_RESERVED, p));

                if (fTriPhaseReserved > 0) nElecSysCount += 1;
                if (fSinglePhaseReserved > 0) nElecSysCount += 1;
                // The SPD flag is a text comparison with 是. When the parameter is absent,
                // GetPanelPara returns 否, which adds no column.
                if (GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.HAS_SPD, p) == "是") nElecSysCount += 1;//加装SPD
                if (fPanel == null)//判断该实例是否为配电箱
                {
                    return Result.Failed;
                }
                //判断该实例是否已画过系统图,根据配电箱编号判断
                bool isBeenDrawn = false;
                // Boards are matched by Name. The first board in collector order is drawn, and
                // later boards with the same name are skipped without moving CurrentX.
                foreach (string pName in PanelNameList)
                {
                    if (pName == p.Name)
                    {
                        isBeenDrawn = true;
                        break;
                    }
                }
                if (isBeenDrawn == false)
                {
                    PanelNameList.Add(p.Name);
                    // Only boards whose MEP model is ElectricalEquipment are drawn. The name is
                    // recorded before this check, so any other board is marked as drawn, adds
                    // nothing and leaves CurrentX unchanged.
                    ElectricalEquipment ep = fPanel.MEPModel as Autodesk.Revit.DB.Electrical.ElectricalEquipment;
                    if (ep != null)
                    {
                        // The distribution system's phase chooses the single-phase or three-phase
                        // path for the phase label, the trunk cable type and the computed current.
                        ElectricalPhase type = ep.DistributionSystem.ElectricalPhase;
                        double ESysWidth = 0;
                        ElectricalSystemSet sys = fPanel.MEPModel.AssignedElectricalSystems;
                        // Column width comes from the longest load name at 3 units per character,
                        // with a minimum of 15. A 7-character name gives 21, while a 4-character
                        // name gives 12, which is raised to 15. Every column of this board,
                        // including reserves and SPD, shares this width.
                        foreach (ElectricalSystem es in sys)//计算回路名称占用的宽度
                        {
                            if (es.LoadName.Length > ESysWidth)
                            {
                                ESysWidth = es.LoadName.Length;

                            }
                        }
                        ESysWidth *= 3;
                        if (ESysWidth < 15) ESysWidth = 15;
                        // Uses one DrawLine per line style. Segments are only collected with
                        // Append here and are emitted together by Draw at the end of the board, so
                        // all lines of one style for a board go out at once.
                        DrawLine GridLine = new DrawLine(m_Doc, LineStyleType.E_V_GRID_LINE, dut);
                        DrawLine BusLine = new DrawLine(m_Doc, LineStyleType.E_V_BUS_LINE, dut);
                        DrawLine InletLine = new DrawLine(m_Doc, LineStyleType.E_V_INLET_LINE, dut);
                        DrawLine OutletLine = new DrawLine(m_Doc, LineStyleType.E_V_OUTLET_LINE, dut);
                        DrawLine PanelLine = new DrawLine(m_Doc, LineStyleType.E_V_PANEL_LINE, dut);
                        DrawLine ELCLine = new DrawLine(m_Doc, LineStyleType.E_V_ELC_LINE, dut);
                        DrawLine TextLine = new DrawLine(m_Doc, LineStyleType.E_V_ANNOTATION_LINE, dut);
                        double x1 = CurrentX;//用于记录线的起点X坐标
                        double y1 = CurrentY;//用于记录线的起点Y坐标
                        double x2 = CurrentX;//用于记录线的终点X坐标
                        // The table has 6 rows of height 6, so the left border and the header
                        // border run from CurrentY up to CurrentY + 36.
                        double GridHeight = 6;
                        double y2 = CurrentY + (6 * GridHeight);//用于记录线的终点Y坐标
                        GridLine.Append(new XYZ(x1, y1, 0), new XYZ(x2, y2, 0));//绘制系统图的格子
                        double x, y;
                        // Row labels are centered at CurrentX + 12, inside the 23-wide header
                        // column. Their y starts 4 above each row's bottom and steps by
                        // GridHeight, so the labels sit at 4, 10, 16, 22, 28 and 34.
                        x = CurrentX + 12;
                        y = CurrentY + 4;
                        #region"绘制序列"
                        // Labels run from the bottom row to the top. Each circuit column later
                        // fills rows two to six in the same order: load name, 0.8, phase, kW, then
                        // circuit name. The bottom row takes the board name across all columns.
                        string[] order = new string[]
                        {
                            "配电箱编号",
                            "出线名称",
                            "功率因数",
                            "相序",
                            "设备容量（KW）",
                            "回路编号"
                        };
                        foreach (string s in order)
                        {
                            m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                                 0.1, TextAlignFlags.TEF_ALIGN_CENTER, s);
                            y = y + GridHeight;
                        }
                        #endregion
                        // The header column closes at CurrentX + 23. From here x1 moves right by
                        // ESysWidth for each column and marks that column's right border.
                        x1 = CurrentX + 12 + 11;
                        y1 = CurrentY;
                        x2 = x1;
                        y2 = CurrentY + (6 * GridHeight);
                        GridLine.Append(new XYZ(x1, y1, 0), new XYZ(x2, y2, 0));//绘制系统图的格子
                        //出线线条的坐标
                        double x3 = CurrentX + 12 + 11 + (ESysWidth / 2);
                        // Each feeder runs up the middle of its column from the table top, y3 =
                        // 36. It has a segment from 36 to y4 = 56, a gap where the breaker symbol
                        // is placed at y4 + 10 = 66, and a segment from 66 to y6 = 78, where the
                        // bus bar is drawn across.
                        double y3 = CurrentY + (6 * GridHeight);
                        double x4 = x3;
                        double y4 = y3 + 20;
                        double y5 = y4 + 10;
                        double y6 = y5 + 12;
                        TextNote tn;
                        // Per-phase totals in watts, taken as apparent current times voltage.
                        // Single-pole circuits add to A, B or C, and multi-pole circuits add to
                        // TriPower. The phase totals choose where the single-phase reserve goes,
                        // and all four together form the board's total.
                        double ATriPower = 0;
                        double BTriPower = 0;
                        double CTriPower = 0;
                        double TriPower = 0;
                        double SinglePhaseCurrent = 0;
                        foreach (ElectricalSystem es in sys)
                        {
                            x = x1 + (ESysWidth / 2);
                            // For each circuit, text starts at row two (y = 10) with the load name
                            // and steps up by GridHeight through power factor, phase, kW and
                            // circuit name. The load-name note is given a width of ESysWidth + 10
                            // converted to internal units, while the other notes use a fixed 0.1.
                            y = GridHeight + 4;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                         Unit.ConvertToAPI(ESysWidth + 10, dut), TextAlignFlags.TEF_ALIGN_CENTER, es.LoadName);
                            y += GridHeight;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                         0.1, TextAlignFlags.TEF_ALIGN_CENTER, "0.8");
                            y += GridHeight;
                            string Phase = null;
                            double CompPower = 0;
                            // A single-pole circuit goes on the first phase with nonzero current,
                            // checked in the order A, B, then C. Its power is current × 220: for
                            // example, 5 A on B gives L2 and 1100 W. Multi-pole circuits use
                            // ApparentCurrent × 3 × 220, so 10 A gives 6600 W, which counts toward
                            // TriPower.
                            if (es.PolesNumber == 1)
                            {
                                if (es.ApparentCurrentPhaseA != 0)
                                {
                                    Phase = "L1";
                                    CompPower = es.ApparentCurrentPhaseA * 220;
                                    ATriPower += CompPower;
                                }
                                else if (es.ApparentCurrentPhaseB != 0)
                                {
                                    Phase = "L2";
                                    CompPower = es.ApparentCurrentPhaseB * 220;
                                    BTriPower += CompPower;
                                }
                                else
                                {
                                    Phase = "L3";
                                    CompPower = es.ApparentCurrentPhaseC * 220;
                                    CTriPower += CompPower;
                                }
                            }
                            else
                            {
                                Phase = "L1,L2,L3";
                                CompPower = es.ApparentCurrent * 3 * 220;
                                TriPower += CompPower;
                                SinglePhaseCurrent += es.ApparentCurrent;
                            }
                            // On a single-phase board the phase cell shows 详上级 instead. The power
                            // still counts into whichever phase total was chosen above.
                            if (type == ElectricalPhase.SinglePhase) Phase = "详上级";
                            // The displayed power is in kW with two decimals. The running phase
                            // totals stay in watts.
                            CompPower /= 1000;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                             0.1, TextAlignFlags.TEF_ALIGN_CENTER, Phase);
                            y += GridHeight;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                                0.1, TextAlignFlags.TEF_ALIGN_CENTER, CompPower.ToString("f2"));
                            y += GridHeight;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                             0.1, TextAlignFlags.TEF_ALIGN_CENTER, es.Name);
                            // x1 moves to this column's right border. The divider runs from y = 6
                            // to the top, which leaves the bottom row open so the board name can
                            // span all columns. Only the last column, when the counter reaches 0,
                            // runs down to CurrentY and closes the table.
                            x1 += ESysWidth;
                            x2 = x1;//用于记录线的终点X坐标
                            y2 = GridHeight * 6;
                            if (--nElecSysCount == 0)
                            {
                                y1 = CurrentY;
                            }
                            else
                            {
                                y1 = GridHeight * 1;
                            }
                            GridLine.Append(new XYZ(x1, y1, 0), new XYZ(x2, y2, 0));//绘制系统图的回路表格
                            OutletLine.Append(new XYZ(x3, y3, 0), new XYZ(x4, y4, 0));//绘制出线线条
                            OutletLine.Append(new XYZ(x3, y5, 0), new XYZ(x4, y6, 0));//绘制出线线条
                            //绘制开关及字段
                            string Kind = "S201-C10";
                            // Load names containing 照明 get the miniature breaker symbol and an
                            // S201 label. All other loads get the residual-current breaker symbol
                            // and a two-line GS202 label. The number after C is es.Rating, so a
                            // rating of 16 gives S201-C16.
                            string FamilyName = null;
                            if (0 <= es.LoadName.IndexOf("照明"))//照明回路
                            {
                                FamilyName = "微型断路器图例";
                                Kind = "S201-C" + es.Rating.ToString();
                            }
                            else//其他回路
                            {
                                FamilyName = "微型漏电保护断路器图例";
                                Kind = "GS202-C" + es.Rating.ToString() + "/0.03\nΔt<0.1s";
                            }
                            // The symbol sits at the top of the feeder gap. If the symbol can't be
                            // found, CreateFamilyInstance places nothing and the gap in the feeder
                            // stays empty.
                            CreateFamilyInstance(FamilyName, new XYZ(x3, y4 + 10, 0));
                            //绘制字段
                            //绘制支路导线字段
                            double CurrentKXX = x3 - 1;
                            // The wire and conduit notes are rotated, with their base direction
                            // along Y, and right-aligned at y3 + 31 = 67. The wire text is 1 unit
                            // left of the feeder and the conduit text is 1 unit right of it. The
                            // breaker type goes 20 higher, at 87.
                            double CurrentKXY = y3 + 31;
                            // The wire text is the wire type name followed by GetWire's
                            // count-by-size string for this circuit.
                            string strWire = GetWire(es);
                            strWire = es.WireType.Name + strWire;
                            string strTube = null;
                            // The conduit text is tube type, then size, then laying method, using
                            // size 20 for lighting loads and 25 for others. With the default
                            // parameters this gives KBG20CC FC or KBG25CC FC.
                            if (0 <= es.LoadName.IndexOf("照明"))//照明回路
                            {
                                strTube = GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.BRANCH_TUBE_TYPE, p) + "20" + GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.BRANCH_LAY_TYPE, p);
                            }
                            else//其他回路
                            {
                                strTube = GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.BRANCH_TUBE_TYPE, p) + "25" + GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.BRANCH_LAY_TYPE, p);
                            }
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(CurrentKXX, dut), Unit.ConvertToAPI(CurrentKXY, dut), 0), new XYZ(0, 1, 0), new XYZ(1, 0, 0),
                                 0.1, TextAlignFlags.TEF_ALIGN_RIGHT, strWire);
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(CurrentKXX + 2, dut), Unit.ConvertToAPI(CurrentKXY, dut), 0), new XYZ(0, 1, 0), new XYZ(1, 0, 0),
                             0.1, TextAlignFlags.TEF_ALIGN_BOTTOM | TextAlignFlags.TEF_ALIGN_RIGHT, strTube);
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(CurrentKXX + 2, dut), Unit.ConvertToAPI(CurrentKXY + 20, dut), 0), new XYZ(0, 1, 0), new XYZ(1, 0, 0),
                             0.1, TextAlignFlags.TEF_ALIGN_BOTTOM | TextAlignFlags.TEF_ALIGN_RIGHT, Kind);
                            // x3 moves with the columns so the next feeder stays mid-column. The
                            // reserve and SPD columns continue from this position after the loop.
                            x3 += ESysWidth;
                            x4 = x3;
                        }
                        // The single-phase reserve goes to the phase with the lowest running
                        // total, with ties going to the earlier branch. Its kW value is added
                        // there in watts. For example, A 2000, B 1000 and C 500 give L3, and
                        // all-zero totals give L1.
                        if (fSinglePhaseReserved > 0)
                        {
                            string sPhase;
                            if (ATriPower > BTriPower)
                            {
                                if (BTriPower > CTriPower)
                                {
                                    CTriPower += (fSinglePhaseReserved * 1000);
                                    sPhase = "L3";
                                }
                                else
                                {
                                    BTriPower += (fSinglePhaseReserved * 1000);
                                    sPhase = "L2";
                                }
                            }
                            else
                            {
                                if (ATriPower > CTriPower)
                                {
                                    CTriPower += (fSinglePhaseReserved * 1000);
                                    sPhase = "L3";
                                }
                                else
                                {
                                    ATriPower += (fSinglePhaseReserved * 1000);
                                    sPhase = "L1";
                                }
                            }
                            // The reserve column reuses the circuit column rows: a name, 0.8, the
                            // chosen phase and the reserve kW. Its circuit-name row is left empty.
                            x = x1 + (ESysWidth / 2);
                            y = GridHeight + 4;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                         0.1, TextAlignFlags.TEF_ALIGN_CENTER, "单相预留");
                            y += GridHeight;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                         0.1, TextAlignFlags.TEF_ALIGN_CENTER, "0.8");
                            y += GridHeight;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                         0.1, TextAlignFlags.TEF_ALIGN_CENTER, sPhase);
                            y += GridHeight;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                                0.1, TextAlignFlags.TEF_ALIGN_CENTER, fSinglePhaseReserved.ToString("f2"));
                            y += GridHeight;
                            x1 += ESysWidth;
                            x2 = x1;//用于记录线的终点X坐标
                            y2 = GridHeight * 6;
                            if (--nElecSysCount == 0)
                            {
                                y1 = CurrentY;
                            }
                            else
                            {
                                y1 = GridHeight * 1;
                            }
                            GridLine.Append(new XYZ(x1, y1, 0), new XYZ(x2, y2, 0));//绘制系统图的回路表格
                            // The lower feeder segment for a reserve or SPD starts at CurrentY +
                            // y4 - 1 = 55, which is the frame line drawn later, rather than at the
                            // table top used for circuits.
                            OutletLine.Append(new XYZ(x3, CurrentY + y4 - 1, 0), new XYZ(x4, y4, 0));//绘制出线线条
                            OutletLine.Append(new XYZ(x3, y5, 0), new XYZ(x4, y6, 0));//绘制出线线条
                            //绘制开关及字段
                            string FamilyName = "微型漏电保护断路器图例";
                            // The rating comes from GetSinglePhaseSwitch on the reserve in watts.
                            // For example, 2.5 kW is 2500 W, which gives 20 and the label
                            // GS202-C20/0.03 with its second line.
                            string Kind = "GS202-C" + (GetSinglePhaseSwitch(fSinglePhaseReserved * 1000)).ToString() + "/0.03\nΔt<0.1s";
                            CreateFamilyInstance(FamilyName, new XYZ(x3, y4 + 10, 0));
                            //绘制字段
                            //绘制支路导线字段
                            double CurrentKXX = x3 - 1;
                            // Only the breaker type is written for a reserve, at y3 + 45 = 81,
                            // which is 6 below the circuit labels. No wire or conduit text is
                            // added.
                            double CurrentKXY = y3 + 25;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(CurrentKXX + 2, dut), Unit.ConvertToAPI(CurrentKXY + 20, dut), 0), new XYZ(0, 1, 0), new XYZ(1, 0, 0),
                             0.1, TextAlignFlags.TEF_ALIGN_BOTTOM | TextAlignFlags.TEF_ALIGN_RIGHT, Kind);
                            x3 += ESysWidth;
                            x4 = x3;
                        }
                        // The three-phase reserve is in kW and joins the three-phase total in
                        // watts, as the single-phase reserve joins its phase above.
                        if (fTriPhaseReserved > 0)
                        {
                            TriPower += (fTriPhaseReserved * 1000);
                            string sPhase = "L1,L2,L3";
                            x = x1 + (ESysWidth / 2);
                            y = GridHeight + 4;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                         0.1, TextAlignFlags.TEF_ALIGN_CENTER, "三相预留");
                            y += GridHeight;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                         0.1, TextAlignFlags.TEF_ALIGN_CENTER, "0.8");
                            y += GridHeight;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                         0.1, TextAlignFlags.TEF_ALIGN_CENTER, sPhase);
                            y += GridHeight;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                                0.1, TextAlignFlags.TEF_ALIGN_CENTER, fTriPhaseReserved.ToString("f2"));
                            y += GridHeight;
                            x1 += ESysWidth;
                            x2 = x1;//用于记录线的终点X坐标
                            y2 = GridHeight * 6;
                            if (--nElecSysCount == 0)
                            {
                                y1 = CurrentY;
                            }
                            else
                            {
                                y1 = GridHeight * 1;
                            }
                            GridLine.Append(new XYZ(x1, y1, 0), new XYZ(x2, y2, 0));//绘制系统图的回路表格
                            OutletLine.Append(new XYZ(x3, CurrentY + y4 - 1, 0), new XYZ(x4, y4, 0));//绘制出线线条
                            OutletLine.Append(new XYZ(x3, y5, 0), new XYZ(x4, y6, 0));//绘制出线线条
                            //绘制开关及字段
                            string FamilyName = "微型漏电保护断路器图例";
                            // The rating comes from GetTriphaseSwitch on the reserve in watts. For
                            // example, 10 kW is 10000 W, which falls in the band above 9000 and
                            // gives 25.
                            string Kind = "GS202-C" + (GetTriphaseSwitch(fTriPhaseReserved * 1000)).ToString() + "/0.03\nΔt<0.1s";
                            CreateFamilyInstance(FamilyName, new XYZ(x3, y4 + 10, 0));
                            //绘制字段
                            //绘制支路导线字段
                            double CurrentKXX = x3 - 1;
                            double CurrentKXY = y3 + 25;
                          
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(CurrentKXX + 2, dut), Unit.ConvertToAPI(CurrentKXY + 20, dut), 0), new XYZ(0, 1, 0), new XYZ(1, 0, 0),
                             0.1, TextAlignFlags.TEF_ALIGN_BOTTOM | TextAlignFlags.TEF_ALIGN_RIGHT, Kind);
                            x3 += ESysWidth;
                            x4 = x3;
                        }
                        if (GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.HAS_SPD, p) == "是")
                        {
                            x = x1 + (ESysWidth / 2);
                            y = GridHeight + 4;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                         0.1, TextAlignFlags.TEF_ALIGN_CENTER, "浪涌保护");
                            y += GridHeight;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                         0.1, TextAlignFlags.TEF_ALIGN_CENTER, "3P+N");
                            y += GridHeight;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                         0.1, TextAlignFlags.TEF_ALIGN_CENTER, "40KA");
                            y += GridHeight;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                         0.1, TextAlignFlags.TEF_ALIGN_CENTER, "385V");
                            y += GridHeight;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                         0.1, TextAlignFlags.TEF_ALIGN_CENTER, "OVR");
                            y += GridHeight;
                            x1 += ESysWidth;
                            x2 = x1;//用于记录线的终点X坐标
                            y2 = GridHeight * 6;
                            if (--nElecSysCount == 0)
                            {
                                y1 = CurrentY;
                            }
                            else
                            {
                                y1 = GridHeight * 1;
                            }
                            GridLine.Append(new XYZ(x1, y1, 0), new XYZ(x2, y2, 0));//绘制系统图的回路表格
                            OutletLine.Append(new XYZ(x3, CurrentY + y4 - 1, 0), new XYZ(x4, y4, 0));//绘制出线线条
                            OutletLine.Append(new XYZ(x3, y5, 0), new XYZ(x4, y6, 0));//绘制出线线条
                            //绘制开关及字段
                            string FamilyName = "熔断器图例";
                            CreateFamilyInstance(FamilyName, new XYZ(x3, y4 + 10, 0));
                            FamilyName = "SPD浪涌保护器图例";
                            CreateFamilyInstance(FamilyName, new XYZ(x3, y4 - 1, 0));
                            double CurrentKXX = x3 - 1;
                            double CurrentKXY = y3 + 25;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(CurrentKXX + 4, dut), Unit.ConvertToAPI(CurrentKXY + 20, dut), 0), new XYZ(0, 1, 0), new XYZ(1, 0, 0),
                             0.1, TextAlignFlags.TEF_ALIGN_BOTTOM | TextAlignFlags.TEF_ALIGN_RIGHT, "RL6-63 32A\n  40A/4P");
                            OutletLine.Append(new XYZ(x3, y4 - 10, 0), new XYZ(x3 + 15, y4 - 10, 0));//绘制出线线条
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x3 + 4, dut), Unit.ConvertToAPI(y4 - 9, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                             0.1, TextAlignFlags.TEF_ALIGN_BOTTOM | TextAlignFlags.TEF_ALIGN_LEFT, "BV-1X16");
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x3 + 4, dut), Unit.ConvertToAPI(y4 - 11, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                             0.1, TextAlignFlags.TEF_ALIGN_TOP | TextAlignFlags.TEF_ALIGN_LEFT, "PC20 WE");
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x3 + 4, dut), Unit.ConvertToAPI(y4 - 15, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                             0.1, TextAlignFlags.TEF_ALIGN_LEFT, "接LEB");

                            x3 += ESysWidth;
                            x4 = x3;

                        }
                        //绘制配电箱
                        nElecSysCount = fPanel.MEPModel.AssignedElectricalSystems.Size;
                        // The counter was run down to 0 while drawing columns, so it is rebuilt
                        // from the same three conditions to give the column count for the grid,
                        // frame, bus and inlet positions.
                        fTriPhaseReserved = Double.Parse(GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.TRIPHASE_RESERVED, p));
                        fSinglePhaseReserved = Double.Parse(GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.SINGLE_PHASE_RESERVED, p));
                        if (fTriPhaseReserved > 0) nElecSysCount += 1;
                        if (fSinglePhaseReserved > 0) nElecSysCount += 1;
                        if (GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.HAS_SPD, p) == "是") nElecSysCount += 1;//加装SPD
                        x1 = CurrentX;
                        y1 = CurrentY;
                        // The horizontal grid lines span the header plus all columns. Six 15-wide
                        // columns, for example, give 23 + 90 = 113. Seven lines at y = 0, 6, …, 36
                        // make the six rows.
                        x2 = CurrentX + 23 + (nElecSysCount * ESysWidth);
                        y2 = y1 + (y1);
                        for (int line = 0; line <= 6; line++)//横着6线
                        {
                            XYZ xyzBegin = new XYZ(x1, y1, 0);
                            XYZ xyzEnd = new XYZ(x2, y2, 0);
                            GridLine.Append(xyzBegin, xyzEnd);
                            y1 += GridHeight;
                            y2 += GridHeight;
                        }
                        // The board name is centered over the column area in the bottom row, at y
                        // = 4.
                        x = CurrentX + 23 + (ESysWidth * nElecSysCount / 2);
                        y = CurrentY + 4;
                        tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                         0.1, TextAlignFlags.TEF_ALIGN_CENTER, fPanel.Name);
                        //绘制配电箱母线
                        BusLine.Append(new XYZ(CurrentX + 23 + 1, y6, 0), new XYZ(CurrentX + 23 + (ESysWidth * nElecSysCount) - 1, y6, 0));
                        //绘制配电箱进线
                        InletLine.Append(new XYZ(CurrentX + 23 + (ESysWidth * nElecSysCount / 2), y6, 0), new XYZ(CurrentX + 23 + (ESysWidth * nElecSysCount / 2), y6 + 5, 0));
                        // Together with the segment above, the incoming line runs up the middle of
                        // the column span from y6 to y6 + 5 and from y6 + 15 to y6 + 25. That
                        // leaves the gap 83–93, where the main breaker symbol is placed at y6 +
                        // 15.
                        InletLine.Append(new XYZ(CurrentX + 23 + (ESysWidth * nElecSysCount / 2), y6 + 5 + 10, 0), new XYZ(CurrentX + 23 + (ESysWidth * nElecSysCount / 2), y6 + 5 + 20, 0));
                        // Total installed power sums the three phase totals and the three-phase
                        // circuits, reserves included. It is then kept in kW for display and
                        // multiplied back by 1000 wherever a watt-based table is used.
                        double CompPowerS = ATriPower + BTriPower + CTriPower + TriPower;
                        CompPowerS /= 1000;
                        //器具名称
                        //开关设置（进线类型为IO模块时，总进线采用1P漏电保护空开+IO输入模块的设置）
                        if ("是" == GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.HAS_IO, p))
                        {
                            // With the IO option the main breaker uses the residual-current
                            // symbol. A branch leaves 2 units left of the inlet at y6 + 9.5, runs
                            // 7 left, then rises to y6 + 20, and the IO module is placed 9 left of
                            // the inlet at y6 + 25.
                            CreateFamilyInstance("微型漏电保护断路器图例", new XYZ(CurrentX + 23 + (ESysWidth * nElecSysCount / 2), y6 + 5 + 10, 0));
                            OutletLine.Append(new XYZ(CurrentX + 23 + (ESysWidth * nElecSysCount / 2) - 9, y6 + 5 + 4.5, 0), new XYZ(CurrentX + 23 + (ESysWidth * nElecSysCount / 2) - 2, y6 + 5 + 4.5, 0));//绘制出线线条
                            OutletLine.Append(new XYZ(CurrentX + 23 + (ESysWidth * nElecSysCount / 2) - 9, y6 + 5 + 4.5, 0), new XYZ(CurrentX + 23 + (ESysWidth * nElecSysCount / 2) - 9, y6 + 5 + 15, 0));//绘制出线线条
                            CreateFamilyInstance("消防IO模块", new XYZ(CurrentX + 23 + (ESysWidth * nElecSysCount / 2) - 9, y6 + 5 + 15 + 5, 0));
                            // The main breaker label uses GetTriphaseSwitch on the board total in
                            // watts for both single-phase and three-phase boards. For example, 7.5
                            // kW gives 20 and the text S1N-125/YO followed by 20A 3P.
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(CurrentX + 23 + (ESysWidth * nElecSysCount / 2) + 1, dut), Unit.ConvertToAPI(y6 + 12, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                             0.1, TextAlignFlags.TEF_ALIGN_LEFT, "S1N-125/YO\n" + GetTriphaseSwitch(CompPowerS * 1000) + "A 3P");
                        }
                        else
                        {
                            CreateFamilyInstance("微型断路器图例", new XYZ(CurrentX + 23 + (ESysWidth * nElecSysCount / 2), y6 + 5 + 10, 0));
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(CurrentX + 23 + (ESysWidth * nElecSysCount / 2) + 1, dut), Unit.ConvertToAPI(y6 + 12, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                             0.1, TextAlignFlags.TEF_ALIGN_LEFT, "S1N-125\n" + GetTriphaseSwitch(CompPowerS * 1000) + "A 3P");
                        }
                        //干线导线
                        string strTrunkWire = GetTrunkWireType(type, CompPowerS * 1000, p);
                        // The trunk cable text goes 1 unit right of the inlet, top-aligned just
                        // below y6 + 20, with a note width of 4 units per character converted to
                        // internal units. For example, three-phase 20 kW with default parameters
                        // gives YJV-5X10 SC32 FC.
                        tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(CurrentX + 23 + (ESysWidth * nElecSysCount / 2) + 1, dut), Unit.ConvertToAPI(y6 + 5 + 15 - 1, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                           Unit.ConvertToAPI(strTrunkWire.Length * 4, dut), TextAlignFlags.TEF_ALIGN_TOP | TextAlignFlags.TEF_ALIGN_LEFT, strTrunkWire);
                        // The underline under the cable text is 2 units per character long. The
                        // next short diagonal crosses the inlet at y6 + 20 as a tick.
                        TextLine.Append(new XYZ(CurrentX + 23 + (ESysWidth * nElecSysCount / 2), y6 + 5 + 15, 0), new XYZ(CurrentX + 23 + (ESysWidth * nElecSysCount / 2) + (strTrunkWire.Length * 2), y6 + 5 + 15, 0));
                        TextLine.Append(new XYZ(CurrentX + 23 + (ESysWidth * nElecSysCount / 2) - 1, y6 + 5 + 15 + 1, 0), new XYZ(CurrentX + 23 + (ESysWidth * nElecSysCount / 2) + 1, y6 + 5 + 15 - 1, 0));
                        // When the equipment lists more electrical systems than it feeds, the
                        // extra systems are those whose panel is another board. The last of these
                        // gives the text circuit/board, which is written above the cable label.
                        if (fPanel.MEPModel.ElectricalSystems.Size > fPanel.MEPModel.AssignedElectricalSystems.Size)//加入原有配电箱配电回路，绘制与未用回路的对应名称
                        {
                            string strPanelName = "";
                            string strElecSysName = "";
                            foreach (ElectricalSystem es in fPanel.MEPModel.ElectricalSystems)
                            {
                                if (es.PanelName != p.Name)
                                {
                                    strPanelName = es.PanelName;
                                    strElecSysName = es.Name;
                                    SinglePhaseCurrent = es.ApparentCurrent;
                                }
                            }
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(CurrentX + 23 + (ESysWidth * nElecSysCount / 2) + 1, dut), Unit.ConvertToAPI(y6 + 5 + 15 + 1, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                                  Unit.ConvertToAPI(strTrunkWire.Length * 4, dut), TextAlignFlags.TEF_ALIGN_BOTTOM | TextAlignFlags.TEF_ALIGN_LEFT, strElecSysName + "/" + strPanelName);
                        }
                        // The calculation note shows Pe in kW, the demand factor Kx, power factor
                        // 0.8 and Ijs, each on its own line. For three-phase 20 kW, Kx is 0.85 and
                        // Ijs = 17000 / (1.732 × 380 × 0.8) ≈ 32.29 A.
                        string[] CalcWord ={"Pe=",
                                 CompPowerS.ToString("f2"),
                                 "KW\nKx=",
                                 GetCalcCoefficient(CompPowerS*1000).ToString(),
                                 "\nCosΦ=0.8\nIjs=",
                                 CurrentCalc(type,CompPowerS*1000,GetCalcCoefficient(CompPowerS*1000)).ToString("f2"),
                                 "A"};
                        string calculatedCurrent = CalcWord[0] + CalcWord[1] + CalcWord[2] + CalcWord[3] + CalcWord[4] + CalcWord[5] + CalcWord[6];
                        // The note sits just right of the header border when half the column span
                        // exceeds 10. For narrower spans it moves left to CurrentX + 5. Either way
                        // its y is CurrentY + 91.
                        if (ESysWidth * nElecSysCount / 2 > 10)
                        {
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(CurrentX + 23 + 1, dut), Unit.ConvertToAPI(CurrentY + (y6 + 5 + 10 - 2), dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                             0.1, TextAlignFlags.TEF_ALIGN_LEFT, calculatedCurrent);
                        }
                        else
                        {
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(CurrentX + 5, dut), Unit.ConvertToAPI(CurrentY + (y6 + 5 + 10 - 2), dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                             0.1, TextAlignFlags.TEF_ALIGN_LEFT, calculatedCurrent);
                        }
                        // The board frame starts at the header border, CurrentX + 23, and spans
                        // from y4 - 1 = 55 to y6 + 14 = 92. It encloses the breakers, the bus and
                        // the SPD symbol.
                        x1 = CurrentX+23;
                        y1 = CurrentY + y4 - 1;
                        x2 = x1;
                        y2 = y6 + 5 + 10 - 1;
                        PanelLine.Append(new XYZ(x1, y1, 0), new XYZ(x2, y2, 0));

                        x1 = CurrentX + 23;
                        y1 = CurrentY + y4 - 1;
                        // At the minimum width of 15 the frame's right side extends 12 past the
                        // last column border. Wider columns end the frame exactly at that border.
                        if (ESysWidth <= 15)
                        {
                            x2 = x1 + (ESysWidth * nElecSysCount) + 12;
                        }
                        else
                        {
                            x2 = x1 + (ESysWidth * nElecSysCount) ;
                        }
                        y2 = y1;
                        PanelLine.Append(new XYZ(x1, y1, 0), new XYZ(x2, y2, 0));
                        y1 = CurrentY + (y6 + 5 + 10) - 1;
                        y2 = y1;
                        PanelLine.Append(new XYZ(x1, y1, 0), new XYZ(x2, y2, 0));
                        x1 = x2;
                        y1 = CurrentY + y4 - 1;
                        x2 = x1;
                        y2 = y6 + 5 + 10 - 1;
                        PanelLine.Append(new XYZ(x1, y1, 0), new XYZ(x2, y2, 0));

                        // Every style's collected segments for this board are emitted here, before
                        // CurrentX moves on, so the next board starts with new DrawLine objects.
                        TextLine.Draw();
                        GridLine.Draw();
                        BusLine.Draw();
                        InletLine.Draw();
                        OutletLine.Draw();
                        PanelLine.Draw();
                        ELCLine.Draw();
                        // The next board starts past this one plus a gap of 15. Six 15-wide
                        // columns, for example, move CurrentX by 23 + 90 + 15 = 128.
                        CurrentX += 23 + (nElecSysCount * ESysWidth) + 15;
                    }
                }
                
            }
            return Result.Succeeded;
        }
        /// <summary>
        /// Draws each board as a block growing downward from y = 0: a header strip, an
        /// incoming-cable cell, then one outgoing row per circuit, 10 apart. Boards are placed left
        /// to right. It uses the same duplicate-name skip, phase totals, reserve counting and
        /// lookup tables as the vertical layout, but columns become rows and the load-name width is
        /// 2 units per character.
        /// </summary>
        private Result CreateHorizontalSystem(IList<Autodesk.Revit.DB.Element> PanelElements)
        {
            double CurrentX = 0;//用于记录当前字符串末尾的位置
            double CurrentY = 0;//用于记录当前字符串末尾的位置
            List<string> PanelNameList = new List<string>();//用于记录画过的配电箱
            foreach (Autodesk.Revit.DB.Element p in PanelElements)//循环绘制每一个配电箱的系统
            {
                FamilyInstance fPanel = p as FamilyInstance;
                if (fPanel.MEPModel.AssignedElectricalSystems != null)
                {
                    int nElecSysCount = fPanel.MEPModel.AssignedElectricalSystems.Size; 
                    // The right end of the outgoing rows plus the load-name width. It sets the
                    // outer frame's right edge, the title position and where the next board
                    // starts.
                    double RightEdgeX = 0;
                    double fTriPhaseReserved = Double.Parse(GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.TRIPHASE_RESERVED, p));
                    double fSinglePhaseReserved = Double.Parse(GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.SINGLE_PHASE_RESERVED, p));
                    if (fTriPhaseReserved > 0) nElecSysCount += 1;
                    if (fSinglePhaseReserved > 0) nElecSysCount += 1;
                    if (GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.HAS_SPD, p) == "是") nElecSysCount += 1;//加装SPD
                    if (fPanel == null)//判断该实例是否为配电箱
                    {
                        return Result.Failed;
                    }
                    //判断该实例是否已画过系统图,根据配电箱编号判断
                    bool isBeenDrawn = false;
                    foreach (string pName in PanelNameList)
                    {
                        if (pName == p.Name)
                        {
                            isBeenDrawn = true;
                            break;
                        }
                    }
                    if (isBeenDrawn == false)
                    {
                        PanelNameList.Add(p.Name);
                        ElectricalEquipment ep = fPanel.MEPModel as Autodesk.Revit.DB.Electrical.ElectricalEquipment;
                        if (ep != null)
                        {
                            ElectricalPhase type = ep.DistributionSystem.ElectricalPhase;
                            double ESysWidth = 0;
                            ElectricalSystemSet sys = fPanel.MEPModel.AssignedElectricalSystems;
                            foreach (ElectricalSystem es in sys)//计算回路名称占用的宽度
                            {
                                if (es.LoadName.Length > ESysWidth)
                                {
                                    ESysWidth = es.LoadName.Length;

                                }
                            }
                            // The width here is 2 units per character with a minimum of 15. It is
                            // used only for the load-name note width and for RightEdgeX.
                            ESysWidth *= 2;
                            if (ESysWidth < 15) ESysWidth = 15;
                            DrawLine BlockLine = new DrawLine(m_Doc, LineStyleType.E_H_BLOCK_LINE, dut);
                            DrawLine BusLine = new DrawLine(m_Doc, LineStyleType.E_H_BUS_LINE, dut);
                            DrawLine InletLine = new DrawLine(m_Doc, LineStyleType.E_H_INLET_LINE, dut);
                            DrawLine OutletLine = new DrawLine(m_Doc, LineStyleType.E_H_OUTLET_LINE, dut);
                            DrawLine PanelLine = new DrawLine(m_Doc, LineStyleType.E_H_PANEL_LINE, dut);
                            double x1;
                            double y1;
                            double x2;
                            double y2;
                            double x;
                            double y;
                            TextNote tn;
                            #region"系统图"
                            // The incoming-cable header starts 15 right of the board edge. It is a
                            // 66-long line at y = -16 with the cable title over its first 50 units
                            // and the mounting title over the last 16. A second line at -24 is
                            // drawn below, with the mounting text between them, and two verticals
                            // at +50 and +66 run from -8 to -24.
                            x1 = CurrentX + 15;
                            y1 = CurrentY - 16;
                            x2 = x1 + 50 + 16;
                            y2 = y1;
                            x = x1 + 25;
                            y = y1 + 6;
                            BlockLine.Append(new XYZ(x1, y1, 0), new XYZ(x2, y2, 0));
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                         0.1, TextAlignFlags.TEF_ALIGN_CENTER, "进线电缆");
                            x = x1 + 50 + 8;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                         0.1, TextAlignFlags.TEF_ALIGN_CENTER, "安装方式");
                            y1 -= 8;
                            y2 = y1;
                            BlockLine.Append(new XYZ(x1, y1, 0), new XYZ(x2, y2, 0));
                            y -= 8;
                            x = x1 + 50 + 8;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                         0.1, TextAlignFlags.TEF_ALIGN_CENTER, "嵌墙安装");
                            x1 = CurrentX + 15 + 50;
                            y1 = CurrentY - 8;
                            x2 = x1;
                            y2 = y1 - 16;
                            BlockLine.Append(new XYZ(x1, y1, 0), new XYZ(x2, y2, 0));
                            x1 = x1 + 16;
                            x2 = x1;
                            BlockLine.Append(new XYZ(x1, y1, 0), new XYZ(x2, y2, 0));

                            double Ax, Ay, Bx, By, Cx, Dx, BottomY;
                            // Outgoing rows start at y = -44 and step down by 10. Each row has a
                            // 20-long line from Ax to Bx, the breaker symbol at Bx, and an 80-long
                            // line from Cx = Bx + 10 to Dx. With CurrentX at 0: Ax 50, Bx 70, Cx
                            // 80 and Dx 160.
                            Ax = CurrentX + 15 + 35;
                            Ay = CurrentY - 24 - 20;
                            Bx = Ax + 20;
                            By = Ay;
                            Cx = Bx + 10;
                            Dx = Cx + 80;
                            double ATriPower = 0;
                            double BTriPower = 0;
                            double CTriPower = 0;
                            double TriPower = 0;
                            double SinglePhaseCurrent = 0;
                            foreach (ElectricalSystem es in sys)//绘制画出线细节
                            {
                                //绘制相序
                                x = Ax + 3;
                                // Row texts sit 5 above the row line. The phase text starts 3
                                // right of Ax.
                                y = Ay + 5;
                                string Phase = null;
                                double CompPower = 0;
                                // Phase and power follow the same rules as the vertical layout.
                                // CompPower is converted to kW but is not written out in this
                                // layout; only the phase totals feed the board total.
                                if (es.PolesNumber == 1)
                                {
                                    if (es.ApparentCurrentPhaseA != 0)
                                    {
                                        Phase = "L1";
                                        CompPower = es.ApparentCurrentPhaseA * 220;
                                        ATriPower += CompPower;
                                    }
                                    else if (es.ApparentCurrentPhaseB != 0)
                                    {
                                        Phase = "L2";
                                        CompPower = es.ApparentCurrentPhaseB * 220;
                                        BTriPower += CompPower;
                                    }
                                    else
                                    {
                                        Phase = "L3";
                                        CompPower = es.ApparentCurrentPhaseC * 220;
                                        CTriPower += CompPower;
                                    }
                                }
                                else
                                {
                                    Phase = "L1,L2,L3";
                                    CompPower = es.ApparentCurrent * 3 * 220;
                                    TriPower += CompPower;
                                    SinglePhaseCurrent += es.ApparentCurrent;
                                }
                                if (type == ElectricalPhase.SinglePhase) Phase = "详上级";
                                CompPower /= 1000;
                                tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                                 0.1, TextAlignFlags.TEF_ALIGN_LEFT, Phase);
                                //绘制开关
                                string Kind = "S201-C10";
                                string FamilyName = null;
                                if (0 <= es.LoadName.IndexOf("照明"))//照明回路
                                {
                                    FamilyName = "微型断路器图例-横向";
                                    Kind = "S201-C" + es.Rating.ToString();
                                }
                                else//其他回路
                                {
                                    FamilyName = "微型漏电保护断路器图例-横向";
                                    Kind = "GS202-C" + es.Rating.ToString() + "/0.03  Δt<0.1s";
                                }
                                CreateFamilyInstance(FamilyName, new XYZ(Bx, By, 0));
                                x = Bx - 5;
                                // The breaker type starts 5 left of the symbol with a note width
                                // of 4 units per character. The circuit name goes at Cx + 30, the
                                // wire and conduit text at Cx + 40, and the load name just past
                                // the line end at Dx + 2.
                                tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                             Unit.ConvertToAPI(Kind.Length * 4, dut), TextAlignFlags.TEF_ALIGN_LEFT, Kind);
                                x = Cx + 30;
                                tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                                 0.1, TextAlignFlags.TEF_ALIGN_LEFT, es.Name);
                                //绘制导线
                                x += 10;
                                y = Ay + 5;
                                double CurrentKXX = x;
                                double CurrentKXY = y;
                                string strWire = GetWire(es);
                                strWire = es.WireType.Name + strWire;
                                string strTube = null;
                                if (0 <= es.LoadName.IndexOf("照明"))//照明回路
                                {
                                    strTube = GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.BRANCH_TUBE_TYPE, p) + "20" + GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.BRANCH_LAY_TYPE, p);
                                }
                                else//其他回路
                                {
                                    strTube = GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.BRANCH_TUBE_TYPE, p) + "25" + GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.BRANCH_LAY_TYPE, p);
                                }
                                // The wire and conduit texts share one note here, joined by two
                                // spaces, with a fixed width of 0.15 in internal units.
                                strWire = strWire + "  " + strTube;
                                tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(CurrentKXX, dut), Unit.ConvertToAPI(CurrentKXY, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                                 0.15, TextAlignFlags.TEF_ALIGN_LEFT, strWire);
                                x = Dx + 2;
                                tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                                 Unit.ConvertToAPI(ESysWidth + 20, dut), TextAlignFlags.TEF_ALIGN_LEFT, es.LoadName);
                                OutletLine.Append(new XYZ(Ax, Ay, 0), new XYZ(Bx, By, 0));//绘制出线线条
                                OutletLine.Append(new XYZ(Cx, Ay, 0), new XYZ(Dx, By, 0));//绘制出线线条
                                // The next row is 10 lower. After the loop, Ay is the first free
                                // row, which the SPD row uses.
                                Ay -= 10;
                                By = Ay;
                            }
                            // For example, Dx 160 and width 15 give a right edge of 175 when
                            // CurrentX is 0.
                            RightEdgeX = Dx+ESysWidth;
                            #region"SPD"
                            // The SPD adds one more row. It uses the breaker symbol at Bx with a
                            // fixed S204-C40 label, two label lines, and a 15-long line from Cx
                            // ending at the SPD symbol.
                            if ("是" == GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.HAS_SPD, p))
                            {
                                x = Ax + 3;
                                y = Ay + 5;
                                tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                         0.1, TextAlignFlags.TEF_ALIGN_LEFT, "L1L2L3");
                                //绘制开关
                                string Kind = "S204-C40";
                                string FamilyName = null;
                                FamilyName = "微型断路器图例-横向";
                                CreateFamilyInstance(FamilyName, new XYZ(Bx, By, 0));
                                x = Bx - 5;
                                tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                             Unit.ConvertToAPI(Kind.Length * 4, dut), TextAlignFlags.TEF_ALIGN_LEFT, Kind);
                                x = Cx + 10;
                                tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y + 3, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                                 0.1, TextAlignFlags.TEF_ALIGN_LEFT, "OVR RL6-63\n  40A/4P");
                                x = x + 35;
                                tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y - 3, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                                 0.1, TextAlignFlags.TEF_ALIGN_CENTER, "浪涌保护");
                                OutletLine.Append(new XYZ(Ax, CurrentY+Ay, 0), new XYZ(Bx, By, 0));//绘制出线线条
                                OutletLine.Append(new XYZ(Cx, Ay, 0), new XYZ(Cx+15, By, 0));//绘制出线线条
                                FamilyName = "SPD浪涌保护器图例-横向";
                                CreateFamilyInstance(FamilyName, new XYZ(Cx+15, By,0));
                            }
                            #endregion
                            #endregion
                            #region"配电箱"
                            // The board name sits in the 15-wide left strip, level with the middle
                            // of the rows: y1 = -24 - 10 - 5 × count - 5. For example, 4 counted
                            // rows give -59. The reserves are part of count here even though they
                            // draw no row.
                            x1 = CurrentX + 2;
                            y1 = CurrentY - 24 - 10 - 10.0 * nElecSysCount / 2 - 5;
                            x2 = CurrentX + 15 - 2;
                            y2 = y1;
                            BlockLine.Append(new XYZ(x1, y1, 0), new XYZ(x2, y2, 0));
                            x = CurrentX + 7.5;
                            y = y1 + 5;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                             0.1, TextAlignFlags.TEF_ALIGN_CENTER, fPanel.Name);
                            
                            //绘制配电箱电流等信息
                            // The reserves draw no row here but count in the total, as in the
                            // vertical layout.
                            double CompPowerS = ATriPower + BTriPower + CTriPower + TriPower + (fSinglePhaseReserved + fTriPhaseReserved) * 1000;//功率
                            CompPowerS /= 1000;


                            // The incoming line runs at the board-name level in two pieces,
                            // CurrentX + 20 to +30 and +40 to +50. That leaves the gap at +30 for
                            // the main breaker, and the line reaches Ax, where the vertical bus
                            // starts.
                            InletLine.Append(new XYZ(CurrentX + 15 + 5, y1, 0), new XYZ(CurrentX + 15 + 15, y1, 0));//绘制出线线条
                            InletLine.Append(new XYZ(CurrentX + 15 + 25, y1, 0), new XYZ(CurrentX + 15 + 35, y1, 0));//绘制出线线条

                            // The trunk cable text is centered at CurrentX + 40, y = -18, in the
                            // first cell of the header box.
                            x = CurrentX + 15 + 25;
                            y = CurrentY - 24 + 6;
                            //绘制干线导线
                            string strTrunkWire = GetTrunkWireType(type, CompPowerS * 1000, p);
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                               Unit.ConvertToAPI(strTrunkWire.Length * 4, dut), TextAlignFlags.TEF_ALIGN_CENTER, strTrunkWire);

                            //绘制开关
                            x1 = CurrentX + 15 + 15;
                            if ("是" == GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.HAS_IO, p))
                            {
                                CreateFamilyInstance("微型漏电保护断路器图例-横向", new XYZ(x1, y1, 0));
                                string IoSwitchText = "S1N-125/YO\n" + GetTriphaseSwitch(CompPowerS * 1000) + "A 3P";
                                // The IO module is dropped at least as far as its label is long,
                                // at 2 units per character. Otherwise it is dropped half the row
                                // span plus 8, so the module clears the breaker text. BottomY
                                // records its height for the frame.
                                double ioDrop = IoSwitchText.Length * 2;
                                // For example, with 4 counted rows the span term is 20 + 8 = 28. A
                                // 17-character label such as S1N-125/YO then 20A 3P gives 34, so
                                // the module drops 34.
                                if (ioDrop > (10.0 * nElecSysCount / 2 + 8))
                                {
                                    y2 = y1 - ioDrop;
                                }
                                else
                                {
                                    y2 = y1 - (10.0 * nElecSysCount / 2) - 8;
                                }
                                x1 = x1 + 5;
                                OutletLine.Append(new XYZ(x1, y1, 0), new XYZ(x1, y2, 0));
                                CreateFamilyInstance("消防IO模块", new XYZ(x1, y2, 0));
                                tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x1 - 2, dut), Unit.ConvertToAPI(y2 + 9, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                             0.1, TextAlignFlags.TEF_ALIGN_LEFT, IoSwitchText);
                                BottomY = y2 + 10;
                            }
                            else
                            {
                                // Without IO, the plain breaker symbol is used and its label goes
                                // 2 right of it and 9 above the incoming line.
                                CreateFamilyInstance("微型断路器图例-横向", new XYZ(x1, y1, 0));
                                tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x1 + 2, dut), Unit.ConvertToAPI(y1 + 9, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                                 0.1, TextAlignFlags.TEF_ALIGN_LEFT, "S1N-125\n" + GetTriphaseSwitch(CompPowerS * 1000) + "A 3P");
                                // Without IO, BottomY is simply the bottom of the circuit rows.
                                BottomY = CurrentY - 24 - 10 - (10 * nElecSysCount);
                            }
                            //干线导线连接
                            BusLine.Append(new XYZ(Ax, CurrentY - 24 - 15, 0), new XYZ(Ax, CurrentY - 24 - 15 - (10 * nElecSysCount), 0));
                            string[] CalcWord =  {
                                        "Pe=",
                                        CompPowerS.ToString("f2"),
                                        "KW\nKx=",
                                        GetCalcCoefficient(CompPowerS*1000).ToString(),
                                        "\nCosΦ=0.8\nIjs=",
                                        CurrentCalc(type,CompPowerS * 1000,GetCalcCoefficient(CompPowerS*1000)).ToString("f2"),
                                        "A"
                                     };
                         
                            string calculatedCurrent = CalcWord[0] + CalcWord[1] + CalcWord[2] + CalcWord[3] + CalcWord[4] + CalcWord[5] + CalcWord[6];
                            // The calculation text goes above the incoming line when the half span
                            // exceeds 20, which means more than 4 counted rows. Otherwise it goes
                            // into the header area at CurrentX + 85, y = -10.
                            if ((10.0 * nElecSysCount / 2) > 20)
                            {
                                tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(CurrentX + 15+15, dut), Unit.ConvertToAPI(y1 + (10.0 * nElecSysCount / 2) + 4, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                                 0.1, TextAlignFlags.TEF_ALIGN_LEFT, calculatedCurrent);
                            }
                            else
                            {
                                tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(CurrentX + 15 + 70, dut), Unit.ConvertToAPI(CurrentY -8-2, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                                 0.1, TextAlignFlags.TEF_ALIGN_LEFT, calculatedCurrent);
                            }

                            //编箱号文本
                            Ax = CurrentX + 15 + 10;
                            // The inner frame around the breakers and bus runs from CurrentX + 25
                            // to Cx + 28 and from y = -34 down to BottomY - 10. It is drawn as
                            // four separate segments.
                            Ay = CurrentY - 24 - 10;
                            Bx = Ax;
                            By = BottomY - 10;
                            PanelLine.Append(new XYZ(Ax, Ay, 0), new XYZ(Bx, By, 0));
                            Bx = Cx + 28;
                            Ay = By;
                            PanelLine.Append(new XYZ(Ax, Ay, 0), new XYZ(Bx, By, 0));
                            Ay = CurrentY - 24 - 10;
                            By = Ay;
                            PanelLine.Append(new XYZ(Ax, Ay, 0), new XYZ(Bx, By, 0));
                            Ax = Bx;
                            By = BottomY - 10;
                            PanelLine.Append(new XYZ(Ax, Ay, 0), new XYZ(Bx, By, 0));
                            // The outer frame and its header line enclose the whole board down to
                            // BottomY - 20, out to 10 past the right edge.
                            BottomY -= 5;
                            // The outer frame bottom is BottomY - 15 after the lowering above. For
                            // example, without IO and with 4 rows, BottomY -74 becomes -79 and the
                            // frame ends at -94. Then the divider at CurrentX + 15 and the title
                            // line at y = -8 are added.
                            Ax = CurrentX;
                            Ay = CurrentY;
                            Bx = Ax;
                            By = BottomY - 5 - 10;
                            PanelLine.Append(new XYZ(Ax, Ay, 0), new XYZ(Bx, By, 0));
                            Bx = RightEdgeX+10;
                            Ay = By;
                            PanelLine.Append(new XYZ(Ax, Ay, 0), new XYZ(Bx, By, 0));
                            Ay = CurrentY;
                            By = Ay;
                            PanelLine.Append(new XYZ(Ax, Ay, 0), new XYZ(Bx, By, 0));
                            Ax = Bx;
                            By = BottomY - 5 - 10;
                            PanelLine.Append(new XYZ(Ax, Ay, 0), new XYZ(Bx, By, 0));
                            Ax = CurrentX + 15;
                            Ay = CurrentY;
                            Bx = Ax;
                            By = BottomY - 5 - 10;
                            PanelLine.Append(new XYZ(Ax, Ay, 0), new XYZ(Bx, By, 0));
                            Ax = CurrentX;
                            Bx = RightEdgeX + 10;
                            Ay = CurrentY - 8;
                            By = Ay;
                            PanelLine.Append(new XYZ(Ax, Ay, 0), new XYZ(Bx, By, 0));
                            x = CurrentX + 7.5;
                            y = CurrentY - 8 + 5;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                             0.1, TextAlignFlags.TEF_ALIGN_CENTER, "箱子编号");
                            // The title is centered between CurrentX and RightEdgeX - 5. For
                            // example, a right edge of 175 puts it at 85.
                            x = CurrentX + (RightEdgeX + 10 - 15 - CurrentX) / 2;
                            tn = m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(x, dut), Unit.ConvertToAPI(y, dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),
                             0.1, TextAlignFlags.TEF_ALIGN_CENTER, "系统图");
                            #endregion
                            BlockLine.Draw();
                            BusLine.Draw();
                            InletLine.Draw();
                            OutletLine.Draw();
                            PanelLine.Draw();
                            // The next board starts 20 past this board's right edge. For example,
                            // 175 gives 195.
                            CurrentX = RightEdgeX + 10+ 10;
                        }
                    }
                }            
            }
            return Result.Succeeded;
        }
        /// <summary>
        /// Reads a board parameter by a fixed name and returns it as text. It takes the display
        /// string for YesNo parameters, the stored double formatted to one decimal for doubles, and
        /// AsString otherwise. If nothing was read, it falls back to KBG, SC, CC FC, FC, 否 or 0
        /// depending on ParaType. When several parameters share the name, the last one matched
        /// wins.
        /// </summary>
        private string GetPanelPara(DistributionBoxParaType ParaType, Autodesk.Revit.DB.Element element)
        {
            string ParaName = "支线穿管";
            string StrValue = null;
            double DValue = -1;
            switch (ParaType)
            {
                case DistributionBoxParaType.BRANCH_TUBE_TYPE:
                    ParaName = "支线穿管";
                    break;
                case DistributionBoxParaType.TRUNK_TUBE_TYPE:
                    ParaName = "干线穿管";
                    break;
                case DistributionBoxParaType.BRANCH_LAY_TYPE:
                    ParaName = "支线敷设方式";
                    break;
                case DistributionBoxParaType.TRUNK_LAY_TYPE:
                    ParaName = "干线敷设方式";
                    break;
                case DistributionBoxParaType.HAS_SPD:
                    ParaName = "是否加装SPD";
                    break;
                case DistributionBoxParaType.SINGLE_PHASE_RESERVED:
                    ParaName = "单相预留功率(KW)";
                    break;
                case DistributionBoxParaType.TRIPHASE_RESERVED:
                    ParaName = "三相预留功率(KW)";
                    break;
                case DistributionBoxParaType.HAS_IO:
                    ParaName = "是否加装IO模块";
                    break;
                default:break;
            }
            foreach (Autodesk.Revit.DB.Parameter p in element.Parameters)
            {
                if (ParaName == p.Definition.Name)
                {
                    // YesNo is tested before the storage type, so a yes/no parameter returns its
                    // display text. Callers compare that text with 是.
                    if (p.Definition.ParameterType == ParameterType.YesNo)
                    {
                        StrValue = p.AsValueString();
                    }
                    else if (p.StorageType == StorageType.Double)
                    {
                        DValue = p.AsDouble();
                    }
                    else
                    {
                        StrValue = p.AsString();
                    }
                }
            }
            // Defaults apply only when nothing was read. A matched text parameter whose AsString
            // is null also ends up here.
            if (StrValue == null && DValue == -1)//填未填的值设置为默认值
            {
                switch (ParaType)
                {
                    case DistributionBoxParaType.BRANCH_TUBE_TYPE:
                        StrValue = "KBG";
                        break;
                    case DistributionBoxParaType.TRUNK_TUBE_TYPE:
                        StrValue = "SC";
                        break;
                    case DistributionBoxParaType.BRANCH_LAY_TYPE:
                        StrValue = "CC FC";
                        break;
                    case DistributionBoxParaType.TRUNK_LAY_TYPE:
                        StrValue = "FC";
                        break;
                    case DistributionBoxParaType.HAS_IO:
                        StrValue = "否";
                        break;
                    case DistributionBoxParaType.HAS_SPD:
                        StrValue = "否";
                        break;
                    case DistributionBoxParaType.SINGLE_PHASE_RESERVED:
                        DValue = 0;
                        break;
                    case DistributionBoxParaType.TRIPHASE_RESERVED:
                        DValue = 0;
                        break;
                    default:
                        break;
                }
            }
            // A double read or defaulted to 0 or more is returned formatted to one decimal. For
            // example, 2.5 gives 2.5 and an unset reserve gives 0.0, which Double.Parse in the
            // drawing methods reads back as a number.
            if (DValue >= 0)
                return DValue.ToString("f1");
            else
                return StrValue;
        }
        /// <summary>
        /// Condenses a wire size string into count-by-size text. It finds each "-#", reads the
        /// single character before it as the count and the text up to the next comma as the size,
        /// and sums counts per size. For example, 2-#4,1-#4 gives 3X4. A string with no "-#" makes
        /// IndexOf return -1, and the Substring call then throws.
        /// </summary>
        private string GetWire(ElectricalSystem es)
        {
            string mStrWireSize = es.WireSizeString;//"4-#10AWG THWN Cu RIGID CONDUIT"
            Dictionary<string, int> keyStr = new Dictionary<string, int>();//导线分类总表
            int nBeginP = 0;//搜寻"-#"开始位置
            int nEndP = 0;//搜寻","开始位置
            string strNum;//导线根数或之前的值
            do
            {
                nBeginP = mStrWireSize.IndexOf("-#", nEndP);
                nEndP = mStrWireSize.IndexOf(",", nBeginP);
                strNum = mStrWireSize.Substring(nBeginP - 1, 1);
                string strKey;
                if (nEndP < 0) strKey = mStrWireSize.Substring(nBeginP + 2, mStrWireSize.Length - (nBeginP + 2));
                else strKey = mStrWireSize.Substring(nBeginP + 2, nEndP - (nBeginP + 2));//正线#数
                int current = Int32.Parse(strNum);
                if (keyStr.ContainsKey(strKey))
                {
                    current += keyStr[strKey];
                    keyStr.Remove(strKey);
                }
                keyStr.Add(strKey, current);//把同种规格母线加到总数里面
            } while (nEndP >= 0);
            strNum = null;
            mStrWireSize = null;
            foreach (string s in keyStr.Keys)
            {
                // Sizes are parsed as integers to order the text. A size larger than the previous
                // key is appended, and any other size is put in front. This means a size that
                // isn't an integer throws here once a second key exists.
                if (strNum == null || Int32.Parse(s) > Int32.Parse(strNum)) mStrWireSize += keyStr[s].ToString() + "X" + s;
                else mStrWireSize = keyStr[s].ToString() + "X" + s + mStrWireSize;
                strNum = s;
            }
            return mStrWireSize;
        }
        /// <summary>
        /// Places one instance of a detail component family at Coordinate, given in display units.
        /// The family must contain a type whose name equals the family name. If none is found,
        /// legendSymbol stays null, the call inside the try throws, and Failed is returned with
        /// nothing placed.
        /// </summary>
        private Result CreateFamilyInstance(string FamilyName, XYZ Coordinate)
        {
            FamilySymbol fs = null;
            FilteredElementCollector collector = new FilteredElementCollector(m_Doc);
            // The search runs over every detail-component symbol on each call. The first symbol
            // whose family name matches ends the scan, so each placement repeats the lookup.
            ICollection<Autodesk.Revit.DB.Element> eles = collector.OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_DetailComponents).ToElements();
            FamilySymbol legendSymbol = null;
            foreach (Autodesk.Revit.DB.Element element in eles)
            {
                fs = element as FamilySymbol;
                if (fs.Category != null && fs.Family.Name == FamilyName)
                {
                    List<FamilySymbol> legendSymbols = new List<FamilySymbol>();
                    foreach (ElementId id in fs.Family.GetFamilySymbolIds())
                    {
                        legendSymbols.Add((FamilySymbol)m_Doc.GetElement(id));
                    }
                    foreach (FamilySymbol symbol in legendSymbols)
                    {
                        if (symbol.Name == FamilyName)
                        {
                            legendSymbol = symbol;
                            break;
                        }
                    }
                    break;
                }
            }
            try
            {
                // A symbol must be active before NewFamilyInstance can place it, so an inactive
                // one found here is activated first.
                if (!legendSymbol.IsActive)
                {
                    legendSymbol.Activate();
                }
                //此处将单位转化成内置英尺后进行放置
                m_Doc.Create.NewFamilyInstance(new XYZ(Unit.ConvertToAPI(Coordinate.X, dut), Unit.ConvertToAPI(Coordinate.Y, dut), 0), legendSymbol, m_Doc.ActiveView);
            }
            catch (Exception e)
            {
                return Result.Failed;
            }
            return Result.Succeeded;
        }
        /// <summary>
        /// Maps board power in watts to a trunk cable text. Three-phase boards get YJV cables and
        /// all other phases get BV. Each is followed by the trunk tube type, a size and the laying
        /// method. Bands are inclusive at the top: for example, 20000 W falls in 15000–22000 and
        /// gives a 5X10 or 3X10 cable with size 32.
        /// </summary>
        private string GetTrunkWireType(ElectricalPhase Type, double Power, Autodesk.Revit.DB.Element element)
        {
            string temp;
            string strTubeType = GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.TRUNK_TUBE_TYPE, element);
            string strLayType = GetPanelPara(CreatePowerSupplySystem.DistributionBoxParaType.TRUNK_LAY_TYPE, element);
            if (Type == ElectricalPhase.ThreePhase)
            {
                if (Power <= 3000)
                {
                    temp = "YJV-5X6 " + strTubeType + "32 " + strLayType;
                }
                else if (Power <= 6000 && Power > 3000)
                {
                    temp = "YJV-5X6 " + strTubeType + "32 " + strLayType;
                }
                else if (Power <= 9000 && Power > 6000)
                {
                    temp = "YJV-5X6 " + strTubeType + "32 " + strLayType;
                }
                else if (Power <= 12000 && Power > 9000)
                {
                    temp = "YJV-5X6 " + strTubeType + "32 " + strLayType;
                }
                else if (Power <= 15000 && Power > 12000)
                {
                    temp = "YJV-5X6 " + strTubeType + "32 " + strLayType;
                }
                else if (Power <= 22000 && Power > 15000)
                {
                    temp = "YJV-5X10 " + strTubeType + "32 " + strLayType;
                }
                else if (Power <= 30000 && Power > 22000)
                {
                    temp = "YJV-5X10 " + strTubeType + "32 " + strLayType;
                }
                else if (Power <= 38000 && Power > 30000)
                {
                    temp = "YJV-5X16 " + strTubeType + "40 " + strLayType;
                }
                else if (Power <= 50000 && Power > 38000)
                {
                    temp = "YJV-4X25+1X16 " + strTubeType + "50 " + strLayType;
                }
                else if (Power <= 60000 && Power > 50000)
                {
                    temp = "YJV-4X35+1X16 " + strTubeType + "50 " + strLayType;
                }
                else if (Power <= 82000 && Power > 60000)
                {
                    temp = "YJV-4X50+1X25 " + strTubeType + "65 " + strLayType;
                }
                else if (Power <= 105000 && Power > 82000)
                {
                    temp = "YJV-4X70+1X35 " + strTubeType + "80 " + strLayType;
                }
                else if (Power <= 140000 && Power > 105000)
                {
                    temp = "YJV-4X95+1X50 " + strTubeType + "100 " + strLayType;
                }
                else if (Power <= 175000 && Power > 140000)
                {
                    temp = "YJV-4X150+1X95 " + strTubeType + "125 " + strLayType;
                }
                else if (Power <= 225000 && Power > 175000)
                {
                    temp = "YJV-4X185+1X95 " + strTubeType + "125 " + strLayType;
                }
                else if (Power > 225000)
                {
                    temp = "YJV-4X240+1X120 " + strTubeType + "150 " + strLayType;
                }
                else
                {
                    temp = "YJV-4X240+1X120 " + strTubeType + "150 " + strLayType;
                }
            }
            else
            {
                if (Power <= 3000)
                {
                    temp = "BV-3X6 " + strTubeType + "32 " + strLayType;
                }
                else if (Power <= 6000 && Power > 3000)
                {
                    temp = "BV-3X6 " + strTubeType + "32 " + strLayType;
                }
                else if (Power <= 9000 && Power > 6000)
                {
                    temp = "BV-3X6 " + strTubeType + "32 " + strLayType;
                }
                else if (Power <= 12000 && Power > 9000)
                {
                    temp = "BV-3X6 " + strTubeType + "32 " + strLayType;
                }
                else if (Power <= 15000 && Power > 12000)
                {
                    temp = "BV-3X6 " + strTubeType + "32 " + strLayType;
                }
                else if (Power <= 22000 && Power > 15000)
                {
                    temp = "BV-3X10 " + strTubeType + "32 " + strLayType;
                }
                else if (Power <= 30000 && Power > 22000)
                {
                    temp = "BV-3X10 " + strTubeType + "32 " + strLayType;
                }
                else if (Power <= 38000 && Power > 30000)
                {
                    temp = "BV-3X16 " + strTubeType + "40 " + strLayType;
                }
                else if (Power <= 50000 && Power > 38000)
                {
                    temp = "BV-2X25+1X16 " + strTubeType + "50 " + strLayType;
                }
                else if (Power <= 60000 && Power > 50000)
                {
                    temp = "BV-2X35+1X16 " + strTubeType + "50 " + strLayType;
                }
                else if (Power <= 82000 && Power > 60000)
                {
                    temp = "BV-2X50+1X25 " + strTubeType + "65 " + strLayType;
                }
                else if (Power <= 105000 && Power > 82000)
                {
                    temp = "BV-2X70+1X35 " + strTubeType + "80 " + strLayType;
                }
                else if (Power <= 140000 && Power > 105000)
                {
                    temp = "BV-2X95+1X50 " + strTubeType + "100 " + strLayType;
                }
                else if (Power <= 175000 && Power > 140000)
                {
                    temp = "BV-2X150+1X95 " + strTubeType + "125 " + strLayType;
                }
                else if (Power <= 225000 && Power > 175000)
                {
                    temp = "BV-2X185+1X95 " + strTubeType + "125 " + strLayType;
                }
                else if (Power > 225000)
                {
                    temp = "BV-2X240+1X120 " + strTubeType + "150 " + strLayType;
                }
                else
                {
                    temp = "BV-2X240+1X120 " + strTubeType + "150 " + strLayType;
                }
            }
            return temp;
        }
        /// <summary>
        /// Returns the three-phase breaker rating for a power in watts, using inclusive upper
        /// bounds. Up to 9000 gives 20, then 25, 32, 40, 50, 63, 80, 100, 125, 160, 200, 250 and
        /// 320 for bands ending at 12000 up to 225000, and 400 above that. For example, 12000 gives
        /// 25 and 12001 gives 32.
        /// </summary>
        private int GetTriphaseSwitch(double Power)
        {
            int temp;

            if (Power <= 3000)
            {
                temp = 20;
            }
            else if (Power <= 6000 && Power > 3000)
            {
                temp = 20;
            }
            else if (Power <= 9000 && Power > 6000)
            {
                temp = 20;
            }
            else if (Power <= 12000 && Power > 9000)
            {
                temp = 25;
            }
            else if (Power <= 15000 && Power > 12000)
            {
                temp = 32;
            }
            else if (Power <= 22000 && Power > 15000)
            {
                temp = 40;
            }
            else if (Power <= 30000 && Power > 22000)
            {
                temp = 50;
            }
            else if (Power <= 38000 && Power > 30000)
            {
                temp = 63;
            }
            else if (Power <= 50000 && Power > 38000)
            {
                temp = 80;
            }
            else if (Power <= 60000 && Power > 50000)
            {
                temp = 100;
            }
            else if (Power <= 82000 && Power > 60000)
            {
                temp = 125;
            }
            else if (Power <= 105000 && Power > 82000)
            {
                temp = 160;
            }
            else if (Power <= 140000 && Power > 105000)
            {
                temp = 200;
            }
            else if (Power <= 175000 && Power > 140000)
            {
                temp = 250;
            }
            else if (Power <= 225000 && Power > 175000)
            {
                temp = 320;
            }
            else if (Power > 225000)
            {
                temp = 400;
            }
            else
            {
                temp = 500;
            }
            return temp;
        }
        /// <summary>
        /// Returns the single-phase breaker rating for a power in watts, using inclusive upper
        /// bounds. Up to 1400 gives 10, then 16, 20, 25, 32, 40, 50, 63 and 80 for bands ending at
        /// 2000 up to 15000, and 100 above that. For example, 2500 falls in 2000–3000 and gives 20.
        /// </summary>
        private int GetSinglePhaseSwitch(double Power)
        {
            int temp;
            if (Power <= 1400)
            {
                temp = 10;
            }
            else if (Power <= 2000 && Power > 1400)
            {
                temp = 16;
            }
            else if (Power <= 3000 && Power > 2000)
            {
                temp = 20;
            }
            else if (Power <= 4000 && Power > 3000)
            {
                temp = 25;
            }
            else if (Power <= 6000 && Power > 4000)
            {
                temp = 32;
            }
            else if (Power <= 8000 && Power > 6000)
            {
                temp = 40;
            }
            else if (Power <= 10000 && Power > 8000)
            {
                temp = 50;
            }
            else if (Power <= 12000 && Power > 10000)
            {
                temp = 63;
            }
            else if (Power <= 15000 && Power > 12000)
            {
                temp = 80;
            }
            else if (Power > 15000)
            {
                temp = 100;
            }
            else
            {
                temp = 125;
            }
            return temp;
        }
        /// <summary>
        /// Returns the demand factor Kx for a power in watts. It is 1 up to 10000, then 0.9, 0.85,
        /// 0.8, 0.75, 0.7 and 0.65 for bands ending at 15000, 20000, 30000, 50000, 60000 and 90000.
        /// Anything above 90000 reaches 0.6 through the last two branches.
        /// </summary>
        private double GetCalcCoefficient(double Power)
        {
            double temp;

            if (Power <= 10000)
            {
                temp = 1;
            }
            else if (Power <= 15000 && Power > 10000)
            {
                temp = 0.9;
            }
            else if (Power <= 20000 && Power > 15000)
            {
                temp = 0.85;
            }
            else if (Power <= 30000 && Power > 20000)
            {
                temp = 0.8;
            }
            else if (Power <= 50000 && Power > 30000)
            {
                temp = 0.75;
            }
            else if (Power <= 60000 && Power > 50000)
            {
                temp = 0.7;
            }
            else if (Power <= 90000 && Power > 60000)
            {
                temp = 0.65;
            }
            else if (Power > 100000)
            {
                temp = 0.6;
            }
            else
            {
                temp = 0.6;
            }
            return temp;
        }
        /// <summary>
        /// Returns the computed current in A. Three-phase uses Power × Kx / (1.732 × 380 × 0.8),
        /// and single-phase uses Power × Kx / (220 × 0.8). For example, single-phase 8000 W with Kx
        /// 1 gives about 45.45 A. Any other phase value returns 0.
        /// </summary>
        private double CurrentCalc(ElectricalPhase Type, double Power, double Kx)
        {
            double temp = 0;
            switch (Type)
            {
                case ElectricalPhase.ThreePhase:
                    temp = Power * Kx / (1.732 * 380 * 0.8);
                    break;
                case ElectricalPhase.SinglePhase:
                    temp= Power * Kx / (220 * 0.8);
                    break;
                default:break;
            }
            return temp;
        }
        /// <summary>
        /// Selects which board parameter GetPanelPara reads. Each member maps to one parameter name
        /// there and to one default value.
        /// </summary>
        private enum DistributionBoxParaType
        {
            BRANCH_TUBE_TYPE,//支线穿管  
            TRUNK_TUBE_TYPE,//干线穿管	
            BRANCH_LAY_TYPE,//支线敷设方式 
            TRUNK_LAY_TYPE,//干线敷设方式
            HAS_SPD,//是否加装SPD	
            SINGLE_PHASE_RESERVED,//单相预留功率	
            TRIPHASE_RESERVED,//三相预留功率	
            HAS_IO,//是否加装IO模块
        }
        private enum FamilyType
        {
            SPD,
            MCB,
            RCBO,
            IOM,
        }
        
    }
}
