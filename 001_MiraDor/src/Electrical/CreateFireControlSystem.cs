/*
 * Draws a fire-alarm riser diagram as legend symbols, count labels and lines in the active Revit
 * view, built from the model's fire alarm devices. Execute gathers the devices and adds electrical
 * equipment whose Yes/No parameter "是否加装IO模块" reads "是". It groups them by level in rising
 * elevation, keeping only levels that have devices. Inside one transaction it loads the legend
 * families and lays out one 60-unit-high row per group, placing a column per device type from left
 * to right. It then adds the vertical trunks and the floor divider lines with level names. Layout
 * values are in the document's length display units and are converted only at placement. DrawLine
 * objects gather the segments and are drawn together after every row is laid out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using MiraDor.UI;

namespace MiraDor.Electrical
{
    /// <summary>
    /// The command opens and commits its own Transaction inside Execute. Its fields hold state that
    /// the helper methods read after Execute has set it.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    [Regeneration(RegenerationOption.Manual)]
    public class CreateFireControlSystem : IExternalCommand
    {
        /// <summary>
        /// Length display unit read at the start of Execute. Every layout number is expressed in it
        /// and converted with Unit.ConvertToAPI when a legend, text note or line is created.
        /// </summary>
        DisplayUnitType dut;

        /// <summary>
        /// Document of the active UI document, set in Execute before any helper is called.
        /// </summary>
        Document m_Doc;
        /// <summary>
        /// Levels sorted by rising elevation, stored by Execute so that GetLevelName can map a
        /// device's LevelId back to a level name.
        /// </summary>
        List<Element> m_Level;
        
        /// <summary>
        /// Returns Failed with a message when the model has no fire alarm devices or when anything
        /// in the drawing transaction throws. Otherwise it returns Succeeded, even if some legend
        /// placements failed.
        /// </summary>
        public Result Execute(ExternalCommandData CommandData, ref string message, ElementSet elements)
        {
            UIApplication app = CommandData.Application;
            m_Doc = app.ActiveUIDocument.Document;
            // 当前文件所在的绝对目录
            string startupPath = typeof(CreateFireControlSystem).Assembly.Location;
            string appStartupPath = Path.GetDirectoryName(startupPath);
            // Families are looked up one directory above the assembly's folder. For example, an
            // assembly in X\bin leads to X\Family\Electrical.
            string rootPath = Path.GetDirectoryName(appStartupPath);
            string familyPath = string.Format("{0}\\Family\\Electrical", rootPath);

            // Holds one ElementSet per level that has devices, in rising elevation order. Its
            // position in the list is the row index used for every y coordinate later.
            List<ElementSet> fireElementSet = new List<ElementSet>();
            UnitType ut = UnitType.UT_Length;
            Autodesk.Revit.DB.Units curDocUnits = m_Doc.GetUnits();
            // If the length format options cannot be read, layout falls back to decimal feet.
            // Every layout number below is in these display units and is converted with
            // Unit.ConvertToAPI only when placed.
            try
            {
                FormatOptions fo = curDocUnits.GetFormatOptions(ut);
                dut = fo.DisplayUnits;
            }
            catch (Exception)
            {
                dut = DisplayUnitType.DUT_DECIMAL_FEET;
            }
            FilteredElementCollector collector = new FilteredElementCollector(m_Doc);
            // Only family instances in the fire alarm device category pass, so loose elements of
            // that category are excluded.
            collector.OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_FireAlarmDevices);
            //过滤分类为消防设备，那么过滤器就是消防设备过滤器，只有消防设备的元素能通过滤波器
            IList<Element> fireAlarmDevices = collector.ToElements();
            //过滤拿到的就是系统中所有消防设备的数据!
            if (fireAlarmDevices == null || fireAlarmDevices.Count() == 0)
            {
                // This returns before any transaction is opened, so the document is left
                // unchanged.
                message = "系统中无消防设备";
                return Result.Failed;
            }
            // 搜寻电气设施中的配电箱
            FilteredElementCollector fireDisCollector = new FilteredElementCollector(m_Doc);
            fireDisCollector.OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_ElectricalEquipment);
            // 过滤器只是将所有电气设备过滤出来，通过参数“是否加装IO模块”来区分
            // 所有电气设备
            IList<Element> fireDistributions = fireDisCollector.ToElements();
            // A model without electrical equipment only gets a note added to the message. Drawing
            // continues with the fire alarm devices alone.
            if (fireDistributions == null || fireDistributions.Count() == 0)
            {
                message = message + "系统中无配电箱";
            }
            else
            {
                // 判断是否是消防设备
                foreach (Element e in fireDistributions)
                {
                    foreach (Parameter ep in e.Parameters)
                    {
                        // Only a Yes/No parameter with exactly this name counts. Its displayed
                        // value string, not its integer value, is compared with "是".
                        if (ep.Definition.Name == "是否加装IO模块" && ep.Definition.ParameterType == ParameterType.YesNo)
                        {
                            string pValue = ep.AsValueString();
                            if (pValue == "是")
                            {
                                // Flagged equipment joins the device list, so it is grouped by
                                // level like any device. It is drawn only if its family name later
                                // matches one of the lighting panel names.
                                fireAlarmDevices.Add(e);
                            }
                        }
                    }
                }
            }

            FilteredElementCollector levelCollector = new FilteredElementCollector(m_Doc);
            ICollection<Element> collection = levelCollector.OfClass(typeof(Level)).ToElements();
            List<Element> fireLevel = collection as List<Element>;
            // Rising elevation places the lowest level in row 0, which is the lowest y band of the
            // diagram.
            fireLevel.Sort((t1, t2) =>
            {
                Level level1 = t1 as Level;
                Level level2 = t2 as Level;
                if (level1.Elevation > level2.Elevation)
                    return 1;
                if (level1.Elevation < level2.Elevation)
                    return -1;
                return 0;
            });
            //排序楼层
            m_Level = fireLevel;
            foreach (Element e in fireLevel)
            {
                Level level = e as Level;
                if (level != null)
                {
                    //弹性数组
                    ElementSet floorDevices = null;
                    //图纸用消防设备                    
                    foreach (Element e2 in fireAlarmDevices)
                    {
                        
                        // A device with no LevelId is matched through the displayed value of its
                        // schedule level parameter, read under either the Chinese or the English
                        // name, against the level name. Every other device is matched by LevelId.
                        if (e2.LevelId.IntegerValue == ElementId.InvalidElementId.IntegerValue)
                        {
                            foreach (Parameter e2p in e2.Parameters)
                            {

                                if ("明细表标高" == e2p.Definition.Name || "Schedule Level" == e2p.Definition.Name)
                                {
                                    string levelName = e2p.AsValueString();
                                    // Matching is by name. If two levels share a name, the same
                                    // device is grouped under both.
                                    if (levelName == level.Name)
                                    {
                                        // The set is created only when the first device matches,
                                        // so a level without devices never produces a row.
                                        if (floorDevices == null)
                                            floorDevices = new ElementSet();

                                        floorDevices.Insert(e2);
                                    }
                                }
                            }
                        }
                        else if (e2.LevelId == level.Id)
                        {

                            if (floorDevices == null)
                                floorDevices = new ElementSet();

                            floorDevices.Insert(e2);
                        }
                    }

                    // Only non-empty sets become rows. Row numbers therefore count levels with
                    // devices, not all levels, and GetLevelName can rely on each set having a
                    // first element.
                    if (floorDevices != null && floorDevices.Size > 0)
                    {
                        fireElementSet.Add(floorDevices);
                    }
                }
            }
            // maxX grows to the widest device column of any row and sets the right end of the
            // floor lines. maxY stays 0 and is the bottom end of every trunk.
            double maxX = 0;
            double maxY = 0;
            int index = 0;
            double tmpN = 0;
            // All family loads, legends, notes and lines are made in this single transaction. An
            // exception inside the try rolls all of them back.
            using (Transaction tran = new Transaction(m_Doc, "生成消防系统图"))
            {
                tran.Start();
                try
                {
                    // 加载
                    m_Doc.LoadFamily(familyPath + "\\电气-广播模块-图例.rfa");
                    m_Doc.LoadFamily(familyPath + "\\电气-接线箱-图例.rfa");
                    m_Doc.LoadFamily(familyPath + "\\电气-声光报警器-图例.rfa");
                    m_Doc.LoadFamily(familyPath + "\\电气-输入输出模块-图例.rfa");
                    m_Doc.LoadFamily(familyPath + "\\电气-消防报警电话-图例.rfa");
                    m_Doc.LoadFamily(familyPath + "\\电气-消防广播-图例.rfa");
                    m_Doc.LoadFamily(familyPath + "\\电气-消火栓启泵按钮-图例.rfa");
                    m_Doc.LoadFamily(familyPath + "\\电气-信号隔离器-图例.rfa");
                    m_Doc.LoadFamily(familyPath + "\\电气-烟感探测器-图例.rfa");
                    m_Doc.LoadFamily(familyPath + "\\电气-烟温复合探测器-图例.rfa");
                    m_Doc.LoadFamily(familyPath + "\\电气-带电话插孔手动报警按钮-图例.rfa");

                    // 电源干线的x坐标
                    double baseLinePosX = maxX + 10;
                    // 信号干线的x坐标
                    double wireBaseX = baseLinePosX + 5;
                    // 电话干线的x坐标
                    double telBaseX = wireBaseX + 5;
                    // 广播干线的x坐标
                    double broadBaseX = telBaseX + 5;

                    // Because maxX is still 0 here, the trunks sit at x = 10 (power), 15 (signal),
                    // 20 (telephone) and 25 (broadcast), and these positions stay fixed for all
                    // rows.
                    tmpN = 0;
                    double posY = maxY;
                    double posX = maxX;
                    double tmpX = maxX;
                    double tmpY = maxY;
                    double telX;
                    double deviceX;
                    // -1 means no row has telephones or manual buttons (maxX0), or broadcast
                    // devices (maxY0). In that case the matching trunk is not drawn at all.
                    int maxX0 = -1;
                    int maxY0 = -1;
                    int nIndex = 0;
                    string tmpFamily;
                    Element elTmp = null;

                    // There is one DrawLine per line style, each given dut. Layout code only
                    // appends segments, and each collector is drawn once at the end.
                    DrawLine lineFireMainPower = new DrawLine(m_Doc, LineStyleType.E_MAINPOWER_LINE, dut);
                    DrawLine lineFireMainSignal = new DrawLine(m_Doc, LineStyleType.E_MAINSIGNAL_LINE, dut);
                    DrawLine lineFireMainTel = new DrawLine(m_Doc, LineStyleType.E_MAINTEL_LINE, dut);
                    DrawLine lineFireMainBroad = new DrawLine(m_Doc, LineStyleType.E_MAINBROADCAST_LINE, dut);
                    DrawLine lineBroadLinePower = new DrawLine(m_Doc, LineStyleType.E_POWER_LINE, dut);
                    DrawLine lineBroadLineSignal = new DrawLine(m_Doc, LineStyleType.E_SIGNAL_LINE, dut);
                    DrawLine lineBroadLineTel = new DrawLine(m_Doc, LineStyleType.E_TEL_LINE, dut);
                    DrawLine lineBroadLineBroad = new DrawLine(m_Doc, LineStyleType.E_BROADCAST_LINE, dut);
                    DrawLine lineFireLine = new DrawLine(m_Doc, LineStyleType.LEVEL_LINE, dut);
                    // Each pass lays out one row. Branch lines, legends and labels are drawn at
                    // fixed offsets above the row's base line y = nIndex * 60.
                    foreach (ElementSet floorDevices in fireElementSet)
                    {
                        posX = baseLinePosX;
                        posY = maxY;
                        telX = telBaseX;
                        // Device columns start at x = 65 and normally step 20 to the right in a
                        // fixed order: telephone, manual button, hydrant button, sound-light
                        // alarm, smoke detector, combined detector, then one column per IO module.
                        deviceX = broadBaseX + 40;
                        // For example, the third row (nIndex = 2) gets tmpN = 120, so its signal
                        // branch runs at y = 165 and its power branch at y = 170.
                        tmpN = nIndex * 60;

                        ElementSet fireIsolation = new ElementSet();//信号隔离器
                        ElementSet fireBroadCastBox = new ElementSet();//广播
                        ElementSet fireButtonBox = new ElementSet(); //消火栓启泵按钮
                        ElementSet firewarmApparatus = new ElementSet();//声光报警器
                        ElementSet fireSmokeBox = new ElementSet();//烟感探测器
                        ElementSet fireUnionBox = new ElementSet();//烟温复合探测器
                        ElementSet fireControlBox = new ElementSet();//消防控制模块
                        ElementSet fireAlarmBox = new ElementSet();//接线箱
                        ElementSet fireTelCradle = new ElementSet(); //消防电话
                        ElementSet hand = new ElementSet(); //手动报警按钮
                        List<Element> fireDisBox = new List<Element>();
                        foreach (Element e in floorDevices)
                        {
                            FamilyInstance fi = e as FamilyInstance;
                            if (fi != null)
                            {
                                string tmpName = fi.Symbol.Family.Name;
                                // Family names are matched by substring in this else-if order, so
                                // each element lands in the first category it matches. Elements
                                // matching none of them are not drawn.
                                if (tmpName.IndexOf("消防-接线箱") >= 0)
                                {
                                    fireAlarmBox.Insert(e);
                                }
                                else if (tmpName.IndexOf("消防-手动报警按钮") >= 0)
                                {
                                    hand.Insert(e);
                                    // Records the highest floor index that has manual alarm
                                    // buttons or fire phones. The telephone trunk is later drawn
                                    // only up to that row.
                                    maxX0 = nIndex;
                                }
                                else if (tmpName.IndexOf("消防-声光报警器") >= 0)
                                {
                                    firewarmApparatus.Insert(e);
                                }
                                else if (tmpName.IndexOf("消防-烟感探测器") >= 0)
                                {
                                    fireSmokeBox.Insert(e);
                                }
                                else if (tmpName.IndexOf("消防-烟温复合探测器") >= 0)
                                {
                                    fireUnionBox.Insert(e);
                                }
                                else if (tmpName.IndexOf("消防-消防信号隔离器") >= 0)
                                {
                                    fireIsolation.Insert(e);
                                }
                                else if (tmpName.IndexOf("消防-IC模块") >= 0)
                                {
                                    fireControlBox.Insert(e);
                                }
                                else if (tmpName.IndexOf("消防-广播") >= 0)
                                {
                                    fireBroadCastBox.Insert(e);
                                    // Records the highest floor index that has broadcast
                                    // devices, as maxX0 does for manual alarm buttons.
                                    maxY0 = nIndex;
                                }
                                else if (tmpName.IndexOf("消防-消防电话") >= 0)
                                {
                                    fireTelCradle.Insert(e);
                                    maxX0 = nIndex;
                                }
                                else if (tmpName.IndexOf("消防-消火栓启泵按钮") >= 0)
                                {
                                    fireButtonBox.Insert(e);
                                }
                                else if (tmpName.IndexOf("应急照明箱") >= 0 || tmpName.IndexOf("照明配电箱") >= 0)
                                {
                                    fireDisBox.Add(e);
                                }
                            }
                        }
                        // 按类型放置设备
                        // 广播
                        if (fireBroadCastBox.Size > 0)
                        {
                            // When the floor has a junction box, the broadcast branch passes
                            // through a broadcast module legend at broadBaseX + 10, labelled with
                            // a count of 1. The speaker legend then sits 20 past the module.
                            // Without a junction box, the speaker sits 34 past the broadcast
                            // trunk.
                            if (fireAlarmBox.Size > 0)
                            {
                                // With broadBaseX = 25 the module sits at x = 35. Verticals at x =
                                // 33 (from y 45) and x = 37 (from y 50) drop to y 29 above the row
                                // base. A feed from x 25 to 31 runs at y 25, and the module legend
                                // is placed at y 29 with a label "1" at y 21.
                                double broadModuleX = broadBaseX + 10;
                                posX = broadModuleX - 2;
                                posY = 45 + tmpN;
                                tmpX = posX;
                                tmpY = posY - 16;
                                lineBroadLineBroad.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, tmpY, 0));
                                posX = broadModuleX + 2;
                                posY = 50 + tmpN;
                                tmpX = posX;
                                lineBroadLineBroad.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, tmpY, 0));
                                posX = broadBaseX;
                                posY = 25 + tmpN;
                                tmpX = broadModuleX - 4;
                                tmpY = posY;
                                lineBroadLineBroad.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, tmpY, 0));
                                CreateFamilyInstance("电气-广播模块-图例", new XYZ(broadModuleX, tmpY + 4, 0));
                                m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(broadModuleX,dut),Unit.ConvertToAPI(tmpY-4,dut),0), new XYZ(1, 0, 0), new XYZ(1, 0, 0),  Unit.ConvertToAPI(10,dut), 
													Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,1.ToString());

                                // The speaker branch then starts just right of the module at x
                                // 39.1 and ends at 59.1. Without a module it runs from the trunk
                                // at 25 to 59.
                                posX = broadModuleX + 4.1;
                                tmpX = posX + 20;
                            }
                            else
                            {
                                posX = broadBaseX;
                                tmpX = posX + 34;
                            }

                            // The speaker branch runs at y 25 above the row base and then drops 5
                            // to y 20, where the speaker legend goes. Its count label is placed 8
                            // units lower.
                            posY = 25 + tmpN;
                            tmpY = posY;
                            lineBroadLineBroad.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, tmpY, 0));
                            posX = tmpX;
                            tmpY = posY - 5;
                            lineBroadLineBroad.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, tmpY, 0));
                            CreateFamilyInstance("电气-消防广播-图例", new XYZ(posX, tmpY, 0));
                            m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(posX,dut),Unit.ConvertToAPI(tmpY-8,dut),0), new XYZ(1,0,0), new XYZ(1,0,0),  Unit.ConvertToAPI(10,dut), 
													Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,fireBroadCastBox.Size.ToString());
                            // This shifts every later device column 10 to the right, for example
                            // from 65 to 75, so the columns clear the speaker drop near x 59.
                            deviceX += 10;
                        }
                        //电话
                        if (fireTelCradle.Size > 0)
                        {
                            // The telephone branch runs at y 35 from the telephone trunk to 5
                            // short of the column. A drop at the column then goes from y 45 to 40,
                            // where the legend sits. Without broadcast this is x 20 to 60, with
                            // the column at 65.
                            posX = telX;
                            posY = 35 + tmpN;
                            tmpX = deviceX - 5;
                            tmpY = posY;
                            lineBroadLineTel.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, tmpY, 0));
                            posX = deviceX;
                            posY = 45 + tmpN;
                            tmpX = posX;
                            tmpY = posY - 5;
                            lineBroadLineTel.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, tmpY, 0));
                            CreateFamilyInstance("电气-消防报警电话-图例", new XYZ(posX, tmpY, 0));
                            m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(posX,dut),Unit.ConvertToAPI(tmpY-11,dut),0), new XYZ(1,0,0), new XYZ(1,0,0),  Unit.ConvertToAPI(10,dut), 
													Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,fireTelCradle.Size.ToString());
                            // After this, telX differs from telBaseX, which tells the
                            // manual-button block below that a telephone column already exists in
                            // this row.
                            telX = tmpX + 10;
                            deviceX += 20;
                        }

                        //手动报警按钮带电话插孔
                        if (hand.Size > 0)
                        {
                            // telX still equal to telBaseX means no phone column was drawn on this
                            // floor, so the button branch starts at the telephone trunk. Otherwise
                            // it starts 15 past the previous column, continuing the earlier branch.
                            if (telX == telBaseX)
                            {
                                posX = telX;
                            }
                            else
                            {
                                // For example, with the phone column at 65, deviceX is now 85. The
                                // button branch runs from 70 to 80 at y 35 above the row base, and
                                // the button column sits at 85.
                                posX = deviceX - 20 + 5;
                            }

                            posY = 35 + tmpN;
                            tmpX = deviceX - 5;
                            tmpY = posY;
                            lineBroadLineTel.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, tmpY, 0));
                            posX = deviceX;
                            posY = 45 + tmpN;
                            tmpX = posX;
                            tmpY = posY - 5;
                            lineBroadLineTel.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, tmpY, 0));
                            CreateFamilyInstance("电气-带电话插孔手动报警按钮-图例", new XYZ(posX, tmpY, 0));
                            m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(posX,dut),Unit.ConvertToAPI(tmpY-11,dut),0), new XYZ(1,0,0), new XYZ(1,0,0),  Unit.ConvertToAPI(10,dut), 
													Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,hand.Size.ToString());
                            telX = tmpX + 10;
                            deviceX += 20;
                        }
                        //消火栓启泵按钮
                        if (fireButtonBox.Size > 0)
                        {
                            // The hydrant button has only a signal drop, from y 45 to 40 at its
                            // column, with no power connection.
                            posX = deviceX;
                            posY = 45 + tmpN;
                            tmpX = posX;
                            tmpY = posY - 5;
                            lineBroadLineSignal.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, tmpY, 0));
                            CreateFamilyInstance("电气-消火栓启泵按钮-图例", new XYZ(posX, tmpY, 0));
                            m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(posX,dut),Unit.ConvertToAPI(tmpY-11,dut),0), new XYZ(1,0,0), new XYZ(1,0,0),  Unit.ConvertToAPI(10,dut), 
													Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,fireButtonBox.Size.ToString());
                            deviceX += 20;
                        }
                        //声光报警器
                        if (firewarmApparatus.Size > 0)
                        {
                            // The sound-light alarm gets a signal drop 2 left of its column,
                            // coming from the signal branch at y 45.
                            posX = deviceX - 2;
                            posY = 45 + tmpN;
                            tmpX = posX;
                            tmpY = posY - 5;
                            lineBroadLineSignal.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, tmpY, 0));
                            posX = deviceX + 2;
                            posY = 50 + tmpN;
                            tmpX = posX;
                            // tmpY is still 40 above the row base from the signal drop, so this
                            // power drop runs from the power branch at y 50 down to 40, 2 right of
                            // the column.
                            lineBroadLinePower.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, tmpY, 0));
                            CreateFamilyInstance("电气-声光报警器-图例", new XYZ(deviceX, tmpY, 0));
                            m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(deviceX,dut),Unit.ConvertToAPI(tmpY-11,dut),0), new XYZ(1,0,0), new XYZ(1,0,0),  Unit.ConvertToAPI(10,dut), 
													Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,firewarmApparatus.Size.ToString());
                            deviceX += 20;
                        }
                        //烟感探测器
                        if (fireSmokeBox.Size > 0)
                        {
                            posX = deviceX;
                            posY = 45 + tmpN;
                            tmpX = posX;
                            tmpY = posY - 5;
                            lineBroadLineSignal.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, tmpY, 0));
                            CreateFamilyInstance("电气-烟感探测器-图例", new XYZ(posX, tmpY, 0));
                            m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(posX,dut),Unit.ConvertToAPI(tmpY-11,dut),0), new XYZ(1,0,0), new XYZ(1,0,0),  Unit.ConvertToAPI(10,dut), 
													Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,fireSmokeBox.Size.ToString());
                            deviceX += 20;
                        }
                        //烟温复合探测器
                        if (fireUnionBox.Size > 0)
                        {
                            posX = deviceX;
                            posY = 45 + tmpN;
                            tmpX = posX;
                            tmpY = posY - 5;
                            lineBroadLineSignal.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, tmpY, 0));

                            CreateFamilyInstance("电气-烟温复合探测器-图例", new XYZ(posX, tmpY, 0));
                            m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(posX,dut),Unit.ConvertToAPI(tmpY-11,dut),0), new XYZ(1,0,0), new XYZ(1,0,0),  Unit.ConvertToAPI(10,dut), 
													Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,fireUnionBox.Size.ToString());
                            deviceX += 20;
                        }

                        //输入输出设备
                        int c0 = 0;
                        // IO modules are paired by position with the row's lighting panels. The
                        // i-th module gets the i-th panel when there is one, and panels beyond the
                        // module count are not drawn.
                        Element[] panels = fireDisBox.ToArray();
                        foreach (Element ce in fireControlBox)
                        {
                            tmpFamily = "";
                            elTmp = null;
                            if (panels.Length > c0)
                                elTmp = panels[c0];
                            posX = deviceX - 2;
                            posY = 45 + tmpN;
                            tmpX = posX;
                            tmpY = posY - 5;
                            lineBroadLineSignal.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, tmpY, 0));
                            posX = deviceX + 2;
                            posY = 50 + tmpN;
                            tmpX = posX;
                            lineBroadLinePower.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, tmpY, 0));
                            // Every module gets its own column, with its own signal and power
                            // drops and a label that is always "1". This is unlike other types,
                            // which share one column with a count.
                            CreateFamilyInstance("电气-输入输出模块-图例", new XYZ(deviceX, tmpY, 0));
                            m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(deviceX+8,dut),Unit.ConvertToAPI(tmpY-4,dut),0), new XYZ(1,0,0), new XYZ(1,0,0),  Unit.ConvertToAPI(10,dut), 
													Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,1.ToString());
                            if (elTmp != null)
                            {
                                FamilyInstance fi = (elTmp as FamilyInstance);
                                string tmpName = fi.Symbol.Family.Name;
                                tmpFamily = "";
                                // The emergency lighting name is checked first, so a family name
                                // containing both words uses the emergency panel legend.
                                if (tmpName.IndexOf("应急照明箱") >= 0)
                                    tmpFamily = "应急照明箱";
                                else if (tmpName.IndexOf("照明配电箱") >= 0)
                                    tmpFamily = "照明配电箱";

                                // The panel legend goes 10 below the module, using a detail family
                                // named exactly after the matched word. These names are not loaded
                                // in this transaction, so they must already exist in the document
                                // for the placement to succeed. Its label shows the panel
                                // instance's Name.
                                CreateFamilyInstance(tmpFamily, new XYZ(deviceX, tmpY - 10, 0));

                                m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(deviceX+8,dut),Unit.ConvertToAPI(tmpY-5,dut),0), new XYZ(1,0,0), new XYZ(1,0,0),  Unit.ConvertToAPI(10,dut), 
														Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,fi.Name);
                            }
                            deviceX += 20;
                            c0++;
                        }
                        //信号隔离器
                        if (fireIsolation.Size > 0)
                        {
                            // With wireBaseX = 15, the isolator branch runs from 15 to 47 at y 45
                            // above the row base. The legend goes at (51, 49) and the count at
                            // (57, 43), and the signal branch resumes at x 55.
                            posX = wireBaseX;
                            posY = 45 + tmpN;
                            tmpX = posX + 32;
                            tmpY = posY;
                            lineBroadLineSignal.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, tmpY, 0));

                            CreateFamilyInstance("电气-信号隔离器-图例", new XYZ(tmpX + 4, tmpY + 4, 0));
                            m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(tmpX+10,dut),Unit.ConvertToAPI(tmpY - 2,dut),0), new XYZ(1,0,0), new XYZ(1,0,0),  Unit.ConvertToAPI(10,dut), 
													Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,fireIsolation.Size.ToString());
                            posX = tmpX + 8;
                        }
                        else
                        {
                            posX = wireBaseX;
                        }

                        posY = 45 + tmpN;
                        // Both branches end 10 past the last column, because deviceX was already
                        // advanced 20 beyond it. For example, a row with only a smoke detector at
                        // 65 has deviceX = 85, so the branches end at 75.
                        tmpX = deviceX - 10;
                        tmpY = posY;
                        lineBroadLineSignal.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, tmpY, 0));
                        posX = baseLinePosX;
                        posY = 50 + tmpN;
                        tmpX = deviceX - 10;
                        tmpY = posY;
                        // The power branch always starts at the power trunk, x 10, at y 50 above
                        // the row base, whether or not an isolator was drawn.
                        lineBroadLinePower.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, tmpY, 0));

                        // 增加接线盒图例
                        CreateFamilyInstance("电气-接线箱-图例", new XYZ(baseLinePosX - 10, tmpN + 55, 0));
                        m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(baseLinePosX-50,dut),Unit.ConvertToAPI(tmpN+15,dut),0), new XYZ(1,0,0), new XYZ(1,0,0),  Unit.ConvertToAPI(10,dut), 
													Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,"JXX");

                        // nIndex advances once per drawn row, so it matches the index used later
                        // for the floor lines and level names.
                        nIndex++;

                        // The largest deviceX of any row becomes the right end of all floor lines.
                        if (maxX < deviceX)
                            maxX = deviceX;
                    }

                    // 干线
                    posX = baseLinePosX;
                    // tmpN still holds the last row's offset. The power trunk therefore runs from
                    // the last row's power branch down to y = 0, and the signal trunk does the
                    // same from y 45.
                    posY = 50 + tmpN;
                    tmpX = posX;
                    lineFireMainPower.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, maxY, 0));

                    posX = wireBaseX;
                    posY = 45 + tmpN;
                    tmpX = posX;
                    lineFireMainSignal.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, maxY, 0));
                    // The telephone trunk runs only up to the telephone branch height of the
                    // highest floor with manual buttons or phones. For example, maxX0 = 3 gives
                    // y = 215.
                    if (maxX0 >= 0)
                    {
                        posX = telBaseX;
                        posY = 35 + maxX0 * 60;
                        tmpX = posX;
                        lineFireMainTel.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, maxY, 0));
                    }
                    // For example, maxY0 = 0 gives a broadcast trunk from y 35 down to 0, passing
                    // the broadcast branch at y 25.
                    if (maxY0 >= 0)
                    {
                        posX = broadBaseX;
                        posY = 35 + maxY0 * 60;
                        tmpX = posX;
                        lineFireMainBroad.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, maxY, 0));
                    }
                    index = 0;
                    // 生成楼层名称文字
                    foreach (ElementSet tmpEs in fireElementSet)
                    {
                        string levelName = GetLevelName(tmpEs);
                        posX = baseLinePosX - 80;
                        posY = index * 60;
                        tmpX = maxX;
                        lineFireLine.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, posY, 0));

                        m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(posX+5,dut),Unit.ConvertToAPI(posY+5,dut),0), new XYZ(1,0,0), new XYZ(1,0,0),  Unit.ConvertToAPI(10,dut), 
													Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,levelName);
                        index++;
                    }
                    // A last divider closes the top of the diagram. Three rows, for example, give
                    // lines at y 0, 60, 120 and 180.
                    posX = baseLinePosX - 80;
                    posY = index * 60;
                    tmpX = maxX;
                    lineFireLine.Append(new XYZ(posX, posY, 0), new XYZ(tmpX, posY, 0));

                    // The collectors are drawn only after every row and trunk has been appended,
                    // and still inside the transaction.
                    lineFireMainPower.Draw();
                    lineFireMainSignal.Draw();
                    lineFireMainTel.Draw();
                    lineFireMainBroad.Draw();
                    lineBroadLinePower.Draw();
                    lineBroadLineSignal.Draw();
                    lineBroadLineTel.Draw();
                    lineBroadLineBroad.Draw();
                    lineFireLine.Draw();
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    // The rollback also discards the families loaded and every legend and note
                    // placed so far.
                    message = ex.Message;
                    tran.RollBack();
                    return Result.Failed;
                }
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Returns the level name shown for a row. The row's first element decides, since grouping
        /// put all of its elements on one level. The set must be non-empty, and m_Level must
        /// already be set by Execute.
        /// </summary>
        string GetLevelName(ElementSet eleSet)
        {
            Element e = null;
            string strLevel = "";
            // Takes only the first element enumerated and stops.
            foreach (Element e2 in eleSet)
            {
                e = e2;
                break;
            }
            // The schedule level parameter is read under either the Chinese or the English name,
            // as in the grouping. If it is not found, an empty string is returned.
            if (e.LevelId.IntegerValue == ElementId.InvalidElementId.IntegerValue)
            {
                foreach (Parameter e2p in e.Parameters)
                {
                    if ("明细表标高" == e2p.Definition.Name || "Schedule Level" == e2p.Definition.Name)
                    {
                        strLevel = e2p.AsValueString();
                        break;
                    }
                }
            }
            else
            {
                // A device with a LevelId is named by looking up that id in m_Level. An empty
                // string is returned if no level matches.
                foreach (Element el0 in m_Level)
                {
                    Level level = el0 as Level;
                    if (e.LevelId.IntegerValue == level.Id.IntegerValue)
                    {
                        strLevel = level.Name;
                        break;
                    }
                }
            }
            return strLevel;
        }

        /// <summary>
        /// Places a legend in the active view. It finds a detail component symbol whose family name
        /// equals FamilyName, then takes that family's type whose name also equals FamilyName.
        /// Coordinates are in display units. It returns Failed instead of throwing, and Execute
        /// does not check the result.
        /// </summary>
        Result CreateFamilyInstance(string FamilyName, XYZ Coordinate)
        {
            FamilySymbol sy0 = null;
            FilteredElementCollector fec = new FilteredElementCollector(m_Doc);
            // The symbols are searched again on every call, so symbols loaded earlier in the same
            // transaction are found.
            ICollection<Element> lfs = fec.OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_DetailComponents).ToElements();
            FamilySymbol legendSymbol = null;
            foreach (Element element in lfs)
            {
                sy0 = element as FamilySymbol;
                if (sy0.Category != null
                    && sy0.Family.Name == FamilyName)
                {
                    List<FamilySymbol> legendSymbols = new List<FamilySymbol>();
                    foreach (ElementId oid in sy0.Family.GetFamilySymbolIds())
                        legendSymbols.Add(m_Doc.GetElement(oid) as FamilySymbol);
                    foreach (FamilySymbol symbol in legendSymbols)
                    {
                        if (symbol.Name == FamilyName)
                        {
                            legendSymbol = symbol;
                            break; //break foreach
                        }
                    }
                    // The search stops at the first family whose name matches, even if none of its
                    // types carry the same name. In that case legendSymbol stays null.
                    break; //break foreach
                }
            }
            try
            {
                // A null legendSymbol throws here and is caught, returning Failed. A symbol that
                // has not been placed before must be activated before an instance can be created
                // from it.
                if (!legendSymbol.IsActive)
                {
                    legendSymbol.Activate();
                }
                // The instance is created in the active view with Z = 0, using X and Y converted
                // from display units to internal units.
                m_Doc.Create.NewFamilyInstance(new XYZ(Unit.ConvertToAPI(Coordinate.X,dut),Unit.ConvertToAPI(Coordinate.Y,dut),0), legendSymbol, m_Doc.ActiveView);
            }
            catch (Exception)
            {
                return Result.Failed;
            }
            return Result.Succeeded;
        }
		/// <summary>
        /// 获得与传入设备相连的消防设备
        /// </summary>
        /// <param name="connector">传入的设备连接件</param>
        /// <returns></returns>
        static Element GetConnectedFireAlarmDevice(Connector connector)
        {
            // Returns null when the connector has no end connector that belongs to another
            // element.
            Element connectedElement = null;
            Connector connectedConnector = null;
            // AllRefs lists the connectors this connector is joined to. The first end connector
            // owned by a different element is taken.
            ConnectorSet connectors = connector.AllRefs; // reference source
            foreach (Connector c in connectors)
            {
                // 端点连接件类型
                if (c.ConnectorType == ConnectorType.End)
                {
                    // 如果是本元素则不作处理
                    if (!c.Owner.Id.IntegerValue.Equals(connector.Owner.Id.IntegerValue))
                    {
                        connectedConnector = c;
                        break;
                    }
                }
            }

            // The connected element is the owner of that connector. A non-family-instance owner is
            // handled through the wire branch below.
            if (connectedConnector != null)
            {
                Element element = connectedConnector.Owner;
                // 非族实例时视为导线，取导线连接件的所有者
                if (element as FamilyInstance == null)
                {
                    // Here the owner is cast to Wire, and element is replaced by the owner of the
                    // last connector enumerated from that wire's connector manager.
                    Wire wire = element as Wire;
                    ConnectorSet wireConnectors = wire.ConnectorManager.Connectors;
                    foreach (Connector connector1 in wireConnectors)
                    {
                        element = connector1.Owner;
                    }
                }
                connectedElement = element;
            }
            return connectedElement;
        }
    }
}
