/*
 * Builds a schematic drainage diagram in the active Revit view from a list of plumbing systems.
 * For each system, Traverse picks a root element and grows a TreeNode tree by following
 * connectors. It then classifies each pipe as stand, horizontal or home pipe and assigns it a
 * level, merges and rearranges nodes, lays out 2D points for each node, and queues lines and text
 * notes. The pieces share state: m_Level holds the filtered levels in ascending order,
 * m_startingElementNode is the first root and its level is the vertical origin, and
 * m_GlobalRightBottom moves right after each system. Line segments collect in three DrawLine
 * buffers and are drawn at the end, followed by one floor line per kept level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Selection;
using System.Drawing;
using MiraDor.PlumbingUnit;
namespace MiraDor.Plumbing.Drainage
{
    /// <summary>
    /// 表示排水图纸工具的类
    /// </summary>
    public class TraversalTree
    {
		#region 常量数据	
		/// <summary>
        /// 默认的楼层高度
        /// </summary>
        private const double DefaultLevelHeight = 10.0;
        /// <summary>
        /// 立管之间默认的距离
        /// </summary>
        private const double DefaultStandPipeDistance = 10.0;
		#endregion
		#region 变量
		/// <summary>
        /// 当前文档
        /// </summary>
        private Document m_Doc;
        /// <summary>
        /// Revit中的系类
        /// </summary>
        private List<MEPSystem> m_system;
        /// <summary>
        /// 起始的节点
        /// </summary>
        private TreeNode m_startingElementNode;
        /// <summary>
        /// 全局最右下角节点的坐标
        /// </summary>
        private XYZ m_GlobalRightBottom;
        /// <summary>
        /// 项目中的所有标高
        /// </summary>
        private List<Level> m_Level;
        /// <summary>
        /// 最大的楼层标高
        /// </summary>
        private Level m_MaxLevel;
        /// <summary>
        /// 项目中所有的立管
        /// </summary>
        private List<TreeNode> m_StandPipe;
        /// <summary>
        /// 当前项目中的单位样式
        /// </summary>
        private DisplayUnitType m_Dut;
        /// <summary>
        /// 绘制管线的类
        /// </summary>
        private DrawLine DrainageLine;
        /// <summary>
        /// 绘制标高的类
        /// </summary>
        private DrawLine LevelLine;
        /// <summary>
        /// 绘制注释线的类
        /// </summary>
        private DrawLine AnnotationLine;
		#endregion
		#region 构造函数
		/// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="activeDocument">当前的文档对象</param>
        /// <param name="system">所有要绘制的排水系统</param>
        public TraversalTree(Document activeDocument, List<MEPSystem> system)
        {
            // Only the document and system list come from the caller. Every other collection
            // starts empty and is filled below or during Traverse.
            m_Doc = activeDocument;
            m_system = system;
            m_Level = new List<Level>();
            m_StandPipe = new List<TreeNode>();
            m_GlobalRightBottom = new XYZ(0, 0, 0);
            // Left null so that the first system's root, set in Traverse, becomes the shared
            // origin for every vertical offset.
            m_startingElementNode = null;
            //获取当前项目中的单位样式
            UnitType ut = UnitType.UT_Length;
            // The length display unit read here is handed to every DrawLine buffer and to each
            // Unit.ConvertToAPI call. Diagram coordinates are built in these units.
            Units UnitsInfo = m_Doc.GetUnits();
            FormatOptions FormatInfo;
            try
            {
                // GetFormatOptions is asked for the length format of the project units.
                FormatInfo = UnitsInfo.GetFormatOptions(ut);
                m_Dut = FormatInfo.DisplayUnits;
            }
            catch (Exception)
            {
                // If the length format cannot be read, decimal feet are used, so coordinates
                // passed to Unit.ConvertToAPI are then taken as feet.
                m_Dut = DisplayUnitType.DUT_DECIMAL_FEET;
            }
            // Each buffer keeps its own line style and holds appended segments until its Draw
            // call, so drainage, level and annotation lines are flushed separately.
            DrainageLine = new DrawLine(m_Doc, LineStyleType.P_DRAINAGE_LINE, m_Dut);
            LevelLine = new DrawLine(m_Doc, LineStyleType.LEVEL_LINE, m_Dut);
            AnnotationLine = new DrawLine(m_Doc, LineStyleType.P_ANNOTATION_LINE, m_Dut);
            //获取所有的标高
            FilteredElementCollector collector = new FilteredElementCollector(m_Doc);
            // Collects every Level element in the project, before any filtering.
            List<Element> Leveles = collector.OfClass(typeof(Level)).ToElements().ToList();
            // Sorts levels by ascending Elevation. Every later lookup relies on this order: it
            // walks m_Level from index 0 and treats the first larger elevation as the level above.
            Leveles.Sort(delegate(Element t1, Element t2)
            {
                Level t1Level = (t1 as Level);
                Level t2Level = (t2 as Level);
                return t1Level.Elevation > t2Level.Elevation ? 1 : (t1Level.Elevation < t2Level.Elevation ? -1 : 0);
            });
            Element[] arrEle = Leveles.ToArray();
            // Taken from the full sorted array before filtering, so m_MaxLevel is the highest
            // level even when the filter drops it. The project must contain at least one level,
            // because the last array element is read.
            m_MaxLevel = (arrEle[arrEle.Length - 1] as Level);
            //进行标高的过滤
            for (int i = 0; i < arrEle.Length; i++)
            {
                //判断是否包含中文
                Char[] Name = (arrEle[i] as Level).Name.ToCharArray();
                // A level is dropped only if its name contains a character in the CJK Unified
                // Ideographs range and it sits less than 1.64 from its lower or upper neighbour.
                // Example: levels at 0, 1.0 and 12.0 where the middle one has such a name: 1.0 - 0
                // = 1.0 < 1.64, so it is dropped. Neighbours are taken from the unfiltered array.
                bool isChinese = false;
                for (int j = 0; j < Name.Length; j++)
                {
                    if (Name[j] >= 0x4E00 && Name[j] <= 0x9FBB)
                    {
                        // The character test alone is not enough; the gap test against the
                        // neighbour below or above must also hold before the level is marked.
                        if ((i - 1 >= 0 && ((arrEle[i] as Level).Elevation - (arrEle[i - 1] as Level).Elevation) < 1.64)
                            || (i + 1 < arrEle.Length && ((arrEle[i + 1] as Level).Elevation - (arrEle[i] as Level).Elevation < 1.64)))
                        {
                            isChinese = true;
                            break;
                        }
                    }
                }
                if (!isChinese)
                {
                    // Kept levels are added in array order, so m_Level stays sorted by elevation.
                    m_Level.Add(arrEle[i] as Level);
                }
            }
        }
		#endregion
		#region 公共方法

		#region 遍历的方法
		/// <summary>
        /// 树的遍历方法
        /// </summary>
        public void Traverse()
        {
            // Each system is built, laid out and queued completely before the next one starts.
            // Later systems are placed to the right of earlier ones through m_GlobalRightBottom.
            foreach (var system in m_system)
            {
                //开始遍历的第一个节点
                TreeNode startingPointNode = GetStartingElementNode(system);
                // Only the first root is kept. GetLevelRefY and GetCurrentElementNodeRefY measure
                // every Y offset from this node's Level, including those of later systems.
                if (m_startingElementNode == null)
                {
                    m_startingElementNode = startingPointNode;
                }
                //获取起始节点的标高
                LocationCurve startingCurve = GetElementById(startingPointNode.Id).Location as LocationCurve;
                // The root is either a pipe, which has a LocationCurve, or base equipment, which
                // has a LocationPoint.
                XYZ startEndPoint = startingCurve != null ? startingCurve.Curve.GetEndPoint(0) : (GetElementById(startingPointNode.Id).Location as LocationPoint).Point;
                // A pipe root takes its level from its start point's Z, and base equipment from its
                // location point.
                startingPointNode.Level = GetElementLevel(startEndPoint.Z);
                //自顶向下
                Traverse(system, startingPointNode);
                //先从上到下获取所有的立管
                GetAllStandPipeNode(startingPointNode);
                //从跟开始遍历获取管段所属的类型
                TraversalPipeType(startingPointNode);
                // Must run after TraversalPipeType, which sets the PipeType and Level values this
                // merge step compares.
                TraversalPipeType1(startingPointNode);
                //遍历检查立管的偏移
                TraversalAndCheckStandPipeOffset(startingPointNode);
                // Unlike the check inside TraversalPipeType, this pass also covers horizontal
                // children whose stand-pipe parent is the root, and it sees the tree after merging
                // and rearranging. Layout follows only after the tree shape is final, because
                // OrganizationSystemLine reads parents' points.
                TraversalAndCheckHomePipe(startingPointNode);
                //对系统图进行排布
                OrganizationSystemLine(startingPointNode, 0);

                //移动最右下角值
                m_GlobalRightBottom = new XYZ(startingPointNode.RightBottom.X + 8, startingPointNode.RightBottom.Y, 0);
                //绘制当前排水系统图
                CreateSystemLine(startingPointNode);
            }
            //绘制所有排水管
            DrawLine();
            //绘制中间标高
            DrawLevelLine();
        }
        #endregion
		#region 树的遍历方法
		/// <summary>
        /// 树的遍历方法
        /// </summary>
        private void TraversalPipeType(TreeNode elementNode)
        {
            //计算当前管段的类型
            Element element = GetElementById(elementNode.Id);
            // Only pipes are classified here. The root may be base equipment, which keeps the
            // PipeType it already had.
            if (element is Pipe)
            {
                //判断是横管还是立管
                Pipe pipe = element as Pipe;
                LocationCurve pipecurve = pipe.Location as LocationCurve;
                XYZ StartPoint = pipecurve.Curve.GetEndPoint(0);
                XYZ EndPoint = pipecurve.Curve.GetEndPoint(1);
                // Any Z difference above 0.0001 makes a stand pipe, so sloped pipes count as stand
                // pipes too. Example: start Z 10.0 and end Z 9.98 differ by 0.02, giving
                // STAND_PIPE.
                if (Math.Abs(StartPoint.Z - EndPoint.Z) > 0.0001)
                {
                    elementNode.PipeType = TreeNode.PipeObjectType.STAND_PIPE;
                }
                else if (Math.Abs(StartPoint.X - EndPoint.X) > 0.0001 || Math.Abs(StartPoint.Y - EndPoint.Y) > 0.0001)
                {
                    //两根管道的标高是不能一样的
                    if (Math.Abs(StartPoint.Z - EndPoint.Z) < 1E-06)
                    {
                        // A pipe whose Z difference lies between 1E-06 and 0.0001, or which has no
                        // XY extent, gets neither type here.
                        elementNode.PipeType = TreeNode.PipeObjectType.HORIZONTAL_PIPE;
                    }
                }
            }
            // Children of a non-root stand pipe are tested for a home branch before the recursion
            // descends into them.
            foreach (TreeNode childNode in elementNode.ChildNodes)
            {
                if (elementNode.Parent != null && elementNode.PipeType == TreeNode.PipeObjectType.STAND_PIPE)
                {
                    // Each child node is a pipe, because AppendChildren only ever adds pipe nodes
                    // as children, so this cast holds.
                    Pipe currentPipe = GetElementById(childNode.Id) as Pipe;
                    LocationCurve currentPipeCurve = currentPipe.Location as LocationCurve;
                    XYZ currentStartPoint = currentPipeCurve.Curve.GetEndPoint(0);
                    XYZ currentEndPoint = currentPipeCurve.Curve.GetEndPoint(1);
                    if (Math.Abs(currentStartPoint.X - currentEndPoint.X) > 0.0001 || Math.Abs(currentStartPoint.Y - currentEndPoint.Y) > 0.0001)
                    {
                        //两根管道的标高是不能一样的
                        if (Math.Abs(currentStartPoint.Z - currentEndPoint.Z) < 1E-06)
                        {
                            //判断是否是家禽支管
                            double CurrentLevelHeight = GetCurrentElementLevelHeight(childNode);
                            double NextLevelHeight = GetCurrentElementNextLevelHeight(childNode);
                            // The floor band comes from the child's start point. If the child and
                            // all its descendants lie inside that band, the branch becomes a
                            // single home pipe.
                            if (ifHomePipe(childNode, CurrentLevelHeight, NextLevelHeight))
                            {
                                childNode.PipeType = TreeNode.PipeObjectType.HOME_PIPE;
                                // Clearing the children makes the whole home branch draw as one
                                // stub. The continue that follows skips recursing into the branch.
                                childNode.ChildNodes.Clear();
                                SetPipeLevel(childNode);
                                continue;
                            }
                        }
                    }
                }
                TraversalPipeType(childNode);
            }
            // The level is set post-order, after all children have been classified.
            SetPipeLevel(elementNode);
        }
        /// <summary>
        /// 树的遍历方法
        /// </summary>
        private void TraversalPipeType1(TreeNode elementNode)
        {
            //清理所有的重复立管节点
            bool changed = false;
            // Collapses runs of same-size pipes. While the node has exactly one child that is not
            // a home pipe, and that child has the same diameter and Level, the child is removed
            // and its children are adopted. Example: A→B→C, all with one diameter and one level:
            // the first pass gives A→C, the second gives A→(C's children).
            do
            {
                changed = false;
                // A node with two or more children is never merged into, so branch points survive.
                if (elementNode.ChildNodes.Count == 1)
                {
                    // The loop only fetches the single child from the list.
                    TreeNode temp = null;
                    foreach (TreeNode childNode in elementNode.ChildNodes)
                    {
                        temp = childNode;
                    }
                    if (temp.PipeType != TreeNode.PipeObjectType.HOME_PIPE)
                    {
                        Pipe currentPipe = GetElementById(temp.Id) as Pipe;
                        Pipe parentPipe = GetElementById(elementNode.Id) as Pipe;
                        // parentPipe is null when the node is base equipment, so the root is never
                        // merged with its child.
                        if (parentPipe != null && parentPipe.Diameter == currentPipe.Diameter && temp.Level.Id == elementNode.Level.Id)
                        {
                            changed = true;
                            elementNode.ChildNodes.Clear();
                            if (temp.ChildNodes.Count > 0)
                            {
                                foreach (TreeNode childNode in temp.ChildNodes)
                                {
                                    elementNode.ChildNodes.Add(childNode);
                                    // Adopted grandchildren are re-parented, so later upward walks
                                    // through Parent skip the removed node.
                                    childNode.Parent = elementNode;
                                }
                            }
                            //修改标高数据
                            TreeNode currentNode = null;
                            // Walks up past INHERIT_PARENT nodes to the nearest ancestor with a
                            // concrete type. That ancestor receives the absorbed child's level.
                            if (elementNode.PipeType == TreeNode.PipeObjectType.INHERIT_PARENT)
                            {
                                currentNode = elementNode.Parent;
                                while (currentNode.PipeType == TreeNode.PipeObjectType.INHERIT_PARENT)
                                {
                                    currentNode = currentNode.Parent;
                                }
                            }
                            else
                            {
                                currentNode = elementNode;
                            }
                            if (currentNode.PipeType == TreeNode.PipeObjectType.STAND_PIPE)
                            {
                                // Only a stand pipe takes the level. When currentNode is the node
                                // itself, the value is unchanged, because the merge required equal
                                // level Ids.
                                currentNode.Level = temp.Level;
                            }
                        }
                    }
                }
            } while (changed);
            // Recursion runs after merging, so it visits the adopted grandchildren rather than the
            // removed child.
            foreach (TreeNode childNode in elementNode.ChildNodes)
            {
                TraversalPipeType1(childNode);
            }
        }
        /// <summary>
        /// 树的遍历方法
        /// </summary>
        private void TraversalAndCheckHomePipe(TreeNode elementNode)
        {
            //如果当前节点的父节点是立管,那么后判断是否是家禽支管
            if (elementNode.Parent != null && elementNode.Parent.PipeType == TreeNode.PipeObjectType.STAND_PIPE && elementNode.PipeType == TreeNode.PipeObjectType.HORIZONTAL_PIPE)
            {
                double CurrentLevelHeight = GetCurrentElementLevelHeight(elementNode);
                double NextLevelHeight = GetCurrentElementNextLevelHeight(elementNode);
                // Same band test as in TraversalPipeType, using the band of this node's start
                // point. A match turns the node into a childless home pipe.
                if (ifHomePipe(elementNode, CurrentLevelHeight, NextLevelHeight))
                {
                    elementNode.PipeType = TreeNode.PipeObjectType.HOME_PIPE;
                    // Clearing the children here means the loop below does not descend into the
                    // home branch.
                    elementNode.ChildNodes.Clear();
                }
            }
            foreach (TreeNode childNode in elementNode.ChildNodes)
            {
                TraversalAndCheckHomePipe(childNode);
            }
        }
        /// <summary>
        /// 树的遍历方法
        /// </summary>
        private void TraversalAndCheckStandPipeOffset(TreeNode elementNode)
        {
            //如果当前节点是立管,而且有多个子节点
            if (elementNode.ChildNodes.Count > 1 && elementNode.PipeType == TreeNode.PipeObjectType.STAND_PIPE)
            {
                TreeNode temp = null;
                foreach (TreeNode childNode in elementNode.ChildNodes)
                {
                    // The horizontal child must share the parent's level and have exactly one
                    // child; that child is then checked.
                    if (childNode.ChildNodes.Count == 1 && childNode.PipeType == TreeNode.PipeObjectType.HORIZONTAL_PIPE && elementNode.Level.Id == childNode.Level.Id)
                    {
                        temp = null;
                        foreach (TreeNode node in childNode.ChildNodes)
                        {
                            temp = node;
                            break;
                        }
                        // If the grandchild is a stand pipe on a different level, the horizontal
                        // offset is dropped and the grandchild becomes a direct child of this
                        // node. It is appended at the end, which changes the sibling order.
                        if (temp.PipeType == TreeNode.PipeObjectType.STAND_PIPE && temp.Level.Id != childNode.Level.Id)
                        {
                            elementNode.ChildNodes.Remove(childNode);
                            elementNode.ChildNodes.Add(temp);
                            temp.Parent = elementNode;
                            // The break is required because the list is modified inside its own
                            // foreach. At most one change happens per visit.
                            break;
                        }
                    }
                    if (childNode.PipeType == TreeNode.PipeObjectType.STAND_PIPE)
                    {
                        // A stand-pipe child with no children is removed, again only one per
                        // visit.
                        if (childNode.ChildNodes.Count == 0)
                        {
                            elementNode.ChildNodes.Remove(childNode);
                            break;
                        }
                    }
                }
            }
            // Recursion sees the list after any change above.
            foreach (TreeNode childNode in elementNode.ChildNodes)
            {
                TraversalAndCheckStandPipeOffset(childNode);
            }
        }
        /// <summary>
        /// 对系统图中的线条进行处理
        /// </summary>
        /// <param name="elementNode"></param>
        /// <returns></returns>
        public double OrganizationSystemLine(TreeNode elementNode, int ChildNodeNum)
        {
            //radius表示一根立管的右下角边界位置
            double radius = 0;
            //计算当前管段的长度
            Element element = GetElementById(elementNode.Id);
            // Only pipes get diagram points. Other nodes are only re-marked in the branches
            // further down.
            if (element is Pipe)
            {
                Pipe pipe = element as Pipe;
                LocationCurve pipecurve = pipe.Location as LocationCurve;
                XYZ StartPoint = pipecurve.Curve.GetEndPoint(0);
                XYZ EndPoint = pipecurve.Curve.GetEndPoint(1);
                TreeNode parentNode = elementNode.Parent;
                //基准点
                XYZ measuredPoint = new XYZ(m_GlobalRightBottom.X, 0, 0);
                if (elementNode.Parent != null)
                {
                    // Walks up past INHERIT_PARENT, INHERIT_CHILD and HOME_PIPE ancestors to the
                    // nearest stand or horizontal pipe. The loop leaves measuredPoint at that
                    // ancestor's last point, so each pipe is drawn starting where its drawn
                    // ancestor ends.
                    while (!(parentNode.PipeType == TreeNode.PipeObjectType.STAND_PIPE || parentNode.PipeType == TreeNode.PipeObjectType.HORIZONTAL_PIPE))
                    {
                        parentNode = parentNode.Parent;
                    }
                    foreach (XYZ v in parentNode.LinesEndPoint)
                    {
                        measuredPoint = v;
                    }
                }
                else
                {
                    // The root starts at the current right edge, at the Y offset of its level. For
                    // the first system this is the origin level, so Y is 0.
                    measuredPoint = new XYZ(m_GlobalRightBottom.X, GetLevelRefY(elementNode.Level), 0);
                }
                //如果当前节点是立管
                if (elementNode.PipeType == TreeNode.PipeObjectType.STAND_PIPE)
                {
                    //第一个点的修改
                    XYZ StandPipePoint = measuredPoint;
                    //添加立管点
                    elementNode.LinesEndPoint.Add(measuredPoint);
                    //第二个点的设置
                    //如果有父亲节点,判断当前节点的高度是否高与父亲节点
                    bool isUpslope = false;
                    // A non-root stand pipe compares its parent's start Z with its own start Z to
                    // decide whether it rises.
                    if (elementNode.Parent != null && GetElementById(elementNode.Parent.Id) is Pipe)
                    {
                        LocationCurve parentCurve = (GetElementById(elementNode.Parent.Id) as Pipe).Location as LocationCurve;
                        XYZ parentStartPoint = parentCurve.Curve.GetEndPoint(0);
                        if (parentStartPoint.Z < StartPoint.Z)
                        {
                            isUpslope = true;
                        }
                        else
                        {
                            isUpslope = false;
                        }
                    }
                    else
                    {
                        // With no pipe parent, only the first child decides the direction, because
                        // both outcomes break out of the loop.
                        foreach (TreeNode childNode in elementNode.ChildNodes)
                        {
                            LocationCurve childCurve = (GetElementById(childNode.Id) as Pipe).Location as LocationCurve;
                            XYZ childStartPoint = childCurve.Curve.GetEndPoint(0);
                            if (childStartPoint.Z > StartPoint.Z)
                            {
                                isUpslope = true;
                                break;
                            }
                            else
                            {
                                isUpslope = false;
                                break;
                            }
                        }
                    }
                    //如果立管有父亲节点需要设置一个计算方式
                    if (elementNode.Parent == null)
                    {
                        // A root stand pipe is drawn DefaultStandPipeDistance long. Example:
                        // measuredPoint (0, 0) rising gives a second point (0, 10); falling gives
                        // (0, -10).
                        if (isUpslope)
                        {
                            elementNode.LinesEndPoint.Add(new XYZ(measuredPoint.X, measuredPoint.Y + DefaultStandPipeDistance, 0));
                        }
                        else
                        {
                            elementNode.LinesEndPoint.Add(new XYZ(measuredPoint.X, measuredPoint.Y - DefaultStandPipeDistance, 0));
                        }
                    }
                    else
                    {
                        // A non-root stand pipe ends at its level's offset plus 2. The level comes
                        // from its higher endpoint when rising and its lower endpoint otherwise.
                        // Example: the origin is level index 0 and the top lies in index 2, giving
                        // 2 * 10 + 2 = 22.
                        double Y = GetCurrentElementNodeRefY(elementNode, isUpslope) + 2;
                        //做出Y的偏移
                        StandPipePoint = new XYZ(StandPipePoint.X, Y, 0);
                        //添加立管的右边点
                        elementNode.LinesEndPoint.Add(StandPipePoint);
                    }
                    //添加节点的偏移位置
                    elementNode.RightBottom = new XYZ(measuredPoint.X, measuredPoint.Y, 0);
                }
                else if (elementNode.PipeType == TreeNode.PipeObjectType.HORIZONTAL_PIPE)
                {
                    //管线横向偏置
                    XYZ HorizontalPipe = measuredPoint;
                    //管段纵向偏置
                    if (ChildNodeNum > 0)
                    {
                        // Siblings after the first step down 2, but only if that stays at or above
                        // their level's line. Example: measured Y 22 and level offset 20: 20 >=
                        // 20, so Y becomes 20.
                        if ((HorizontalPipe.Y - 2) >= GetLevelRefY(elementNode.Level))
                        {
                            HorizontalPipe = new XYZ(measuredPoint.X, measuredPoint.Y - 2, 0);
                        }
                    }
                    // The first point is added for every horizontal pipe, including sibling
                    // indexes above 2, which get no further points.
                    elementNode.LinesEndPoint.Add(HorizontalPipe);
                    //设置横向管段的偏移使立管对齐
                    if (elementNode.Parent == null)
                    {
                        // A root horizontal pipe runs DefaultStandPipeDistance to the right.
                        elementNode.LinesEndPoint.Add(new XYZ(measuredPoint.X + DefaultStandPipeDistance, measuredPoint.Y, 0));
                    }
                    else
                    {
                        // An only child steps down 2 first when its parent is horizontal, then
                        // runs 5 to the right.
                        if (elementNode.Parent.ChildNodes.Count == 1)
                        {
                            if (elementNode.Parent.PipeType == TreeNode.PipeObjectType.HORIZONTAL_PIPE)
                            {
                                HorizontalPipe = new XYZ(HorizontalPipe.X, HorizontalPipe.Y - 2, 0);
                                elementNode.LinesEndPoint.Add(HorizontalPipe);
                            }
                            HorizontalPipe = new XYZ(HorizontalPipe.X + 5, HorizontalPipe.Y, 0);
                            elementNode.LinesEndPoint.Add(HorizontalPipe);
                        }
                        else
                        {
                            // Siblings fan out by their index. Index 0 may rise 2, index 1 may jog
                            // to 15 past the ancestor's right edge and rise 2, index 2 drops 2.
                            // Each then clears the ancestor's right edge.
                            switch (ChildNodeNum)
                            {
                                case 0:
                                    // Index 0 rises only while it stays within 3 of its level's
                                    // offset. Example: offset 20 and Y 20: 22 <= 23, so Y becomes
                                    // 22.
                                    double noLevelRefY = GetLevelRefY(elementNode.Level) + 3;
                                    if ((HorizontalPipe.Y + 2) <= noLevelRefY)
                                    {
                                        HorizontalPipe = new XYZ(HorizontalPipe.X, HorizontalPipe.Y + 2, 0);
                                        elementNode.LinesEndPoint.Add(HorizontalPipe);
                                    }
                                    // parentNode here is the nearest drawn ancestor found earlier.
                                    // If its right edge already reaches this X, the pipe moves to
                                    // 5 past that edge so branches do not overlap.
                                    if (parentNode.RightBottom != null && parentNode.RightBottom.X >= HorizontalPipe.X)
                                    {
                                        HorizontalPipe = new XYZ(parentNode.RightBottom.X + 5, HorizontalPipe.Y, 0);
                                    }
                                    else
                                    {
                                        HorizontalPipe = new XYZ(HorizontalPipe.X + 5, HorizontalPipe.Y, 0);
                                    }
                                    elementNode.LinesEndPoint.Add(HorizontalPipe);
                                    break;
                                case 1:
                                    // When the ancestor's edge is in the way, the second sibling
                                    // first moves to 15 past it, then adds a point 2 higher at the
                                    // same X.
                                    if (parentNode.RightBottom.X >= HorizontalPipe.X)
                                    {
                                        HorizontalPipe = new XYZ(parentNode.RightBottom.X + 15, HorizontalPipe.Y, 0);
                                        elementNode.LinesEndPoint.Add(HorizontalPipe);
                                        HorizontalPipe = new XYZ(HorizontalPipe.X, HorizontalPipe.Y + 2, 0);
                                    }
                                    else
                                    {
                                        HorizontalPipe = new XYZ(HorizontalPipe.X + 5, HorizontalPipe.Y, 0);
                                    }
                                    elementNode.LinesEndPoint.Add(HorizontalPipe);
                                    break;
                                case 2:
                                    // The third sibling adds a point 2 lower before its horizontal
                                    // run.
                                    HorizontalPipe = new XYZ(HorizontalPipe.X, HorizontalPipe.Y - 2, 0);
                                    elementNode.LinesEndPoint.Add(HorizontalPipe);
                                    if (parentNode.RightBottom.X >= HorizontalPipe.X)
                                    {
                                        HorizontalPipe = new XYZ(parentNode.RightBottom.X + 5, HorizontalPipe.Y, 0);
                                    }
                                    else
                                    {
                                        HorizontalPipe = new XYZ(HorizontalPipe.X + 5, HorizontalPipe.Y, 0);
                                    }
                                    elementNode.LinesEndPoint.Add(HorizontalPipe);
                                    break;
                            }
                        }
                    }
                    //添加节点的偏移位置
                    elementNode.RightBottom = new XYZ(HorizontalPipe.X, HorizontalPipe.Y, 0);
                }
                else if (elementNode.PipeType == TreeNode.PipeObjectType.INHERIT_PARENT)
                {
                    XYZ InHeritPipe = measuredPoint;
                    //管段纵向偏置
                    Pipe parentPipe = GetElementById(elementNode.Parent.Id) as Pipe;
                    LocationCurve parentCurve = parentPipe.Location as LocationCurve;
                    XYZ parentStartPoint = parentCurve.Curve.GetEndPoint(0);
                    if (StartPoint.Z <= parentStartPoint.Z)
                    {
                        InHeritPipe = new XYZ(InHeritPipe.X, GetCurrentElementNodeRefY(elementNode, false) - 1, 0);
                    }
                }
                else if (elementNode.PipeType == TreeNode.PipeObjectType.HOME_PIPE)
                {
                    //管线横向偏置
                    XYZ HomePipe = measuredPoint;
                    // A home pipe is a short stub from its start to 4 units right.
                    // CreateSystemLine places a fitting at the stub's end.
                    elementNode.LinesEndPoint.Add(HomePipe);
                    HomePipe = new XYZ(HomePipe.X + 4, HomePipe.Y, 0);
                    elementNode.LinesEndPoint.Add(HomePipe);
                }
            }
            else if (elementNode.Parent != null && GetElementById(elementNode.Parent.Id) is Pipe)
            {
                // A non-pipe node under a pipe parent is marked INHERIT_PARENT, so upward walks
                // skip it.
                elementNode.PipeType = TreeNode.PipeObjectType.INHERIT_PARENT;
            }
            else if (elementNode.ChildNodes != null && elementNode.ChildNodes.Count == 1)
            {
                foreach (TreeNode childNode in elementNode.ChildNodes)
                {
                    if (GetElementById(childNode.Id) is Pipe)
                    {
                        // A non-pipe node with a single pipe child is marked INHERIT_CHILD.
                        elementNode.PipeType = TreeNode.PipeObjectType.INHERIT_CHILD;
                    }   
                }
            }
            // Each child gets its position in the current list as ChildNodeNum. AppendChildren
            // sorted the list by ascending diameter, though TraversalAndCheckStandPipeOffset may
            // have appended entries since.
            int ChileNodeNum = 0;
            foreach (TreeNode childNode in elementNode.ChildNodes)
            {
                // Children are laid out after this node's points are set, because they read them
                // through LinesEndPoint.
                OrganizationSystemLine(childNode, ChileNodeNum);
                ChileNodeNum = ChileNodeNum + 1;
                //修改最右下角节点的值
                if (childNode.RightBottom.X > elementNode.RightBottom.X)
                {
                    elementNode.RightBottom = new XYZ(childNode.RightBottom.X, elementNode.RightBottom.Y, 0);
                }
                if (childNode.RightBottom.Y > elementNode.RightBottom.Y)
                {
                    elementNode.RightBottom = new XYZ(elementNode.RightBottom.X, childNode.RightBottom.Y, 0);
                }
            }
            return radius;
        }
        /// <summary>
        /// 设置当前管段的标高
        /// </summary>
        /// <param name="elementNode"></param>
        private void SetPipeLevel(TreeNode elementNode)
        {
            // Non-pipe nodes are left unchanged.
            Pipe currentPipe = GetElementById(elementNode.Id) as Pipe;
            // Base equipment at the root keeps the level that Traverse gave it.
            if (currentPipe == null)
            {
                return;
            }
            LocationCurve currentPipeCurve = currentPipe.Location as LocationCurve;
            XYZ currentStartPoint = currentPipeCurve.Curve.GetEndPoint(0);
            XYZ currentEndPoint = currentPipeCurve.Curve.GetEndPoint(1);
            double CurrentLevelHeight = 0;
            double nextLevelHeight = 0;
            // Horizontal and home pipes use the band around their start point. Other pipes use the
            // band around their lower endpoint.
            if (elementNode.PipeType == TreeNode.PipeObjectType.HORIZONTAL_PIPE || elementNode.PipeType == TreeNode.PipeObjectType.HOME_PIPE)
            {
                CurrentLevelHeight = GetCurrentElementLevelHeight(elementNode);
                nextLevelHeight = GetCurrentElementNextLevelHeight(elementNode);
            }
            else
            {
                //判断起点高还是终点高
                if (currentStartPoint.Z > currentEndPoint.Z)
                {
                    // Example with levels 0, 12, 24: a pipe from Z 15 down to Z 5 uses Z 5, giving
                    // the band 0 to 12.
                    CurrentLevelHeight = GetCurrentElementLevelHeight(currentEndPoint.Z);
                    nextLevelHeight = GetCurrentElementNextLevelHeight(currentEndPoint.Z);

                }
                else
                {
                    CurrentLevelHeight = GetCurrentElementLevelHeight(currentStartPoint.Z);
                    nextLevelHeight = GetCurrentElementNextLevelHeight(currentStartPoint.Z);
                }
            }
            if (currentPipe != null)
            {
                //判断管线属于哪一层的
                if (currentStartPoint.Z > CurrentLevelHeight &&
                    currentEndPoint.Z > CurrentLevelHeight &&
                    currentStartPoint.Z < nextLevelHeight &&
                    currentEndPoint.Z < nextLevelHeight)
                {
                    elementNode.Level = GetElementLevel(currentStartPoint.Z);
                }
                else
                {
                    // If either endpoint passes the next level, the pipe takes the level of its
                    // higher endpoint. Example: band 0 to 12 and a pipe from 3 to 15: 15 > 12, so
                    // the level of Z 15 is used. Otherwise Level keeps whatever value it had.
                    if (currentStartPoint.Z > nextLevelHeight || currentEndPoint.Z > nextLevelHeight)
                    {
                        if (currentStartPoint.Z > currentEndPoint.Z)
                        {
                            elementNode.Level = GetElementLevel(currentStartPoint.Z);
                        }
                        else
                        {
                            elementNode.Level = GetElementLevel(currentEndPoint.Z);
                        }
                    }
                }
            }
        }
        #endregion
		#region 功能方法
		/// <summary>
        /// 判断当前管线是否是家禽支管
        /// </summary>
        /// <param name="elementNode"></param>
        /// <returns></returns>
        private bool ifHomePipe(TreeNode elementNode, double CurrentLevelHeight, double NextLevelHeight)
        {
            LocationCurve parentCurve = (GetElementById(elementNode.Id) as Pipe).Location as LocationCurve;
            XYZ parentStartPoint = parentCurve.Curve.GetEndPoint(0);
            XYZ parentEndPoint = parentCurve.Curve.GetEndPoint(1);
            // The band allows up to 0.1 above the next level but nothing below the current level.
            // Example with band 0 to 12: an endpoint at 12.05 passes, one at 12.2 fails.
            if ((parentStartPoint.Z - NextLevelHeight) > 0.1
                || parentStartPoint.Z < CurrentLevelHeight
                || (parentEndPoint.Z - NextLevelHeight) > 0.1
                || parentEndPoint.Z < CurrentLevelHeight)
            {
                return false;
            }
            else
            {
                // Every descendant is tested against the same band taken from the top node, not
                // its own. A node with no children passes once its own endpoints pass.
                foreach (TreeNode childNode in elementNode.ChildNodes)
                {
                    if (!ifHomePipe(childNode, CurrentLevelHeight, NextLevelHeight))
                    {
                        return false;
                    }
                }
                // True means the whole subtree fits within one floor band.
                return true;
            }
        }
        /// <summary>
        /// 获取当前节点所属的楼层高度
        /// </summary>
        /// <returns>当前节点所属的楼层高度</returns>
        private double GetCurrentElementLevelHeight(TreeNode elementNode)
        {
            // Node must be a pipe, because the cast is not checked.
            LocationCurve curve = (GetElementById(elementNode.Id) as Pipe).Location as LocationCurve;
            XYZ start = curve.Curve.GetEndPoint(0);
            // Requires at least one kept level. Level index 0 is the fallback for points at or
            // below the lowest level.
            Level level = m_Level[0];
            foreach (Level le in m_Level)
            {
                // This returns the highest kept level that lies strictly below the start Z. A pipe
                // at or below the lowest level takes the lowest level.
                if (start.Z <= le.Elevation)
                {
                    break;
                }
                else
                {
                    level = le;
                }
            }
            return level.Elevation;
        }
        /// <summary>
        /// 获取当前节点所属的楼层高度
        /// </summary>
        /// <returns>当前节点所属的楼层高度</returns>
        private double GetCurrentElementLevelHeight(double elevation)
        {
            // Same rule as the node overload, applied to a raw elevation. Example with levels 0,
            // 12, 24: elevation 12 returns 0, because the loop breaks at 12 <= 12.
            Level level = m_Level[0];
            foreach (Level le in m_Level)
            {
                if (elevation <= le.Elevation)
                {
                    break;
                }
                else
                {
                    level = le;
                }
            }
            return level.Elevation;
        }
        /// <summary>
        /// 获取当前节点所属的下一个楼层高度
        /// </summary>
        /// <returns></returns>
        private double GetCurrentElementNextLevelHeight(TreeNode elementNode)
        {
            // The band top is taken from the pipe's start point, matching the lower-bound
            // overload.
            LocationCurve curve = (GetElementById(elementNode.Id) as Pipe).Location as LocationCurve;
            XYZ start = curve.Curve.GetEndPoint(0);
            foreach (Level le in m_Level)
            {
                // Returns the first kept level strictly above the point. Example with levels 0,
                // 12, 24: Z 5 returns 12, and Z 12 returns 24.
                if (start.Z < le.Elevation)
                {
                    return le.Elevation;
                }
            }
            // Above the top kept level, both overloads return m_MaxLevel.
            return m_MaxLevel.Elevation;
        }
        /// <summary>
        /// 获取指定高度所属的下一个楼层高度
        /// </summary>
        /// <returns>下一个楼层高度</returns>
        private double GetCurrentElementNextLevelHeight(double elevation)
        {
            // Combined with the lower-bound overload, a point exactly on level 12 gets the band 0
            // to 24, spanning two floors.
            foreach (Level le in m_Level)
            {
                if (elevation < le.Elevation)
                {
                    return le.Elevation;
                }
            }
            return m_MaxLevel.Elevation;
        }
        /// <summary>
        /// 获取当前节点的矫正高度
        /// </summary>
        /// <returns></returns>
        private double GetCurrentElementNodeRefY(TreeNode elementNode, bool isUpslope)
        {
            //开始长度计算
            int startLevel = 0;
            // Diagram Y is measured in whole floors from the origin level, DefaultLevelHeight
            // units per floor.
            int endLevel = 0;
            LocationCurve currentPipeCurve = (GetElementById(elementNode.Id) as Pipe).Location as LocationCurve;
            XYZ currentStartPoint = currentPipeCurve.Curve.GetEndPoint(0);
            XYZ currentEndPoint = currentPipeCurve.Curve.GetEndPoint(1);
            // Rising stand pipes are measured at their higher endpoint and others at their lower
            // one.
            XYZ currentPoint = null;
            if (isUpslope)
            {
                //取节点的较大值进行计算
                if (currentStartPoint.Z > currentEndPoint.Z)
                {
                    currentPoint = currentStartPoint;
                }
                else
                {
                    currentPoint = currentEndPoint;
                }
            }
            else
            {
                //取节点的低值进行计算
                if (currentStartPoint.Z < currentEndPoint.Z)
                {
                    currentPoint = currentStartPoint;
                }
                else
                {
                    currentPoint = currentEndPoint;
                }
            }
            // Levels are matched by Name. With duplicate names the last match wins, and an
            // unmatched name leaves its index at 0.
            int index = 0;
            foreach (Level level in m_Level)
            {
                if (GetElementLevel(currentPoint.Z).Name == level.Name)
                {
                    endLevel = index;
                }
                // Requires m_startingElementNode.Level to be set, which Traverse does before any
                // layout.
                if (m_startingElementNode.Level.Name == level.Name)
                {
                    startLevel = index;
                }
                index++;
            }
            // Example: origin at index 1 and the point's level at index 3: (3 - 1) * 10 = 20.
            // Levels below the origin give negative values.
            index = endLevel - startLevel;
            //高度差
            return index * DefaultLevelHeight;
        }
        /// <summary>
        /// 获取一个管段所属于的标高
        /// </summary>
        /// <returns></returns>
        private Level GetElementLevel(TreeNode node)
        {
            // Applies the same rule as the elevation overload to the pipe's start point.
            LocationCurve currentPipeCurve = (GetElementById(node.Id) as Pipe).Location as LocationCurve;
            XYZ currentPoint = currentPipeCurve.Curve.GetEndPoint(0);
            Level refLevel = m_Level[0];
            foreach (Level level in m_Level)
            {
                if (level.Elevation < currentPoint.Z)
                {
                    refLevel = level;
                }
                else
                {
                    break;
                }
            }
            return refLevel;
        }
        /// <summary>
        /// 获取一个高度所属于的标高
        /// </summary>
        /// <returns></returns>
        private Level GetElementLevel(double Elevation)
        {
            Level refLevel = m_Level[0];
            foreach (Level level in m_Level)
            {
                // This uses a strict less-than, so a point exactly on a level belongs to the level
                // below. A point at or below the lowest level takes the lowest level.
                if (level.Elevation < Elevation)
                {
                    refLevel = level;
                }
                else
                {
                    break;
                }
            }
            return refLevel;
        }
        /// <summary>
        /// 获取标高的矫正值
        /// </summary>
        /// <returns>标高的矫正直</returns>
        private double GetLevelRefY(Level level)
        {
            // Gives a level's diagram Y as its index distance from the origin level times
            // DefaultLevelHeight. Example: the origin is the second kept level and the target is
            // the fourth: (3 - 1) * 10 = 20.
            int startLevel = 0;
            int endLevel = 0;
            int index = 0;
            foreach (Level temLevel in m_Level)
            {
                if (level.Name == temLevel.Name)
                {
                    endLevel = index;
                }
                // The origin is the first root's computed Level, as in GetCurrentElementNodeRefY,
                // so floor lines and pipes share one origin.
                if (m_startingElementNode.Level.Name == temLevel.Name)
                {
                    startLevel = index;
                }
                index++;
            }
            index = endLevel - startLevel;
            //高度差
            return index * DefaultLevelHeight;
        }

        /// <summary>
        /// 对排水系统图进行绘制
        /// </summary>
        /// <param name="elementNode">当前节点</param>
        public void CreateSystemLine(TreeNode elementNode)
        {
            // Only stand, horizontal and home pipes are drawn. Nodes of other types still pass
            // their children to the recursion at the end.
            if (elementNode.PipeType == TreeNode.PipeObjectType.HORIZONTAL_PIPE 
                || elementNode.PipeType == TreeNode.PipeObjectType.STAND_PIPE 
                || elementNode.PipeType == TreeNode.PipeObjectType.HOME_PIPE)
            {
                // With fewer than two distinct points, both segment endpoints stay at the origin,
                // and the label tests below see a zero-length segment.
                XYZ PreviousPoint = new XYZ(0, 0, 0);
                XYZ PreviousPoint1 = new XYZ(0, 0, 0);
                XYZ PreviousPoint2 = new XYZ(0, 0, 0);
                int Num = 0;
                foreach (XYZ point in elementNode.LinesEndPoint)
                {
                    if (Num++ == 0)
                    {
                        PreviousPoint = point;
                    }
                    else
                    {
                        // Repeated points are skipped. After the loop, PreviousPoint1 and
                        // PreviousPoint2 hold the last drawn segment, and the label is placed from
                        // that segment.
                        if (point.X != PreviousPoint.X || point.Y != PreviousPoint.Y)
                        {
                            //画线
                            DrainageLine.Append(new XYZ(PreviousPoint.X, PreviousPoint.Y, 0), new XYZ(point.X, point.Y, 0));
                            PreviousPoint1 = PreviousPoint;
                            PreviousPoint = point;
                            PreviousPoint2 = point;
                        }
                    }
                }
                //标记直径
                double diameter = (GetElementById(elementNode.Id) as Pipe).Diameter;
                // Pipe Diameter is in Revit's internal feet; 304.8 converts it to millimetres.
                // Example: 0.328084 ft × 304.8 = 100.0, labelled DN100.
                diameter = diameter * 304.8;
                string drawText = "DN" + diameter.ToString("f0");
                // Only the last drawn segment is labelled. A vertical or sloped segment longer
                // than 8 gets rotated text left of its start; a horizontal one longer than 8, or
                // any home pipe, gets text just above its start.
                if (PreviousPoint1.Y != PreviousPoint2.Y)
                {
                    if (Math.Abs(PreviousPoint1.Y - PreviousPoint2.Y) > 8)
                    {
                        m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(PreviousPoint1.X - 1, m_Dut), Unit.ConvertToAPI(PreviousPoint1.Y + 6, m_Dut), 0), new XYZ(0, 1, 0), new XYZ(0, 1, 0), 0.08, TextAlignFlags.TEF_ALIGN_CENTER, drawText);
                    }
                }
                else if (Math.Abs(PreviousPoint1.X - PreviousPoint2.X) > 8 || elementNode.PipeType == TreeNode.PipeObjectType.HOME_PIPE)
                {
                    m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(PreviousPoint1.X + 1, m_Dut), Unit.ConvertToAPI(PreviousPoint1.Y + 1, m_Dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0), 0.08, TextAlignFlags.TEF_ALIGN_CENTER, drawText);
                }

                //如果当前的节点是家禽支管
                if (elementNode.PipeType == TreeNode.PipeObjectType.HOME_PIPE)
                {
                    // Places the detail component whose family and type names both equal the
                    // literal, 4 units right of the stub's start, at the stub's end. A missing
                    // type returns Result.Failed instead of throwing.
                    CreateFamilyInstance("地漏", new XYZ(PreviousPoint1.X + 4, PreviousPoint1.Y, 0));
                }
                //如果当前节点是立管标记属性
                if (elementNode.PipeType == TreeNode.PipeObjectType.STAND_PIPE)
                {
                    // A stand pipe is tagged only where its parent is not a stand pipe, that is at
                    // the top of a stacked run. Each parameter whose definition name matches the
                    // literal and holds a string draws a two-segment leader and a note with that
                    // value.
                    if (elementNode.Parent != null && elementNode.Parent.PipeType != TreeNode.PipeObjectType.STAND_PIPE)
                    {
                        foreach (Parameter parameter in (GetElementById(elementNode.Id) as Pipe).Parameters)
                        {
                            if (@"立管编号" == parameter.Definition.Name)
                            {
                                if (parameter.AsString() != null)
                                {
                                    AnnotationLine.Append(new XYZ(PreviousPoint1.X, PreviousPoint1.Y - 1, 0), new XYZ(PreviousPoint1.X + 1, PreviousPoint1.Y - 2, 0));
                                    AnnotationLine.Append(new XYZ(PreviousPoint1.X + 1, PreviousPoint1.Y - 2, 0), new XYZ(PreviousPoint1.X + 4, PreviousPoint1.Y - 2, 0));
                                    m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(PreviousPoint1.X + 3, m_Dut), Unit.ConvertToAPI(PreviousPoint1.Y - 1.2, m_Dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0), 0.08, TextAlignFlags.TEF_ALIGN_CENTER, parameter.AsString());
                                }
                            }
                        }
                    }
                }
            }
            // Pre-order: children are queued after this node.
            foreach (TreeNode childNode in elementNode.ChildNodes)
            {
                CreateSystemLine(childNode);
            }
        }
		#endregion
		#region 创建族实例

		/// <summary>
		/// 创建族实例的方法
		/// </summary>
		/// <param name="FamilyName"></param>
		private Result CreateFamilyInstance(string FamilyName, XYZ Coordinate)
		{
			//默认的族实例
			FamilySymbol familySymbol = null;
			//创建详图构件过滤器
			FilteredElementCollector collector = new FilteredElementCollector(m_Doc);
			// Searches only detail-component family types.
			ICollection<Element> collection = collector.OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_DetailComponents).ToElements();
			//查询符合条件的族类型
			FamilySymbol useTag = null;
			foreach (Element ele in collection)
			{
				familySymbol = ele as FamilySymbol;
				// The first type whose family name matches ends the search, whether or not that
				// family holds a type with the same name.
				if (familySymbol.Category != null && familySymbol.Family.Name == FamilyName)
				{
					List<FamilySymbol> symbols = new List<FamilySymbol>();
					foreach (ElementId e in familySymbol.Family.GetFamilySymbolIds())
					{
						symbols.Add(m_Doc.GetElement(e) as FamilySymbol);
					}
					foreach (FamilySymbol fs in symbols)
					{
						// The type name must also equal the family name.
						if (fs.Name == FamilyName)
						{
							useTag = fs;
							break;
						}
					}
					break;
				}
			}
			try
			{
				// If no matching type was found, useTag is null and this line throws. The catch
				// below turns that into Result.Failed.
				if (!useTag.IsActive)
				{
					// A family symbol must be active before Revit can place instances of it.
					useTag.Activate();
				}
				// Diagram coordinates are converted through m_Dut and placed in the active view at
				// Z 0.
				m_Doc.Create.NewFamilyInstance(new XYZ(Unit.ConvertToAPI(Coordinate.X, m_Dut), Unit.ConvertToAPI(Coordinate.Y, m_Dut), 0), useTag, m_Doc.ActiveView);
			}
			catch (Exception)
			{
				return Result.Failed;
			}
			return Result.Succeeded;
		}
		#endregion
		#region 绘制直线
		/// <summary>
		/// 绘制直线的方法
		/// </summary>
		public void DrawLine()
		{
			//绘制排水管线
			DrainageLine.Draw();
			//绘制注释点
			AnnotationLine.Draw();
		}
		/// <summary>
		/// 绘制楼层线
		/// </summary>
		public void DrawLevelLine()
		{
			//开始绘制
            foreach (Level level in m_Level)
            {
                // Each kept level's line sits 5 below that level's offset and runs from X -3 to 10
                // past the final right edge. Example: a level two floors above the origin gives Y
                // 15. It must run after every system is laid out, so the right edge covers all of
                // them.
                double Y = GetLevelRefY(level) - 5;
                LevelLine.Append(new XYZ(-3, Y, 0), new XYZ(m_GlobalRightBottom.X + 10, Y, 0));
                // The level name is written at X -2.5, one unit above the line.
                m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(-2.5, m_Dut), Unit.ConvertToAPI(Y + 1, m_Dut), 0), new XYZ(1, 0, 0), new XYZ(1, 0, 0), 0.08, TextAlignFlags.TEF_ALIGN_CENTER, level.Name);
            }
            // Level lines are queued in the loop and drawn in one batch here.
            LevelLine.Draw();
		}
		#endregion
		#region 遍历方法
		/// <summary>
		/// 获取开始节点的方法
		/// </summary>
		/// <param name="system">要绘制的排水系统类</param>
		/// <returns>返回树的起始节点</returns>
		private TreeNode GetStartingElementNode(MEPSystem system)
		{
			TreeNode rootNode = null;
			// The root is the system's base equipment when it has one. Otherwise it is the owner
			// of an open connector found by searching from the system's first element.
			FamilyInstance familyInstance = system.BaseEquipment;
			if (familyInstance != null)
			{
				rootNode = new TreeNode(m_Doc, familyInstance.Id);
			}
			else
			{
				rootNode = new TreeNode(m_Doc, GetOwnerOfOpenConnector(system).Id);
			}
			//对节点进行标记
			rootNode.Parent = null;
			// A null InputConnector and Parent make AppendChildren treat every connector of the
			// root as outgoing.
			rootNode.InputConnector = null;
			return rootNode;
		}
		/// <summary>
		/// 获取开放的连接件所属的图元
		/// </summary>
		/// <param name="system">系统</param>
		/// <returns>开放的连接件所属的图元</returns>
		private Element GetOwnerOfOpenConnector(MEPSystem system)
		{
			Element element = null;
			ElementSet elements = system.Elements;
			foreach (Element e in elements)
			{
				// Only the first element of the system's set is used as the search start.
				element = e;
				break;
			}
			Connector connector = GetOpenConnector(system, element, null);
			// The search must find an open connector, because its Owner is read directly.
			return connector.Owner;
		}
		/// <summary>
		/// 获取图元的开放连接件
		/// </summary>
		/// <param name="system">系统</param>
		/// <param name="element">图元</param>
		/// <param name="inputConnector">用于布相接的连接件</param>
		/// <returns>返回开放的连接件</returns>
		private Connector GetOpenConnector(MEPSystem system, Element element, Connector inputConnector)
		{
			// Searches depth-first through connected elements of the same system and returns the
			// first connector that is not connected. Null means nothing suitable was found down
			// this branch.
			Connector openConnector = null;
			ConnectorManager connManager = null;
			//获取管理连接件所管理的图元
			if (element is FamilyInstance)
			{
				FamilyInstance fi = element as FamilyInstance;
				connManager = fi.MEPModel.ConnectorManager;
			}
			else
			{
				MEPCurve mep = element as MEPCurve;
				connManager = mep.ConnectorManager;
			}
			//获取图元中的所有连接件
			foreach (Connector c in connManager.Connectors)
			{
				//获取连接器所属的系统
				if (c.MEPSystem != null)
				{
					//判断是否属于当前的系统
					if ((c.MEPSystem).Id.IntegerValue.Equals(system.Id.IntegerValue))
					{
						//跳过与输入连接件相连的连接件
						if (inputConnector != null && c.IsConnectedTo(inputConnector))
						{
							// Skips the connector that joins back to the element the search came
							// from.
							continue;
						}
						if (!c.IsConnected)
						{
							// The first unconnected connector of this system ends the search.
							openConnector = c;
							break;
						}
						else
						{
							// When arriving from another element, the search stops if this
							// element's highest point is above the next level over the previous
							// element's lowest point. This keeps it from climbing past a floor.
							// Example with levels 0, 12, 24: previous low point 5 gives 12, so a
							// current top at 14 returns null.
							if (inputConnector != null)
							{
								XYZ LastPoint = null;
								XYZ currentPoint = null;
								//如果是家禽支管
								FamilyInstance last = (inputConnector.Owner) as FamilyInstance;
								if (last == null)
								{
									Pipe pipe = (inputConnector.Owner) as Pipe;
									LocationCurve lineDiameter = pipe.Location as LocationCurve;
									XYZ linePoint = lineDiameter.Curve.GetEndPoint(0);
									XYZ linePoint1 = lineDiameter.Curve.GetEndPoint(1);
									if (linePoint.Z < linePoint1.Z)
									{
										LastPoint = linePoint;
									}
									else
									{
										LastPoint = linePoint1;
									}
								}
								else
								{
									LocationPoint currentLine = last.Location as LocationPoint;
									LastPoint = currentLine.Point;
								}
								last = (element) as FamilyInstance;
								if (last == null)
								{
									Pipe pipe = (element) as Pipe;
									LocationCurve lineDiameter = pipe.Location as LocationCurve;
									XYZ linePoint = lineDiameter.Curve.GetEndPoint(0);
									XYZ linePoint1 = lineDiameter.Curve.GetEndPoint(1);
									if (linePoint.Z > linePoint1.Z)
									{
										currentPoint = linePoint;
									}
									else
									{
										currentPoint = linePoint1;
									}
								}
								else
								{
									LocationPoint currentLine = last.Location as LocationPoint;
									currentPoint = currentLine.Point;
								}
								// The bound comes from GetCurrentElementNextLevelHeight, so above
								// the top kept level it is m_MaxLevel's elevation.
								if (currentPoint.Z > GetCurrentElementNextLevelHeight(LastPoint.Z))
								{
									return null;
								}
							}
							//本身已经连接遍历其子节点
							foreach (Connector connRef in c.AllRefs)
							{
								if (connRef.ConnectorType == ConnectorType.End)
								{
									// Only End connectors owned by a different element lead
									// onward.
									if (!((connRef.Owner.Id.IntegerValue).Equals(c.Owner.Id.IntegerValue)))
									{
										//进行一级递归
										if (inputConnector != null)
										{
											// Does not step back into the element the search came
											// from.
											if (connRef.Owner.Id.IntegerValue.Equals(inputConnector.Owner.Id.IntegerValue))
											{
												continue;
											}
										}
										// Recurses with c as the input connector. The first open
										// connector found in any branch is returned at once.
										openConnector = GetOpenConnector(system, connRef.Owner, c);
										if (openConnector != null)
										{
											return openConnector;
										}
									}
								}
							}
						}
					}
				}
			}
			return openConnector;
		}
		/// <summary>
		/// 遍历方法
		/// </summary>
		private void Traverse(MEPSystem system, TreeNode elementNode)
		{
			//遍历的方法调用
			AppendChildren(system, elementNode);
			// Pre-order: this node's children are built first, then each child is expanded in
			// turn.
			foreach (TreeNode childNode in elementNode.ChildNodes)
			{
				Traverse(system, childNode);
			}
		}
		/// <summary>
		/// 遍历方法
		/// </summary>
		private void AppendChildren(MEPSystem system, TreeNode elementNode)
		{
			// The node's own child list is filled in place.
			List<TreeNode> childrenNodes = elementNode.ChildNodes;
			ConnectorSet connSet;
			//列出所有的连接器
			Element element = GetElementById(elementNode.Id);
			FamilyInstance fi = element as FamilyInstance;
			if (fi != null)
			{
				connSet = fi.MEPModel.ConnectorManager.Connectors;
			}
			else
			{
				MEPCurve mep = element as MEPCurve;
				connSet = mep.ConnectorManager.Connectors;
			}
			foreach (Connector conn in connSet)
			{
				MEPSystem connSystem = conn.MEPSystem;
				//判断指定的连接器是否属于当前系统

				if (connSystem != null)
				{
					if (connSystem.Id.IntegerValue.Equals(system.Id.IntegerValue))
					{
						// At the root, any connected connector of the system sets Direction, so
						// the last one seen wins.
						if (elementNode.Parent == null)
						{
							//如果是第一个节点
							if (conn.IsConnected)
							{
								elementNode.Direction = conn.Direction;
							}
						}
						else
						{
							//跳过以前的连接器
							if (conn.IsConnectedTo(elementNode.InputConnector))
							{
								// A non-root node records the direction of its inbound connector
								// and does not follow it back.
								elementNode.Direction = conn.Direction;
								continue;
							}
						}
						// Null means the connector is open, so no child is added for it.
						Connector connected = GetConnectedConnector(conn);
						//判断连接器是否已经连接
						if (connected != null)
						{
                            var c = connected.Owner as FamilyInstance;
							// When the root connects to a 3-connector fitting, that branch is not
							// followed. A pipe joined straight to the root (base equipment) is.
							if (elementNode.Parent != null || c == null || c.MEPModel.ConnectorManager.Connectors.Size != 3)
							{
								TreeNode node = new TreeNode(m_Doc,connected.Owner.Id);
								//输入的节点是连接的另外一个连接件
								node.InputConnector = conn;
								node.Parent = elementNode;
								Element ele = connected.Owner;
								Pipe pipe = ele as Pipe;
								// A non-pipe element such as a fitting is not kept as a node. It
								// is expanded on its own, and its children are lifted to this node
								// with Parent reset. As a result every child node in the tree is a
								// pipe.
								if (pipe == null)
								{
									//目前考虑过滤掉文字说明，因为目前来说不可能分支到另外一个同规格的管段上。
									AppendChildren(system, node);
									foreach (TreeNode childNode in node.ChildNodes)
									{
										childrenNodes.Add(childNode);
										childNode.Parent = elementNode;
									}
								}
								else
								{
									childrenNodes.Add(node);
								}
							}
						}
					}
				}
			}
			// Sorts children by ascending diameter. The casts hold because only pipe nodes are
			// ever added here. This order feeds ChildNodeNum in the layout.
			childrenNodes.Sort(delegate(TreeNode t1, TreeNode t2)
			{
				return (GetElementById(t1.Id) as Pipe).Diameter > (GetElementById(t2.Id) as Pipe).Diameter ? 1 : ((GetElementById(t1.Id) as Pipe).Diameter < (GetElementById(t2.Id) as Pipe).Diameter ? -1 : 0);
			});
		}
		/// <summary>
		/// 获取已经连接的连接器
		/// </summary>
		/// <param name="connector">连接器</param>
		/// <returns>已经连接的连接器</returns>
		static private Connector GetConnectedConnector(Connector connector)
		{
			Connector connected = null;
			ConnectorSet connSet = connector.AllRefs;
			foreach (Connector conn in connSet)
			{
				// Returns the first End connector owned by a different element, or null when the
				// connector is open.
				if (conn.ConnectorType == ConnectorType.End)
				{
					if (!(conn.Owner.Id.IntegerValue.Equals(connector.Owner.Id.IntegerValue)))
					{
						connected = conn;
						break;
					}
				}
			}
			return connected;
		}
		/// <summary>
		/// 通过Id获取Element的方法
		/// </summary>
		/// <param name="eid">当前元素的Id</param>
		/// <returns>返回相对应的实体</returns>
		private Element GetElementById(ElementId eid)
		{
			return m_Doc.GetElement(eid);
		}
		#endregion
		#region 查询用的方法
		/// <summary>
		/// 遍历方法
		/// </summary>
		private void GetAllStandPipeNode(TreeNode elementNode)
		{
			//如果是管段
			Pipe p = null;
			// Non-pipe nodes pass straight through to their children.
			p = GetElementById(elementNode.Id) as Pipe;
			if (p != null)
			{
				LocationCurve lc = p.Location as LocationCurve;
				if (lc != null)
				{
					XYZ StartPoint = lc.Curve.GetEndPoint(0);
					XYZ EndPoint = lc.Curve.GetEndPoint(1);
					//判断是否是立管
					if (Math.Abs(StartPoint.Z - EndPoint.Z) > 1E-06)
					{
                        // Each pipe with a Z difference above 1E-06 that has a non-null value in
                        // the parameter named by the literal is added to m_StandPipe. The list is
                        // kept for the object's lifetime, so it accumulates across systems.
                        foreach (Parameter parameter in p.Parameters)
                        {
                            if (@"立管编号" == parameter.Definition.Name)
                            {
                                if (parameter.AsString() != null)
                                {
                                    m_StandPipe.Add(elementNode);
                                }
                            }
                        }
						// The walk stops at the first non-horizontal pipe on each path, whether or
						// not it was added. Nodes below it are never visited.
						return;
					}
				}
			}
			foreach (TreeNode childNode in elementNode.ChildNodes)
			{
				GetAllStandPipeNode(childNode);
			}
		}   
		#endregion
		#endregion
    }
}
