/*
 * Builds a schematic riser diagram of one piping system from two selected start elements. The
 * constructor reads the length display unit and an elevation-sorted, filtered level list. Traverse
 * walks from each start element along the loop to its tee and takes the vertical pipes leaving
 * those tees as roots. For each root it builds a pipe-only tree, classifies and simplifies it,
 * lays it out in abstract diagram units, and emits lines, text notes and detail components.
 * m_GlobalRightBottom carries each root's extent into the next root's layout and into the level
 * lines, and m_MaxDrawLevel limits the level lines.
 */
namespace MiraDor.Plumbing.Sprinkling
{
    using MiraDor.PlumbingUnit;
    using System;
    using System.Collections.Generic;

    /**
     * 管网遍历类
     * */

    #region class TraversalTree

    public class TraversalTree
    {
        //默认楼层间隔高度，不足该值不算做遍历到下层立管/不换层
        private const double DefaultLevelHeight = 10.0;

        /// <summary>
        /// Read only by OrganizationSystemLine, for a root riser that runs downward. That riser's
        /// drawn line then ends this many diagram units below its start point, e.g. from (0,0) to
        /// (0,-10).
        /// </summary>
        private const double DefaultStandPipeDistance = 10.0; //立管到管道末端试水装置和末端排水管的默认距离

        /// <summary>
        /// Every element lookup goes through GetElementById on this document. Text notes, detail
        /// components and lines are all created in its active view, so the caller must hold an open
        /// transaction while Traverse runs.
        /// </summary>
        private Autodesk.Revit.DB.Document m_Doc;//当前文档
        /// <summary>
        /// Connectors are followed only when their MEPSystem id matches this system's id, which
        /// keeps every walk and every tree inside this one system.
        /// </summary>
        private Autodesk.Revit.DB.MEPSystem m_system;
        private bool m_isMechanicalSystem;

        /// <summary>
        /// Supplied by the caller and stored by reference, so entries added by GetOpenConnector
        /// appear in the caller's list too. Traverse refuses to run unless it holds exactly two
        /// nodes, and entry i later pairs with index i of m_PreTeePipe and m_StandPipeTee.
        /// </summary>
        private List<TreeNode> m_listStartingElementNode;//遍历起始图元
        /// <summary>
        /// Set from the first start node in Traverse. Its Level is the zero row for the vertical
        /// layout in GetCurrentElementNodeRefY and GetLevelRefY, and its pipe diameter labels the
        /// loop graphic in CreateCirclePipeLine.
        /// </summary>
        private TreeNode m_startingElementNode;//入口级管线对象
        /// <summary>
        /// Kept levels in ascending elevation. Every level lookup scans this list front to back and
        /// stops at the first level above a point, so it must stay sorted.
        /// </summary>
        private List<Autodesk.Revit.DB.Level> m_Level;//当前样板的有效楼层
        /// <summary>
        /// Highest level of the unfiltered list, which may be a level the name filter dropped.
        /// GetCurrentElementNextLevelHeight(TreeNode) returns its elevation when no kept level lies
        /// above a pipe.
        /// </summary>
        private Autodesk.Revit.DB.Level m_MaxLevel;//最上层楼层

        /// <summary>
        /// Filled by GetAllStandPipeNode with vertical pipes whose riser-number parameter has a
        /// string value.
        /// </summary>
        private List<TreeNode> m_StandPipe;//喷淋系统立管
        /// <summary>
        /// For each start node, the first element with three or more connectors reached by
        /// TraversaCirclePipe. Index i matches m_PreTeePipe[i] and the i-th start node.
        /// </summary>
        private List<TreeNode> m_StandPipeTee;//喷淋系统三通
        /// <summary>
        /// The element walked through just before each tee. It excludes the branch the walk arrived
        /// on when the tee's other neighbours are searched.
        /// </summary>
        private List<TreeNode> m_PreTeePipe;//喷淋系统位于转换的上一级管
        /// <summary>
        /// Vertical pipes found directly on the tees. Each becomes the root of a separate tree that
        /// Traverse builds, lays out and draws in list order.
        /// </summary>
        private List<TreeNode> m_StartingStandPipe;//与起始级管线对齐的立管
        //记录系统配线遍历过程中最右下主路管线的坐标
        private Autodesk.Revit.DB.XYZ m_GlobalRightBottom;
        //最大绘制层
        private Autodesk.Revit.DB.Level m_MaxDrawLevel;
        //显示当前单位制
        private Autodesk.Revit.DB.DisplayUnitType m_Dut;
        //系统样式管线
        private DrawLine SprinklingLine;
 
        //楼层标识线
        private DrawLine LevelLine;

        //标注线
        private DrawLine AnnotationLine; 
        //构造
        public TraversalTree(Autodesk.Revit.DB.Document activeDocument, Autodesk.Revit.DB.MEPSystem system, List<TreeNode> startNode)
        {
            m_Doc = activeDocument;
            m_system = system;
            //立管系统判断
            m_isMechanicalSystem = system is Autodesk.Revit.DB.Mechanical.MechanicalSystem;
            // All collections start empty; TraversaCirclePipe fills the tee lists and the root
            // list during Traverse.
            m_Level = new List<Autodesk.Revit.DB.Level>();
            m_StandPipe = new List<TreeNode>();

            // The list is stored, not copied, so this class and the caller share one instance.
            m_listStartingElementNode = startNode;

            m_StandPipeTee = new List<TreeNode>();
            m_PreTeePipe = new List<TreeNode>();
            m_StartingStandPipe = new List<TreeNode>();
            // Starts at the origin. OrganizationSystemLine treats X == 0 as no root laid out yet,
            // so the first upward root riser gets the entry hook shape instead of a link to a
            // previous root.
            m_GlobalRightBottom = new Autodesk.Revit.DB.XYZ(0, 0, 0);

            //获取项目长度显示单位，获取失败时使用英尺
            Autodesk.Revit.DB.UnitType unitType = Autodesk.Revit.DB.UnitType.UT_Length;
            // The loop body runs once because of the break after the try, so it only scopes
            // pUnits. Whichever branch runs, m_Dut is assigned before the DrawLine objects below
            // receive it.
            for (Autodesk.Revit.DB.Units pUnits = m_Doc.GetUnits(); ; )
            {
                try
                {
                    Autodesk.Revit.DB.FormatOptions foption =pUnits.GetFormatOptions(unitType);
                    // m_Dut is passed to all three DrawLine objects and to every Unit.ConvertToAPI
                    // call, so all diagram coordinates in this class are converted with this one
                    // unit.
                    m_Dut = foption.DisplayUnits;
                }
                catch (System.Exception)
                {
                    m_Dut = Autodesk.Revit.DB.DisplayUnitType.DUT_DECIMAL_FEET;
                }

                break;
            }

            //实例化500_S4_喷淋系统配管
            SprinklingLine = new DrawLine(m_Doc, LineStyleType.P_DRAINAGE_LINE, m_Dut);
         
            //实例化500_S15_楼层标识线
            LevelLine = new DrawLine(m_Doc, LineStyleType.LEVEL_LINE, m_Dut);

            //实例化500_S26_注释线
            AnnotationLine = new DrawLine(m_Doc, LineStyleType.P_ANNOTATION_LINE, m_Dut);
            
            //去掉重复楼层，如下沉楼梯间。根据中国字符判断楼层样式规避标题楼层，描述楼层等非主楼层层高的楼层
            Autodesk.Revit.DB.FilteredElementCollector levelCollector = new Autodesk.Revit.DB.FilteredElementCollector(m_Doc);

            // Sort below works in place on a List, so the collector result is cast rather than
            // copied. levelArray then takes a snapshot of the sorted order.
            List<Autodesk.Revit.DB.Element> levelList = levelCollector.OfClass(typeof(Autodesk.Revit.DB.Level)).ToElements() as List<Autodesk.Revit.DB.Element>;
            // Orders levels by ascending elevation. Equal elevations compare as 0 and List.Sort is
            // not stable, so levels at the same height may come out in either order.
            levelList.Sort(delegate(Autodesk.Revit.DB.Element t1, Autodesk.Revit.DB.Element t2)
            {
                Autodesk.Revit.DB.Level t1X = t1 as Autodesk.Revit.DB.Level;
                Autodesk.Revit.DB.Level t2X = t2 as Autodesk.Revit.DB.Level;
                if (t1X.Elevation > t2X.Elevation)
                {
                    return 1;
                }
                else if (t1X.Elevation < t2X.Elevation)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            );

            //生成楼层绘制数组            
            Autodesk.Revit.DB.Element[] levelArray = levelList.ToArray();
            //最上层楼层
            m_MaxLevel = levelArray[levelArray.Length - 1] as Autodesk.Revit.DB.Level;

            // A level is dropped only if its name contains a character in the CJK ideograph range
            // and it lies closer than 1.64 internal units to a neighbour. The level below is
            // checked first, then the level above. Example: levels at 0, 1.0 and 12 where the one
            // at 1.0 has such a name; 1.0 - 0 < 1.64, so it is dropped. A level whose name has no
            // such character is kept however close it is to its neighbours.
            for (int i = 0; i < levelArray.Length; i++)
            {
                char[] arrChar = (levelArray[i] as Autodesk.Revit.DB.Level).Name.ToCharArray();
                bool isLevelName = false;
                for (int j = 0; j < arrChar.Length; j++)
                {
                    //中国字符的UNICODE编码范围
                    if (arrChar[j] >= 0x4e00 && arrChar[j] <= 0x9FBB)
                    {
                        // The gap test depends only on i, so the first matching character decides
                        // the outcome. The gap to the level above is consulted only when there is
                        // no level below or the gap below is not small.
                        if (i - 1 >= 0 && (((levelArray[i] as Autodesk.Revit.DB.Level).Elevation - (levelArray[i - 1] as Autodesk.Revit.DB.Level).Elevation) < 1.64))
                        {
                            isLevelName = true;
                            break;
                        }
                        else
                        {
                            if (i + 1 < levelArray.Length && (((levelArray[i + 1] as Autodesk.Revit.DB.Level).Elevation - (levelArray[i] as Autodesk.Revit.DB.Level).Elevation) < 1.64))
                            {
                                isLevelName = true;
                                break;
                            }
                        }
                    }
                }
                // Kept levels are appended in sorted order, so m_Level stays ascending by
                // elevation.
                if (isLevelName == false)
                {
                    m_Level.Add(levelArray[i] as Autodesk.Revit.DB.Level);
                }
            }
        }

        //遍历
        public void Traverse()
        {
            // Only the first start node is used here: the break leaves the loop after one pass.
            // GetElementLevel casts it to a Pipe, so the first start element must be a pipe.
            foreach (TreeNode nodeId in m_listStartingElementNode)
            {
                m_startingElementNode = nodeId;
                m_startingElementNode.Level = this.GetElementLevel(m_startingElementNode);
                break;
            }
            // Exactly two start nodes are required. With any other count, including none, a dialog
            // is shown and nothing is walked or drawn, although the first node's Level has already
            // been assigned above.
            if (m_listStartingElementNode.Count != 2)
            {
                Autodesk.Revit.UI.TaskDialog.Show("错误", "所选的图元不能遍历到入口管，请选择靠近入口管的图元后重试。");
                return;
            }
            //星型管线
            TraversaCirclePipe();
            //树形管线
            foreach (TreeNode nodeId in m_StartingStandPipe)
            {
                // Per root the steps run in a fixed order, each reading what the previous one
                // wrote. The tree is built, pipe types and levels set, same-size runs merged,
                // offset risers reattached and home pipes marked. Points are then laid out
                // starting from child index 0 and the lines emitted. Swapping steps changes which
                // nodes survive and where they are drawn.
                Traverse(nodeId);
                // Assigns STAND_PIPE or HORIZONTAL_PIPE and each node's Level, both of which the
                // merge step compares.
                TraversalPipeType(nodeId);
                TraversalPipeType1(nodeId);
                // Runs after the merge, so a horizontal pipe between two risers is already a
                // single node with one child when it is checked.
                TraversalAndCheckStandPipeOffset(nodeId);
                // Runs last among the tree edits. It can turn horizontal pipes directly under the
                // root riser into leaves, which TraversalPipeType never does for a root.
                TraversalAndCheckHomePipe(nodeId);
                OrganizationSystemLine(nodeId, 0);
                // Recorded before CreateSystemLine and before the next root is laid out, so the
                // next upward root riser links in at this root's rightmost X. After the loop it
                // holds only the last root's extent, which sets the length of the level lines.
                m_GlobalRightBottom = nodeId.RightBottom;
                CreateSystemLine(nodeId);
            }

            //创建星型管线
            CreateCirclePipeLine();
            //统一绘制线
            DrawLine();
            //绘制楼层线
            DrawLevelLine();
        }

        //遍历起始级，获取起始级管线
        //回路类型
        //起始级支管有时会带有阀设备，这里需要找到管段循环返回起始级管线
        private void TraversaCirclePipe()
        {
            // The three variables form a moving window: NextElement holds the element just left,
            // element the current one, and nextNextElement the one being moved to. This keeps the
            // walk from stepping back the way it came.
            Autodesk.Revit.DB.Element NextElement = null;//下一个图元
            Autodesk.Revit.DB.Element element = null;
            Autodesk.Revit.DB.Element nextNextElement = null;//下下一个图元
            foreach (TreeNode nodeId in m_listStartingElementNode)
            {
                // Start elements are either family instances or MEP curves. Connectors come from
                // MEPModel for the former and from the curve itself for the latter.
                element = this.GetElementById(nodeId.Id);
                Autodesk.Revit.DB.ConnectorSet connectors = null;
                Autodesk.Revit.DB.FamilyInstance familyInstance = element as Autodesk.Revit.DB.FamilyInstance;
                if (familyInstance != null)
                {
                    connectors = familyInstance.MEPModel.ConnectorManager.Connectors;
                }
                else
                {
                    Autodesk.Revit.DB.MEPCurve mepCurve = (element as Autodesk.Revit.DB.MEPCurve);
                    connectors = mepCurve.ConnectorManager.Connectors;
                }
                //直线管段


                do
                {
                    //开始遍历起入口立管
                    foreach (Autodesk.Revit.DB.Connector connector in connectors)
                    {
                        Autodesk.Revit.DB.MEPSystem mepSystem = connector.MEPSystem;
                        if (mepSystem != null)
                        {
                            if (mepSystem.Id.IntegerValue.Equals(m_system.Id.IntegerValue))
                            {
                                // GetConnectedConnector yields the physical End connector on
                                // another element. On the first step NextElement is null, so the
                                // first connected system connector wins; afterwards the one
                                // leading back to the previous element is skipped.
                                Autodesk.Revit.DB.Connector conn = GetConnectedConnector(connector);
                                if (conn != null)
                                {
                                    if (NextElement == null || NextElement.Id != conn.Owner.Id)
                                    {
                                        nextNextElement = conn.Owner;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // The window shifts by one element. The loop stops as soon as the new current
                    // element has three or more connectors, so pipes and two-connector fittings
                    // are walked through and the first tee or cross ends the walk.
                    NextElement = element;
                    element = nextNextElement;

                    familyInstance = element as Autodesk.Revit.DB.FamilyInstance;
                    if (familyInstance != null)
                    {
                        connectors = familyInstance.MEPModel.ConnectorManager.Connectors;
                    }
                    else
                    {
                        Autodesk.Revit.DB.MEPCurve mepCurve = (element as Autodesk.Revit.DB.MEPCurve);
                        connectors = mepCurve.ConnectorManager.Connectors;
                    }

                } while (connectors.Size < 3);//回路 环管入口级支管有时会带有阀设备，添加第三级判断

                // Adding one entry to both lists per start node keeps them index-aligned, which
                // the second loop relies on when it pairs preNode[i] with stNodes[i].
                m_PreTeePipe.Add(new TreeNode(m_Doc, NextElement.Id));
                this.m_StandPipeTee.Add(new TreeNode(m_Doc, element.Id));

            }

            //创建星型管线系统管线
            TreeNode[] preNode = this.m_PreTeePipe.ToArray();
            TreeNode[] stNodes = this.m_StandPipeTee.ToArray();
            // For each tee, every system neighbour other than the one the walk arrived from is
            // inspected. Only straight vertical pipes are kept as roots, so a tee can yield zero,
            // one or several roots.
            for (int i = 0; i < stNodes.Length; i++)
            {
                Autodesk.Revit.DB.ConnectorSet connectors = (this.GetElementById(stNodes[i].Id) as Autodesk.Revit.DB.FamilyInstance).MEPModel.ConnectorManager.Connectors;
                foreach (Autodesk.Revit.DB.Connector connector in connectors)
                {
                    Autodesk.Revit.DB.MEPSystem system = connector.MEPSystem;
                    if (system != null)
                    {
                        if (system.Id.IntegerValue.Equals(m_system.Id.IntegerValue))
                        {
                            Autodesk.Revit.DB.Connector conn = GetConnectedConnector(connector);
                            if (conn != null)
                            {
                                // Excludes the element walked through just before the tee, so the
                                // loop branch that led here is never taken as a riser.
                                if (preNode[i] == null || preNode[i].Id != conn.Owner.Id)
                                {
                                    Autodesk.Revit.DB.Element nextElement = conn.Owner;
                                    //立管需要竖直
                                    Autodesk.Revit.DB.LocationCurve locationCurve = (nextElement.Location as Autodesk.Revit.DB.LocationCurve);
                                    Autodesk.Revit.DB.XYZ point0 = locationCurve.Curve.GetEndPoint(0);
                                    Autodesk.Revit.DB.XYZ point1 = locationCurve.Curve.GetEndPoint(1);

                                    // Horizontal means an X or Y change above 0.0001 with Z within
                                    // 0.000001. Vertical means X and Y within 0.000001 with Z
                                    // changing by more than 0.0001. A sloped pipe fits neither
                                    // test and is ignored, as are horizontal neighbours.
                                    if ((Math.Abs(point0.X - point1.X) > 0.0001
                                        || Math.Abs(point0.Y - point1.Y) > 0.0001)
                                        && Math.Abs(point0.Z - point1.Z) < 0.000001)
                                    {
                                        //横向
                                    }
                                    else if (Math.Abs(point0.X - point1.X) < 0.000001
                                       && Math.Abs(point0.Y - point1.Y) < 0.000001
                                       && Math.Abs(point0.Z - point1.Z) > 0.0001)
                                    {
                                        //该处立管即使没有设备，也要保留，循环高度，需要循环的立管接着这个循环立管走
                                        m_StartingStandPipe.Add(new TreeNode(m_Doc, nextElement.Id));
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }

        /**
         *遍历所调用对象，判断线管类型（垂直、水平）
         * */
        private void TraversalPipeType(TreeNode elementNode)
        {
            // Classifies this node, then its subtree depth first; only pipes are typed. A pipe
            // whose Z changes by more than 0.0001 becomes STAND_PIPE even if it also runs
            // sideways. One with a Z change below 0.000001 and some X or Y extent becomes
            // HORIZONTAL_PIPE. A slope between those tolerances leaves PipeType as it was.
            Autodesk.Revit.DB.Element element = GetElementById(elementNode.Id);

            Autodesk.Revit.DB.Plumbing.Pipe pipe = element as Autodesk.Revit.DB.Plumbing.Pipe;
            //遍历图元，将已下改为垂直管类型
            if (pipe != null)
            {
                Autodesk.Revit.DB.LocationCurve locationCurve = (pipe.Location as Autodesk.Revit.DB.LocationCurve);
                Autodesk.Revit.DB.XYZ point0 = locationCurve.Curve.GetEndPoint(0);
                Autodesk.Revit.DB.XYZ point1 = locationCurve.Curve.GetEndPoint(1);

                //查找两个端点Z值相差大于0值，则是垂直的立管
                if (Math.Abs(point0.Z - point1.Z) > 0.0001)
                {
                    elementNode.PipeType = TreeNode.PipeObjectType.STAND_PIPE;
                }
                else if (Math.Abs(point0.X - point1.X) > 0.0001 || Math.Abs(point0.Y - point1.Y) > 0.0001)
                {
                    if (Math.Abs(point0.Z - point1.Z) < 0.000001)
                    {
                        //水平横向管道（级别在z方向，点的xy坐标不在同一平面，为相对该立管横向的管）
                        elementNode.PipeType = TreeNode.PipeObjectType.HORIZONTAL_PIPE;
                    }


                }
            }
            // Applies to children of a riser that is not a tree root. A horizontal child whose
            // whole subtree stays within its floor band, as ifHomePipe tests, becomes a HOME_PIPE
            // leaf: its children are cleared, its level is set, and recursion into it is skipped.
            foreach (TreeNode nodeId in elementNode.ChildNodes)
            {
                if (elementNode.Parent != null && elementNode.PipeType == TreeNode.PipeObjectType.STAND_PIPE)
                {
                    // Every child is a pipe, because AppendChildren folds fittings away and adds
                    // only pipe nodes, so the cast to Pipe holds here.
                    Autodesk.Revit.DB.LocationCurve locationCurve = ((this.GetElementById(nodeId.Id) as Autodesk.Revit.DB.Plumbing.Pipe).Location as Autodesk.Revit.DB.LocationCurve);
                    Autodesk.Revit.DB.XYZ point0 = locationCurve.Curve.GetEndPoint(0);
                    Autodesk.Revit.DB.XYZ point1 = locationCurve.Curve.GetEndPoint(1);
                    if (Math.Abs(point0.X - point1.X) > 0.0001 || Math.Abs(point0.Y - point1.Y) > 0.0001)
                    {
                        if (Math.Abs(point0.Z - point1.Z) < 0.000001)
                        {
                            // The band runs from the highest kept level below the child's first
                            // endpoint to the lowest kept level above it.
                            double currentLevelHeight = GetCurrentElementLevelHeight(nodeId);
                            double nextLevelHeight = GetCurrentElementNextLevelHeight(nodeId);
                            if (this.ifHomePipe(nodeId, currentLevelHeight, nextLevelHeight))
                            {
                                nodeId.PipeType = TreeNode.PipeObjectType.HOME_PIPE;
                                nodeId.ChildNodes.Clear();
                                this.SetPipeLevel(nodeId);
                                continue;
                            }
                        }
                    }
                }

                // Children are classified before SetPipeLevel runs for this node, so a node's
                // level is computed after its whole subtree.
                this.TraversalPipeType(nodeId);
            }
            // SetPipeLevel casts to Pipe, so every node reaching this line must be a pipe.
            SetPipeLevel(elementNode);

        }

        /// <summary>
        /// 遍历每个系统立管下路线
        /// 判断管径大小一致，同一立管去掉多余步骤
        /// </summary>
        /// <param name="elementNode"></param>
        private void TraversalPipeType1(TreeNode elementNode)
        {
            // Merges repeat until none happens. While this node has exactly one child that is not
            // a HOME_PIPE, with the same diameter and the same Level, that child is removed and
            // its children attached here. Example: riser R (DN100) has one child A (DN100, same
            // level) whose children are B and C; one pass makes B and C children of R, and the
            // loop checks again. Afterwards the method recurses into the surviving children.
            bool isTraversal;
            do
            {
                isTraversal = false;
                if (elementNode.ChildNodes.Count == 1)
                {
                    TreeNode treeNode = null;
                    //无分支管
                    foreach (TreeNode childVar in elementNode.ChildNodes)
                    {
                        treeNode = childVar;
                    }
                    if (treeNode.PipeType != TreeNode.PipeObjectType.HOME_PIPE)
                    {

                        Autodesk.Revit.DB.Plumbing.Pipe treeNodePipe = this.GetElementById(treeNode.Id) as Autodesk.Revit.DB.Plumbing.Pipe;
                        Autodesk.Revit.DB.Plumbing.Pipe elementNodePipe = this.GetElementById(elementNode.Id) as Autodesk.Revit.DB.Plumbing.Pipe;

                        //同一层的连续管道管径一样
                        if (elementNodePipe.Diameter == treeNodePipe.Diameter)
                        {
                            if (treeNode.Level.Id == elementNode.Level.Id)
                            {
                                isTraversal = true;

                                // The spliced children get this node as Parent, so the absorbed
                                // pipe disappears from the tree and is never laid out or drawn.
                                elementNode.ChildNodes.Clear();
                                if (treeNode.ChildNodes.Count > 0)
                                {
                                    foreach (TreeNode childVar in treeNode.ChildNodes)
                                    {
                                        elementNode.ChildNodes.Add(childVar);
                                        childVar.Parent = elementNode;
                                    }
                                }

                                TreeNode standPipe = null;
                                // Finds the node whose level should follow the merge: this node
                                // itself or, for an INHERIT_PARENT node, the nearest ancestor with
                                // another type. The upward walk assumes such an ancestor exists.
                                if (elementNode.PipeType == TreeNode.PipeObjectType.INHERIT_PARENT)
                                {
                                    standPipe = elementNode.Parent;
                                    while (standPipe.PipeType == TreeNode.PipeObjectType.INHERIT_PARENT)
                                    {
                                        standPipe = standPipe.Parent;
                                    }

                                }
                                else
                                {
                                    standPipe = elementNode;
                                }

                                // Only a riser takes the absorbed child's level. When this node is
                                // itself the riser the level ids are already equal, so in effect
                                // only an INHERIT_PARENT chain can move its riser ancestor to
                                // another level.
                                if (standPipe.PipeType == TreeNode.PipeObjectType.STAND_PIPE)
                                {
                                    standPipe.Level = treeNode.Level;
                                }
                            }
                        }
                    }
                }
            } while (isTraversal);

            foreach (TreeNode nodeId in elementNode.ChildNodes)
            {
                TraversalPipeType1(nodeId);
            }
        }

        private void TraversalAndCheckHomePipe(TreeNode elementNode)
        {
            // A horizontal pipe hanging directly off any riser, including a tree root, becomes a
            // HOME_PIPE when it and all its descendants lie within its floor band. Its children
            // are cleared so it is drawn as a terminal stub with the end device.
            if (elementNode.Parent != null
               && elementNode.Parent.PipeType == TreeNode.PipeObjectType.STAND_PIPE
               && elementNode.PipeType == TreeNode.PipeObjectType.HORIZONTAL_PIPE)
            {
                double currentLevelHeight = GetCurrentElementLevelHeight(elementNode);
                double nextLevelHeight = GetCurrentElementNextLevelHeight(elementNode);
                if (this.ifHomePipe(elementNode, currentLevelHeight, nextLevelHeight))
                {
                    elementNode.PipeType = TreeNode.PipeObjectType.HOME_PIPE;
                    // Clearing before the loop below means the recursion skips the pruned subtree.
                    elementNode.ChildNodes.Clear();
                }
            }
            foreach (TreeNode nodeId in elementNode.ChildNodes)
            {
                TraversalAndCheckHomePipe(nodeId);
            }
        }

        private void TraversalAndCheckStandPipeOffset(TreeNode elementNode)
        {
            // Shortcuts a riser offset under a riser with several children. The first horizontal
            // child on the riser's level whose only child is a riser on another level is replaced
            // by that riser, which is reparented here. The horizontal pipe drops out of the
            // drawing, and the riser moves to the end of the child list, changing its layout
            // index.
            if (elementNode.ChildNodes.Count > 1 && elementNode.PipeType == TreeNode.PipeObjectType.STAND_PIPE)
            {
                foreach (TreeNode childVar in elementNode.ChildNodes)
                {
                    if (childVar.ChildNodes.Count == 1
                        && childVar.PipeType == TreeNode.PipeObjectType.HORIZONTAL_PIPE
                        && elementNode.Level.Id == childVar.Level.Id)
                    {
                        TreeNode treeNode = null;
                        foreach (TreeNode itemVar in childVar.ChildNodes)
                        {
                            treeNode = itemVar;
                            break;
                        }
                        if (treeNode.PipeType == TreeNode.PipeObjectType.STAND_PIPE && treeNode.Level.Id != childVar.Level.Id)
                        {
                            elementNode.ChildNodes.Remove(childVar);
                            elementNode.ChildNodes.Add(treeNode);
                            treeNode.Parent = elementNode;
                            // At most one replacement is made per node. The break leaves the
                            // foreach right after the list changed, which also keeps the
                            // enumerator from throwing on the modified list.
                            break;
                        }
                    }
                }
            }

            // The recursion runs after the replacement, so the reattached riser is checked as
            // well.
            foreach (TreeNode childVar in elementNode.ChildNodes)
            {
                this.TraversalAndCheckStandPipeOffset(childVar);
            }
        }

        //组织样式管线 设定子管线进入父管线的位置

        public
            double OrganizationSystemLine(TreeNode elementNode, int ChildNodeNum)
        {
            // Fills LinesEndPoint with this node's polyline in diagram units, sets RightBottom,
            // then recurses. ChildNodeNum is the node's index among its parent's children and
            // selects the horizontal shapes. Nodes that are not pipes get no points and only pass
            // the call on to their children.
            Autodesk.Revit.DB.Element element = this.GetElementById(elementNode.Id);
            Autodesk.Revit.DB.Plumbing.Pipe pipe = element as Autodesk.Revit.DB.Plumbing.Pipe;
            if (pipe != null)
            {
                Autodesk.Revit.DB.LocationCurve locationCurve = (pipe.Location as Autodesk.Revit.DB.LocationCurve);
                Autodesk.Revit.DB.XYZ point0 = locationCurve.Curve.GetEndPoint(0);
                Autodesk.Revit.DB.XYZ point1 = locationCurve.Curve.GetEndPoint(1);
                // The reference is the nearest ancestor typed STAND_PIPE or HORIZONTAL_PIPE,
                // skipping HOME_PIPE and INHERIT_PARENT nodes; the walk assumes one exists. Its
                // last point becomes coordinateRef, so each child starts where that ancestor's
                // drawn line ends. A root starts at (0,0).
                TreeNode nodeRef = elementNode.Parent;
                //draw at top of current level
                Autodesk.Revit.DB.XYZ coordinateRef = new Autodesk.Revit.DB.XYZ(0, 0, 0);
                Autodesk.Revit.DB.XYZ returnCoorindate = null;
                if (elementNode.Parent != null)
                {
                    while (nodeRef.PipeType != TreeNode.PipeObjectType.STAND_PIPE
                        && nodeRef.PipeType != TreeNode.PipeObjectType.HORIZONTAL_PIPE)
                    {
                        nodeRef = nodeRef.Parent;
                    }
                    //立管是从下一级绘制，横管继承立管的数据
                    foreach (Autodesk.Revit.DB.XYZ itemVar in nodeRef.LinesEndPoint)
                    {
                        // After the loop coordinateRef is the final point of the reference
                        // polyline, because each pass overwrites it.
                        coordinateRef = itemVar;
                    }
                }
              
                //创建图形
                if (elementNode.PipeType == TreeNode.PipeObjectType.STAND_PIPE)
                {
                    returnCoorindate = coordinateRef;
                    elementNode.LinesEndPoint.Add(coordinateRef);
                    // A non-root riser counts as upward when its parent's first endpoint is lower
                    // than its own first endpoint. For a root only the first child is inspected,
                    // because both branches break. With no children it stays false, i.e. downward.
                    bool isUpSlope = false;//判断立管走向
                    if (elementNode.Parent != null)
                    {
                        Autodesk.Revit.DB.LocationCurve parentLocationCurve = (this.GetElementById(elementNode.Parent.Id) as Autodesk.Revit.DB.Plumbing.Pipe).Location as Autodesk.Revit.DB.LocationCurve;
                        Autodesk.Revit.DB.XYZ parentPoint0 = parentLocationCurve.Curve.GetEndPoint(0);

                        if (parentPoint0.Z < point0.Z)
                        {
                            isUpSlope = true;
                        }
                        else
                        {
                            isUpSlope = false;
                        }
                    }
                    else
                    {
                        //查找第一个水平通路，若是向下的水平通路，是下行上立管，与横向管等高分布
                        foreach (TreeNode nodeId in elementNode.ChildNodes)
                        {
                            Autodesk.Revit.DB.LocationCurve childLocationCurve = (this.GetElementById(nodeId.Id) as Autodesk.Revit.DB.Plumbing.Pipe).Location as Autodesk.Revit.DB.LocationCurve;
                            Autodesk.Revit.DB.XYZ childPoint0 = childLocationCurve.Curve.GetEndPoint(0);
                            if (childPoint0.Z > point0.Z)
                            {
                                isUpSlope = true;
                                break;
                            }
                            else
                            {
                                isUpSlope = false;
                                break;
                            }
                        }
                    }
                    if (elementNode.Parent == null)
                    {
                        // An upward root replaces its start point. The first root, with
                        // m_GlobalRightBottom.X still 0, gets (0,-3), (0,2), (4,2). A later root
                        // links to the previous root's extent G: (2,-3), (2,0), (G,0), (G,2); e.g.
                        // G = 30 gives a run from x = 2 to x = 30. A downward root keeps (0,0) and
                        // adds (0,-10).
                        if (isUpSlope)//上层立管
                        {
                            elementNode.LinesEndPoint.Clear();
                            //全局右下角为0，没有
                    
                            if (m_GlobalRightBottom.X == 0)
                            {
                                //第一个自带排水标线流入第一个立管的位置
                                elementNode.LinesEndPoint.Add(new Autodesk.Revit.DB.XYZ(coordinateRef.X, coordinateRef.Y - 3, 0));
                                elementNode.LinesEndPoint.Add(new Autodesk.Revit.DB.XYZ(coordinateRef.X, coordinateRef.Y + 2, 0));
                                elementNode.LinesEndPoint.Add(new Autodesk.Revit.DB.XYZ(coordinateRef.X + 4, coordinateRef.Y + 2, 0));
                            }
                            //连进上一个横向管的下管道线里（第二根立管及以上）
                            else
                            {
                                elementNode.LinesEndPoint.Add(new Autodesk.Revit.DB.XYZ(coordinateRef.X + 2, coordinateRef.Y - 3, 0));
                                elementNode.LinesEndPoint.Add(new Autodesk.Revit.DB.XYZ(coordinateRef.X + 2, coordinateRef.Y, 0));                                
                                elementNode.LinesEndPoint.Add(new Autodesk.Revit.DB.XYZ(coordinateRef.X + m_GlobalRightBottom.X, coordinateRef.Y, 0));
                                elementNode.LinesEndPoint.Add(new Autodesk.Revit.DB.XYZ(coordinateRef.X + m_GlobalRightBottom.X, coordinateRef.Y + 2, 0));
                                
                            }
                        }
                        else
                        {
                            elementNode.LinesEndPoint.Add(new Autodesk.Revit.DB.XYZ(coordinateRef.X, coordinateRef.Y - DefaultStandPipeDistance, 0));
                        }
                    }
                    else
                    {
                        // A non-root riser is drawn straight from its reference point to its
                        // level's row. Y is 10 per kept level between the riser's chosen endpoint
                        // and the start node's level, plus 2. Example: three levels above the
                        // start node gives Y = 32 at the reference X.
                        double coordRefY = this.GetCurrentElementNodeRefY(elementNode, isUpSlope) + 2;//联动的立管往下200mm
                        double y = coordRefY;
                        double z = coordinateRef.Z;
                        returnCoorindate = new Autodesk.Revit.DB.XYZ(returnCoorindate.X, coordRefY, 0);
                        elementNode.LinesEndPoint.Add(returnCoorindate);

                    }
                    //记录立管的右下角
                    elementNode.RightBottom = new Autodesk.Revit.DB.XYZ(coordinateRef.X, coordinateRef.Y, 0);
                }
                else if (elementNode.PipeType == TreeNode.PipeObjectType.HORIZONTAL_PIPE)
                {
                    Autodesk.Revit.DB.XYZ recordXyz = coordinateRef;
                    //第一个横向管进入垂直管后的y设置
                    if (ChildNodeNum > 0)
                    {
                        // Every child after the first starts 2 units below the reference point, so
                        // sibling branches leave the parent at staggered heights.
                        recordXyz = new Autodesk.Revit.DB.XYZ(coordinateRef.X, coordinateRef.Y - 2, 0);
                    }
                    elementNode.LinesEndPoint.Add(recordXyz);

                    //绘制右侧系统标示线
                    if (elementNode.Parent == null)
                    {
                        // A root horizontal pipe is a single run 10 units to the right.
                        elementNode.LinesEndPoint.Add(new Autodesk.Revit.DB.XYZ(coordinateRef.X + 10, coordinateRef.Y, 0));
                    }
                    else if (elementNode.Parent.ChildNodes.Count == 1)
                    {
                        var parentElement = this.GetElementById(elementNode.Parent.Id);
                        //直行管段+直行管段 字母p会向上弯一定的度数
                        if (elementNode.Parent.PipeType == TreeNode.PipeObjectType.HORIZONTAL_PIPE)
                        {
                            // An only child following a horizontal parent first drops 2; then
                            // every only child runs 5 to the right. Example: start (10,6) under a
                            // horizontal parent gives (10,6), (10,4), (15,4).
                            recordXyz = new Autodesk.Revit.DB.XYZ(recordXyz.X, recordXyz.Y - 2, 0);
                            elementNode.LinesEndPoint.Add(recordXyz);
                        }
                        recordXyz = new Autodesk.Revit.DB.XYZ(recordXyz.X + 5, recordXyz.Y, 0);
                        elementNode.LinesEndPoint.Add(recordXyz);
                    }
                    else
                    {
                        //遍历转换出的横向管顺序
                        switch (ChildNodeNum)
                        {
                            case 0:
                                // Index 0 ends 5 to the right of whichever is further right, the
                                // reference node's current RightBottom.X or the start. Example:
                                // start (4,12) with RightBottom.X = 20 gives (25,12); with
                                // RightBottom.X = 2 it gives (9,12). RightBottom grows as earlier
                                // siblings are laid out, so later siblings are pushed to the right
                                // of them.
                                if (nodeRef.RightBottom != null && nodeRef.RightBottom.X >= recordXyz.X)
                                {
                                    recordXyz = new Autodesk.Revit.DB.XYZ(nodeRef.RightBottom.X + 5, recordXyz.Y, 0);
                                }
                                else
                                {
                                    recordXyz = new Autodesk.Revit.DB.XYZ(recordXyz.X + 5, recordXyz.Y, 0);
                                }
                                elementNode.LinesEndPoint.Add(recordXyz);
                                break;
                            case 1:
                                // Index 1 starts 2 below the reference. When the reference extent
                                // reaches past it, the line runs to RightBottom.X + 15 and then
                                // rises 2, back to the reference Y. Otherwise it only runs 5 to
                                // the right.
                                if (nodeRef.RightBottom.X >= recordXyz.X)
                                {
                                    recordXyz = new Autodesk.Revit.DB.XYZ(nodeRef.RightBottom.X + 15, recordXyz.Y, 0);//15
                                    elementNode.LinesEndPoint.Add(recordXyz);
                                    recordXyz = new Autodesk.Revit.DB.XYZ(recordXyz.X, recordXyz.Y + 2, 0);
                                }
                                else
                                {
                                    recordXyz = new Autodesk.Revit.DB.XYZ(recordXyz.X + 5, recordXyz.Y, 0);
                                }
                                elementNode.LinesEndPoint.Add(recordXyz);
                                break;
                            case 2:
                                // Index 2 drops a further 2, 4 below the reference in total,
                                // before running right as index 0 does. Indices 3 and above match
                                // no case, so such a child keeps only its start point and draws no
                                // segment.
                                recordXyz = new Autodesk.Revit.DB.XYZ(recordXyz.X, recordXyz.Y - 2, 0);
                                elementNode.LinesEndPoint.Add(recordXyz);
                                if (nodeRef.RightBottom.X >= recordXyz.X)
                                {
                                    recordXyz = new Autodesk.Revit.DB.XYZ(nodeRef.RightBottom.X + 5, recordXyz.Y, 0);
                                }
                                else
                                {
                                    recordXyz = new Autodesk.Revit.DB.XYZ(recordXyz.X + 5, recordXyz.Y, 0);
                                }
                                elementNode.LinesEndPoint.Add(recordXyz);
                                break;
                        }


                    }
                    //记录横向管的右下角
                    elementNode.RightBottom = new Autodesk.Revit.DB.XYZ(recordXyz.X, recordXyz.Y, 0);
                }
                else if (elementNode.PipeType == TreeNode.PipeObjectType.HOME_PIPE)
                {
                    //记录横向管的右下角
                    Autodesk.Revit.DB.XYZ recordXyz = coordinateRef;
                    // A home pipe is a 2-unit stub from the reference point. RightBottom is placed
                    // 20 beyond its end, so extents and later siblings clear the end device symbol
                    // and texts placed 16 right of the stub start. Example: start (10,5) gives
                    // points (10,5) and (12,5), with RightBottom (32,5).
                    elementNode.LinesEndPoint.Add(recordXyz);

                    recordXyz = new Autodesk.Revit.DB.XYZ(recordXyz.X + 2, recordXyz.Y, 0);
                    elementNode.LinesEndPoint.Add(recordXyz);
                    elementNode.RightBottom = new Autodesk.Revit.DB.XYZ(recordXyz.X + 20, recordXyz.Y, 0);
                }
            }


            //循环控制变量，重分级后的节点数
            int num = 0;

            // Children are laid out in list order, which AppendChildren sorted by diameter and the
            // offset check may have changed. After each child this node's RightBottom takes the
            // larger X and larger Y, so later siblings and the next root see the accumulated
            // extent.
            foreach (TreeNode nodeId in elementNode.ChildNodes)
            {
                OrganizationSystemLine(nodeId, num);
                num++;
                if (nodeId.RightBottom.X > elementNode.RightBottom.X)
                {
                    elementNode.RightBottom = new Autodesk.Revit.DB.XYZ(nodeId.RightBottom.X, elementNode.RightBottom.Y, 0);
                }
                if (nodeId.RightBottom.Y > elementNode.RightBottom.Y)
                {
                    elementNode.RightBottom = new Autodesk.Revit.DB.XYZ(elementNode.RightBottom.X, nodeId.RightBottom.Y, 0);
                }
            }

            // The return value is always 0 and Traverse ignores it.
            return 0;
        }



        //设置管段标高
        private void SetPipeLevel(TreeNode elementNode)
        {
            // Assigns the node's Level from its endpoints and floor band; the element must be a
            // pipe. Horizontal and home pipes use the band around their first endpoint, and other
            // pipes use the band around their lower endpoint.
            Autodesk.Revit.DB.Plumbing.Pipe pipe = this.GetElementById(elementNode.Id) as Autodesk.Revit.DB.Plumbing.Pipe;
            Autodesk.Revit.DB.LocationCurve locationCurve = (pipe.Location as Autodesk.Revit.DB.LocationCurve);
            Autodesk.Revit.DB.XYZ point0 = locationCurve.Curve.GetEndPoint(0);
            Autodesk.Revit.DB.XYZ point1 = locationCurve.Curve.GetEndPoint(1);
            double currentLevelHeight = 0;
            double nextLevelHeight = 0;
            if (elementNode.PipeType == TreeNode.PipeObjectType.HORIZONTAL_PIPE
                || elementNode.PipeType == TreeNode.PipeObjectType.HOME_PIPE)
            {
                currentLevelHeight = GetCurrentElementLevelHeight(elementNode);
                nextLevelHeight = GetCurrentElementNextLevelHeight(elementNode);
            }
            else
            {
                if (point0.Z > point1.Z)
                {
                    currentLevelHeight = GetCurrentElementLevelHeight(point1.Z);
                    nextLevelHeight = GetCurrentElementNextLevelHeight(point1.Z);
                }
                else
                {
                    currentLevelHeight = GetCurrentElementLevelHeight(point0.Z);
                    nextLevelHeight = GetCurrentElementNextLevelHeight(point0.Z);
                }
            }

            if (pipe != null)
            {
                // With both endpoints strictly inside the band, the level comes from the first
                // endpoint. If either endpoint is above the next level, the higher endpoint
                // decides; e.g. band 0 to 12 and a riser from 3 to 20 gives the level containing
                // 20. Otherwise, such as an endpoint exactly on the next level, Level is left
                // unchanged.
                if (point0.Z > currentLevelHeight && point1.Z > currentLevelHeight
                    && point0.Z < nextLevelHeight && point1.Z < nextLevelHeight)
                {
                    elementNode.Level = this.GetElementLevel(point0.Z);
                }
                else if (point0.Z > nextLevelHeight || point1.Z > nextLevelHeight)
                {
                    if (point0.Z > point1.Z)//起始节点离主管道节点近
                    {
                        elementNode.Level = this.GetElementLevel(point0.Z);
                    }
                    else
                    {
                        elementNode.Level = this.GetElementLevel(point1.Z);
                    }
                }
            }



        }

        /// <summary>
        /// True when this pipe and every descendant have both endpoints between CurrentLevelHeight
        /// and NextLevelHeight + 0.1; the lower bound has no tolerance. Example with band 0 to 12:
        /// endpoints 11.5 and 12.05 pass, 12.2 fails. A leaf is judged on its own endpoints only.
        /// </summary>
        private bool ifHomePipe(TreeNode elementNode, double CurrentLevelHeight, double NextLevelHeight)
        {
            Autodesk.Revit.DB.LocationCurve nodeLocationCurve = (this.GetElementById(elementNode.Id) as Autodesk.Revit.DB.Plumbing.Pipe).Location as Autodesk.Revit.DB.LocationCurve;
            Autodesk.Revit.DB.XYZ point0 = nodeLocationCurve.Curve.GetEndPoint(0);
            Autodesk.Revit.DB.XYZ point1 = nodeLocationCurve.Curve.GetEndPoint(1);
            if (point0.Z - NextLevelHeight > 0.1
                || point0.Z - CurrentLevelHeight < 0
                || point1.Z - NextLevelHeight > 0.1
                || point1.Z - CurrentLevelHeight < 0)
            {
                return false;
            }
            foreach (TreeNode nodeId in elementNode.ChildNodes)
            {
                if (!this.ifHomePipe(nodeId, CurrentLevelHeight, NextLevelHeight))
                {
                    return false;
                }
            }
            return true;
        }

        //获取当前节点的层高,区间段确定，即中国字符不能作为楼层名称。
        private double GetCurrentElementLevelHeight(TreeNode elementNode)
        {
            // Returns the elevation of the highest kept level strictly below the pipe's first
            // endpoint. Example with levels at 0, 12 and 24: Z = 13 gives 12, and Z = 12 gives 0.
            // The endpoint must lie above the lowest kept level, since topLevel otherwise stays
            // null.
            Autodesk.Revit.DB.LocationCurve nodeLocationCurve = (this.GetElementById(elementNode.Id) as Autodesk.Revit.DB.Plumbing.Pipe).Location as Autodesk.Revit.DB.LocationCurve;
            Autodesk.Revit.DB.XYZ point0 = nodeLocationCurve.Curve.GetEndPoint(0);
            Autodesk.Revit.DB.Level topLevel = null;
            foreach (Autodesk.Revit.DB.Level nodeLevel in m_Level)
            {
                if (point0.Z <= nodeLevel.Elevation)
                {
                    break;
                }
                topLevel = nodeLevel;
            }
            return topLevel.Elevation;
        }
        //获取当前节点的层高,区间段确定，即中国字符不能作为楼层名称。
        private double GetCurrentElementLevelHeight(double elevation)
        {
            // Same rule as the overload above, applied to a given elevation.
            Autodesk.Revit.DB.Level topLevel = null;
            foreach (Autodesk.Revit.DB.Level nodeLevel in m_Level)
            {
                if (elevation <= nodeLevel.Elevation)
                {
                    break;
                }
                topLevel = nodeLevel;
            }
            return topLevel.Elevation;
        }
        //获取当前节点的下层高
        private double GetCurrentElementNextLevelHeight(TreeNode elementNode)
        {
            // Returns the elevation of the lowest kept level strictly above the pipe's first
            // endpoint. With none above it returns the highest level in the document, including
            // filtered-out ones. Example with levels 0, 12 and 24: Z = 12 gives 24, and Z = 30
            // gives m_MaxLevel's elevation.
            Autodesk.Revit.DB.LocationCurve nodeLocationCurve = (this.GetElementById(elementNode.Id) as Autodesk.Revit.DB.Plumbing.Pipe).Location as Autodesk.Revit.DB.LocationCurve;
            Autodesk.Revit.DB.XYZ point0 = nodeLocationCurve.Curve.GetEndPoint(0);
            foreach (Autodesk.Revit.DB.Level nodeLevel in m_Level)
            {
                if (point0.Z < nodeLevel.Elevation)
                {
                    return nodeLevel.Elevation;
                }
            }
            return m_MaxLevel.Elevation;
        }
        //获取当前节点的下层高
        private double GetCurrentElementNextLevelHeight(double elevation)
        {
            // Same search for a given elevation, but it returns 0 when no kept level lies above.
            // Any positive height then compares as above the result.
            foreach (Autodesk.Revit.DB.Level nodeLevel in m_Level)
            {
                if (elevation < nodeLevel.Elevation)
                {
                    return nodeLevel.Elevation;
                }
            }
            return 0;
        }
        /// <summary>
        /// 参考横坐标最有级别level*模版楼层1层的高度
        /// 主要解决转换时中间层横向管线过长跨层高次最高次数*1000mm的问题。
        /// 纠正中间层横向管总有顺延几层赶高度
        /// </summary>
        /// <param name="elementNode"></param>
        private double GetCurrentElementNodeRefY(TreeNode elementNode, bool isUpSlope)
        {
            // Picks the higher endpoint for an upward riser and the lower one otherwise. It
            // returns 10 times the difference between the indices of that endpoint's level and the
            // start node's level in m_Level. Example: start node on index 1 and endpoint on index
            // 4 gives 30. Levels are matched by name, so with duplicate names the last match wins.
            int startingElementeLevelNum = 0;
            int refElementeLevelNum = 0;

            Autodesk.Revit.DB.LocationCurve nodeLocationCurve = (this.GetElementById(elementNode.Id) as Autodesk.Revit.DB.Plumbing.Pipe).Location as Autodesk.Revit.DB.LocationCurve;
            Autodesk.Revit.DB.XYZ point0 = nodeLocationCurve.Curve.GetEndPoint(0);
            Autodesk.Revit.DB.XYZ point1 = nodeLocationCurve.Curve.GetEndPoint(1);
            Autodesk.Revit.DB.XYZ refPoint = null;
            if (isUpSlope)
            {
                if (point0.Z > point1.Z)
                {
                    refPoint = point0;
                }
                else
                {
                    refPoint = point1;
                }
            }
            else
            {
                if (point0.Z < point1.Z)
                {
                    refPoint = point0;
                }
                else
                {
                    refPoint = point1;
                }
            }

            int num = 0;
            foreach (Autodesk.Revit.DB.Level nodeLevel in m_Level)
            {
                // GetElementLevel is re-evaluated on each pass and returns null for a point at or
                // below the lowest kept level, so refPoint must lie above it.
                if (this.GetElementLevel(refPoint.Z).Name == nodeLevel.Name)//当前位置级别
                {
                    refElementeLevelNum = num;
                }
                if (m_startingElementNode.Level.Name == nodeLevel.Name)
                {
                    startingElementeLevelNum = num;
                }
                num++;
            }

            num = refElementeLevelNum - startingElementeLevelNum;
            return num * 10;
        }
        /**
         * 获取当级字节的级别标识
         * */
        //当前节点级别

        private Autodesk.Revit.DB.Level GetElementLevel(TreeNode node)
        {
            // Returns the highest kept level whose elevation is strictly below the pipe's first
            // endpoint, or null when there is none. A point exactly at a level's elevation belongs
            // to the level beneath: with levels 0 and 12, Z = 12 gives the level at 0.
            Autodesk.Revit.DB.LocationCurve locationCurve = (this.GetElementById(node.Id) as Autodesk.Revit.DB.Plumbing.Pipe).Location as Autodesk.Revit.DB.LocationCurve;
            Autodesk.Revit.DB.XYZ point0 = locationCurve.Curve.GetEndPoint(0);

            Autodesk.Revit.DB.Level topLevel = null;
            foreach (Autodesk.Revit.DB.Level nodeLevel in m_Level)
            {
                if (nodeLevel.Elevation >= point0.Z)
                {
                    break;
                }
                topLevel = nodeLevel;
            }

            return topLevel;
        }
        /// <summary>
        /// //当前节点级别
        /// </summary>
        /// <param name="Elevation"></param>
        /// <returns></returns>
        private Autodesk.Revit.DB.Level GetElementLevel(double Elevation)
        {
            // Same lookup for a given elevation, used by GetCurrentElementNodeRefY and
            // SetPipeLevel with pipe endpoints.
            Autodesk.Revit.DB.Level topLevel = null;
            foreach (Autodesk.Revit.DB.Level nodeLevel in m_Level)
            {
                if (nodeLevel.Elevation >= Elevation)
                {
                    break;
                }
                topLevel = nodeLevel;
            }

            return topLevel;
        }
        /// <summary>
        /// 参考横坐标最有级别level*模版楼层1层的高度
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        private double GetLevelRefY(Autodesk.Revit.DB.Level level)
        {
            // Returns 10 diagram units per kept level between the given level and the start node's
            // level. Example: start node on index 1 and level on index 3 gives 20. Levels below
            // the start node give negative values.
            int startingElementeLevelNum = 0;
            int currentElementeLevelNum = 0;
            int num = 0;
            foreach (Autodesk.Revit.DB.Level nodeLevel in m_Level)
            {
                if (level.Name == nodeLevel.Name)
                {
                    currentElementeLevelNum = num;
                }
                // The entry pipe's computed level is the origin, as in GetCurrentElementNodeRefY,
                // so floor lines and riser Y share one origin.
                if (m_startingElementNode.Level.Name == nodeLevel.Name)
                {
                    startingElementeLevelNum = num;
                }
                num++;
            }
            num = currentElementeLevelNum - startingElementeLevelNum;
            return num * 10;
        }

        //添加系统管线点
        private void CreateCirclePipeLine()
        {
            // Draws a fixed loop-entry graphic left of the origin, independent of the model
            // geometry. Two inlet runs start at x = -8 at y = 4 and y = 2, drop at x = -3 and x =
            // -5, and continue to x = 3 at y = -3 and y = -4. A short link at x = 3 closes them,
            // and both inlets carry the start pipe's size label.
            double diameter = (this.GetElementById(m_startingElementNode.Id) as Autodesk.Revit.DB.Plumbing.Pipe).Diameter;
            // Revit stores lengths in feet, so multiplying by 304.8 gives millimetres, and f0
            // rounds to whole millimetres. Example: 0.3281 ft gives 100.005, written as DN100.
            diameter = diameter * 304.8;
            string strSize = "DN" + diameter.ToString("f0");

            // Each inlet label is right-aligned at a point 0.8 above its run, near the run's right
            // end, in the 0.08 size used for all pipe labels.
            Autodesk.Revit.DB.XYZ recordPoint0 = new Autodesk.Revit.DB.XYZ(-8, 4, 0);
            Autodesk.Revit.DB.XYZ recordPoint1 = new Autodesk.Revit.DB.XYZ(-3, 4, 0);
            //星型横向管
            SprinklingLine.Append(new Autodesk.Revit.DB.XYZ(recordPoint0.X, recordPoint0.Y, 0), new Autodesk.Revit.DB.XYZ(recordPoint1.X, recordPoint1.Y, 0));
            //创建标签
            
            m_Doc.Create.NewTextNote(m_Doc.ActiveView,
                                        new Autodesk.Revit.DB.XYZ(PlumbingUnit.Unit.ConvertToAPI((recordPoint0.X + 4), m_Dut), PlumbingUnit.Unit.ConvertToAPI(recordPoint0.Y + 0.8, m_Dut), 0), //放置点
                                        new Autodesk.Revit.DB.XYZ(1, 0, 0), //方向
                                        new Autodesk.Revit.DB.XYZ(1, 0, 0),//向下拉出方向
                                        0.08,//文字大小
                                        Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,//试文字是在点的什么位置中，上中下，左中右，默认dr右下，这里确保一定是横向的
                                        strSize);//文字内容


            recordPoint0 = new Autodesk.Revit.DB.XYZ(-8, 2, 0);
            recordPoint1 = new Autodesk.Revit.DB.XYZ(-5, 2, 0);
            //横向管
            SprinklingLine.Append(new Autodesk.Revit.DB.XYZ(recordPoint0.X, recordPoint0.Y, 0), new Autodesk.Revit.DB.XYZ(recordPoint1.X, recordPoint1.Y, 0));
            //创建文字
            m_Doc.Create.NewTextNote(m_Doc.ActiveView,
                                        new Autodesk.Revit.DB.XYZ(PlumbingUnit.Unit.ConvertToAPI((recordPoint0.X + 3), m_Dut), PlumbingUnit.Unit.ConvertToAPI(recordPoint0.Y + 0.8, m_Dut), 0), //放置点
                                        new Autodesk.Revit.DB.XYZ(1, 0, 0), //方向
                                        new Autodesk.Revit.DB.XYZ(1, 0, 0),//向下拉出方向
                                        0.08,//文字大小
                                        Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,//试文字是在点的什么位置中，上中下，左中右，默认dr右下，这里确保一定是横向的
                                        strSize);//文字内容


            //中间纵向管
            recordPoint0 = new Autodesk.Revit.DB.XYZ(-3, 4, 0);
            recordPoint1 = new Autodesk.Revit.DB.XYZ(-3, -3, 0);
            SprinklingLine.Append(new Autodesk.Revit.DB.XYZ(recordPoint0.X, recordPoint0.Y, 0), new Autodesk.Revit.DB.XYZ(recordPoint1.X, recordPoint1.Y, 0));

            recordPoint0 = new Autodesk.Revit.DB.XYZ(-5, 2, 0);
            recordPoint1 = new Autodesk.Revit.DB.XYZ(-5, -4, 0);
            SprinklingLine.Append(new Autodesk.Revit.DB.XYZ(recordPoint0.X, recordPoint0.Y, 0), new Autodesk.Revit.DB.XYZ(recordPoint1.X, recordPoint1.Y, 0));

            //大横向管
            recordPoint0 = new Autodesk.Revit.DB.XYZ(-3, -3, 0);
            recordPoint1 = new Autodesk.Revit.DB.XYZ(3, -3, 0);
            SprinklingLine.Append(new Autodesk.Revit.DB.XYZ(recordPoint0.X, recordPoint0.Y, 0), new Autodesk.Revit.DB.XYZ(recordPoint1.X, recordPoint1.Y, 0));

            recordPoint0 = new Autodesk.Revit.DB.XYZ(-5, -4, 0);
            recordPoint1 = new Autodesk.Revit.DB.XYZ(3, -4, 0);
            SprinklingLine.Append(new Autodesk.Revit.DB.XYZ(recordPoint0.X, recordPoint0.Y, 0), new Autodesk.Revit.DB.XYZ(recordPoint1.X, recordPoint1.Y, 0));

            recordPoint0 = new Autodesk.Revit.DB.XYZ(3, -3, 0);
            recordPoint1 = new Autodesk.Revit.DB.XYZ(3, -4, 0);
            SprinklingLine.Append(new Autodesk.Revit.DB.XYZ(recordPoint0.X, recordPoint0.Y, 0), new Autodesk.Revit.DB.XYZ(recordPoint1.X, recordPoint1.Y, 0));
        }

        //添加系统管线点
        private void CreateSystemLine(TreeNode elementNode)
        {
            // Emits this node's polyline and labels, then recurses into all children whatever
            // their type. INHERIT_PARENT nodes therefore draw nothing themselves, but their
            // descendants still do.
            if (elementNode.PipeType == TreeNode.PipeObjectType.HORIZONTAL_PIPE
                || elementNode.PipeType == TreeNode.PipeObjectType.STAND_PIPE
                || elementNode.PipeType == TreeNode.PipeObjectType.HOME_PIPE)
            {
                Autodesk.Revit.DB.XYZ recordPoint0 = new Autodesk.Revit.DB.XYZ(0, 0, 0);
                Autodesk.Revit.DB.XYZ recordSPoint0 = new Autodesk.Revit.DB.XYZ(0, 0, 0);
                Autodesk.Revit.DB.XYZ recordSPoint1 = new Autodesk.Revit.DB.XYZ(0, 0, 0);
                int num = 0;
                // Consecutive points are joined, and a point equal in X and Y to the previous kept
                // point is skipped, so no zero-length segment is appended. Example: (0,0), (0,0),
                // (0,-10) yields one segment. recordSPoint0 and recordSPoint1 end as the ends of
                // the last segment, which positions the labels.
                foreach (Autodesk.Revit.DB.XYZ item in elementNode.LinesEndPoint)
                {
                    if (num++ == 0)
                    {
                        recordPoint0 = item;
                    }
                    else
                    {
                        if (item.X != recordPoint0.X || item.Y != recordPoint0.Y)
                        {
                            //创建管线
                            SprinklingLine.Append(new Autodesk.Revit.DB.XYZ(recordPoint0.X, recordPoint0.Y, 0), new Autodesk.Revit.DB.XYZ(item.X, item.Y, 0));
                            //记录端点坐标记入左侧，生成的配管标注在横向管的中间位置(把坐标进行处理使标注放在随管道线弯曲的位置上在)
                            recordSPoint0 = recordPoint0;
                            recordPoint0 = item;
                            recordSPoint1 = item;
                        }
                    }
                }

               
             {
                    double diameter = (this.GetElementById(elementNode.Id) as Autodesk.Revit.DB.Plumbing.Pipe).Diameter;
                     diameter = diameter * 304.8;
                string strSize = "DN" + diameter.ToString("f0");
                
                // The label follows the last segment. A vertical one longer than 8 gets a size
                // label turned along Y, 1 left of and 1 above its start. A horizontal one longer
                // than 8, or any home pipe, gets a horizontal label 1 right and 1 above. With
                // fewer than two distinct points both ends stay at (0,0), so no label is placed
                // for a pipe that is not a home pipe.
                if (recordSPoint0.Y != recordSPoint1.Y)
                    {
                        //点有偏移距离大于某个距离，则产生DN的小标注
                        if (Math.Abs(recordSPoint0.Y - recordSPoint1.Y) > 8)
                        {
                            //创建文字
                            m_Doc.Create.NewTextNote(m_Doc.ActiveView,
                                                        new Autodesk.Revit.DB.XYZ(PlumbingUnit.Unit.ConvertToAPI((recordSPoint0.X - 1), m_Dut), PlumbingUnit.Unit.ConvertToAPI(recordSPoint0.Y + 1, m_Dut), 0), //放置点
                                                        new Autodesk.Revit.DB.XYZ(0, 1, 0), //方向
                                                        new Autodesk.Revit.DB.XYZ(0, 1, 0),//向下拉出方向
                                                        0.08,//文字大小
                                                        Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,//试文字是在点的什么位置中，上中下，左中右，默认dr右下，这里确保一定是横向的
                                                        strSize);//文字内容
                        }
                    }
                    else
                    {
                        if (Math.Abs(recordSPoint0.X - recordSPoint1.X) > 8
                            || elementNode.PipeType == TreeNode.PipeObjectType.HOME_PIPE)
                        {
                            //创建文字
                            m_Doc.Create.NewTextNote(m_Doc.ActiveView,
                                                        new Autodesk.Revit.DB.XYZ(PlumbingUnit.Unit.ConvertToAPI((recordSPoint0.X + 1), m_Dut), PlumbingUnit.Unit.ConvertToAPI(recordSPoint0.Y + 1, m_Dut), 0), //放置点
                                                        new Autodesk.Revit.DB.XYZ(1, 0, 0), //方向
                                                        new Autodesk.Revit.DB.XYZ(1, 0, 0),//向下拉出方向
                                                        0.08,//文字大小
                                                        Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,//试文字是在点的什么位置中，上中下，左中右，默认dr右下，这里确保一定是横向的
                                                        strSize);//文字内容
                        }
                    }

                    if (elementNode.PipeType == TreeNode.PipeObjectType.HOME_PIPE)
                    {
                        // The end device symbol sits at the end of the 2-unit home stub, and its
                        // two texts sit 16 right of the stub start, 4 and 5 below it. Example: a
                        // stub from (10,5) puts the symbol at (12,5) and the texts at (26,1) and
                        // (26,0). A failed placement returns Failed inside CreateFamilyInstance
                        // and drawing continues.
                        CreateFamilyInstance("喷淋系统", new Autodesk.Revit.DB.XYZ(recordSPoint0.X + 2, recordSPoint0.Y, 0));
                        //创建文字
                        m_Doc.Create.NewTextNote(m_Doc.ActiveView,
                                                    new Autodesk.Revit.DB.XYZ(PlumbingUnit.Unit.ConvertToAPI((recordSPoint0.X + 16), m_Dut), PlumbingUnit.Unit.ConvertToAPI(recordSPoint0.Y - 4, m_Dut), 0), //放置点
                                                    new Autodesk.Revit.DB.XYZ(1, 0, 0), //方向
                                                    new Autodesk.Revit.DB.XYZ(1, 0, 0),//向下拉出方向
                                                    0.1,//文字大小
                                                    Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,//试文字是在点的什么位置中，上中下，左中右，默认dr右下，这里确保一定是横向的
                                                    "末端试水装置");//文字内容

                        //创建文字
                        m_Doc.Create.NewTextNote(m_Doc.ActiveView,
                                                        new Autodesk.Revit.DB.XYZ(PlumbingUnit.Unit.ConvertToAPI((recordSPoint0.X + 16), m_Dut), PlumbingUnit.Unit.ConvertToAPI(recordSPoint0.Y - 5, m_Dut), 0), //放置点
                                                        new Autodesk.Revit.DB.XYZ(1, 0, 0), //方向
                                                        new Autodesk.Revit.DB.XYZ(1, 0, 0),//向下拉出方向
                                                        0.08,//文字大小
                                                        Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,//试文字是在点的什么位置中，上中下，左中右，默认dr右下，这里确保一定是横向的
                                                        "间接排水");//文字内容
                        #region 最下层楼层记录
                        // Keeps the highest-elevation level among home pipes; DrawLevelLine stops
                        // after the first level above it.
                        if (m_MaxDrawLevel == null || m_MaxDrawLevel.Elevation < elementNode.Level.Elevation)
                        {
                            m_MaxDrawLevel = elementNode.Level;
                        }
                        #endregion
                    }

                    #region 绘制立管编号
                    //不为根节点的立管，生成该节点对应的母管道的立管编号
                    if (elementNode.PipeType == TreeNode.PipeObjectType.STAND_PIPE)
                    {
                        // Tree roots have no parent and risers fed by a riser are not tagged; only
                        // a riser whose parent has another pipe type gets a number tag.
                        if (elementNode.Parent != null && elementNode.Parent.PipeType != TreeNode.PipeObjectType.STAND_PIPE)
                        {
                            Autodesk.Revit.DB.ParameterSet parameters = (this.GetElementById(elementNode.Id) as Autodesk.Revit.DB.Plumbing.Pipe).Parameters;
                            // The parameter is matched by its display name, and every parameter
                            // with that name and a string value draws its own tag.
                            foreach (Autodesk.Revit.DB.Parameter itemVar in parameters)
                            {
                                if ("立管编号" == itemVar.Definition.Name)
                                {
                                    if (itemVar.AsString() != null)
                                    {
                                        // The tag leader runs diagonally from 1 below the segment
                                        // start to (x+1, y-2), then 3 units across, with the
                                        // number text at (x+3, y-1.2).
                                        AnnotationLine.Append(new Autodesk.Revit.DB.XYZ(recordSPoint0.X, recordSPoint0.Y - 1, 0), new Autodesk.Revit.DB.XYZ(recordSPoint0.X + 1, recordSPoint0.Y - 2, 0));
                                        AnnotationLine.Append(new Autodesk.Revit.DB.XYZ(recordSPoint0.X + 1, recordSPoint0.Y - 2, 0), new Autodesk.Revit.DB.XYZ(recordSPoint0.X + 4, recordSPoint0.Y - 2, 0));
                                        //创建文字
                                        m_Doc.Create.NewTextNote(m_Doc.ActiveView,
                                                                    new Autodesk.Revit.DB.XYZ(PlumbingUnit.Unit.ConvertToAPI((recordSPoint0.X + 3), m_Dut), PlumbingUnit.Unit.ConvertToAPI(recordSPoint0.Y - 1.2, m_Dut), 0), //放置点
                                                                    new Autodesk.Revit.DB.XYZ(1, 0, 0), //方向
                                                                    new Autodesk.Revit.DB.XYZ(1, 0, 0),//向下拉出方向
                                                                    0.08,//文字大小
                                                                    Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,//试文字是在点的什么位置中，上中下，左中右，默认dr右下，这里确保一定是横向的
                                                                    itemVar.AsString());//文字内容
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                }
            }

            foreach (TreeNode nodeId in elementNode.ChildNodes)
            {
                CreateSystemLine(nodeId);
            }
        }
        /// <summary>
        /// 创建族实例
        /// </summary>
        /// <param name="FamilyName">族名</param>
        /// <returns></returns>
        private Autodesk.Revit.UI.Result CreateFamilyInstance(string FamilyName, Autodesk.Revit.DB.XYZ Coordinate)
        {
            //过滤类别为详图项目的族
            Autodesk.Revit.DB.FamilySymbol FamilySymbol = null;
            // Looks for a detail-component type whose family name and type name both equal
            // FamilyName, then places it in the active view at the converted coordinates.
            Autodesk.Revit.DB.FilteredElementCollector FamilySymbols = new Autodesk.Revit.DB.FilteredElementCollector(m_Doc);
            ICollection<Autodesk.Revit.DB.Element> result = FamilySymbols.OfClass(typeof(Autodesk.Revit.DB.FamilySymbol)).OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_DetailComponents).ToElements();
            Autodesk.Revit.DB.FamilySymbol GetFamilySymbol = null;
            foreach (Autodesk.Revit.DB.Element FamilySymbolItem in result)
            {
                FamilySymbol = FamilySymbolItem as Autodesk.Revit.DB.FamilySymbol;
                //类别不为空且族名匹配
                if (FamilySymbol.Category != null && FamilySymbol.Family.Name == FamilyName)
                {
                    List<Autodesk.Revit.DB.FamilySymbol> SymbolList = new List<Autodesk.Revit.DB.FamilySymbol>();//创建族类型列表
                    foreach (Autodesk.Revit.DB.ElementId StyleId in FamilySymbol.Family.GetFamilySymbolIds())
                    {
                        SymbolList.Add(m_Doc.GetElement(StyleId) as Autodesk.Revit.DB.FamilySymbol);
                    }
                    //查找族类型
                    foreach (Autodesk.Revit.DB.FamilySymbol Symbol in SymbolList)
                    {
                        if (Symbol.Name == FamilyName)
                        {
                            GetFamilySymbol = Symbol;
                            break;
                        }
                    }
                    // Only the first family with a matching name is searched; this break ends the
                    // search even when no type inside it matched.
                    break;
                }
            }

      
            // Any failure, including no matching type having been found, ends in the catch and
            // returns Failed instead of throwing to the caller.
            try
            {
                // A family type must be active before an instance of it can be placed, so an
                // inactive one is activated first.
                if (!GetFamilySymbol.IsActive)
                {
                    GetFamilySymbol.Activate();//激活族类型
                }
                // Passing the view makes the instance a view-specific detail item in the active
                // view. Its position is converted from diagram units with m_Dut.
                m_Doc.Create.NewFamilyInstance(new Autodesk.Revit.DB.XYZ(Unit.ConvertToAPI(Coordinate.X, m_Dut), Unit.ConvertToAPI(Coordinate.Y, m_Dut), 0), GetFamilySymbol, m_Doc.ActiveView);
                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (Exception)
            {
                return Autodesk.Revit.UI.Result.Failed;
            }
        }
        //绘制注释线
        public void DrawLine()
        {
            //绘制系统配管线
            SprinklingLine.Draw();
     
            //绘制标注
            AnnotationLine.Draw();

        }
        //绘制楼层线
        public void DrawLevelLine()
        {
            // Levels are taken from the lowest up. Each becomes a horizontal line from x = -10 to
            // one past the last root's right extent, 5 below its row, with its name 1 above the
            // line near the left end. Example: start node on index 1 and level on index 3 gives a
            // line at y = 15.
            foreach (Autodesk.Revit.DB.Level level in this.m_Level)
            {
                double drawLineRelativeHeight = this.GetLevelRefY(level) - 5;
                //楼层线
                this.LevelLine.Append(new Autodesk.Revit.DB.XYZ(PlumbingUnit.Unit.ConvertToAPI(-10, m_Dut), PlumbingUnit.Unit.ConvertToAPI((drawLineRelativeHeight), m_Dut), 0),
                                            new Autodesk.Revit.DB.XYZ(PlumbingUnit.Unit.ConvertToAPI((m_GlobalRightBottom.X + 1), m_Dut), PlumbingUnit.Unit.ConvertToAPI((drawLineRelativeHeight), m_Dut), 0)
                                            );
                //楼层标识文字
                m_Doc.Create.NewTextNote(m_Doc.ActiveView,
                                                    new Autodesk.Revit.DB.XYZ(PlumbingUnit.Unit.ConvertToAPI(-9.5, m_Dut), PlumbingUnit.Unit.ConvertToAPI((drawLineRelativeHeight + 1), m_Dut), 0), //放置点
                                                    new Autodesk.Revit.DB.XYZ(1, 0, 0), //方向
                                                    new Autodesk.Revit.DB.XYZ(1, 0, 0),//向下拉出方向
                                                    0.08,//文字大小
                                                    Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,//试文字是在点的什么位置中，上中下，左中右，默认dr右下，这里确保一定是横向的
                                                    level.Name);//文字内容

                //最下层楼层输出判断
                if (m_MaxDrawLevel != null && level.Elevation > m_MaxDrawLevel.Elevation)
                {
                    // The break comes after the level is drawn, so the first level above the
                    // highest home-pipe level is still drawn and nothing above it. With no home
                    // pipe, every kept level is drawn.
                    break;
                }
            }
            //统一输出绘制
            this.LevelLine.Draw();
        }
        /**
         *获取入口级管线 
         * */
        //设备TreeNode
        //管件TreeNode
        private TreeNode GetStartingElementNode()
        {
            // Chooses a tree root: the system's base equipment when it has one, otherwise the
            // owner of the open connector found by GetOwnerOfOpenConnector.
            TreeNode startNode = null;
            //从0级设备开始搜寻
            Autodesk.Revit.DB.FamilyInstance equipment = m_system.BaseEquipment;
            //开端有设备
            if (equipment != null)
            {
                startNode = new TreeNode(m_Doc, equipment.Id);
            }
            else
            {
                startNode = new TreeNode(m_Doc, this.GetOwnerOfOpenConnector().Id);
            }
            // A root is marked by a null Parent and InputConnector; AppendChildren takes its root
            // branch when Parent is null.
            startNode.Parent = null;
            startNode.InputConnector = null;
            //设备所有级别
            return startNode;
        }

        //获取入口管线所在的图元
        private Autodesk.Revit.DB.Element GetOwnerOfOpenConnector()
        {
            // The search starts from the first element of the system's element set, whichever that
            // is. The result is the owner of the connector GetOpenConnector returns, or null.
            Autodesk.Revit.DB.Element element = null;
            Autodesk.Revit.DB.ElementSet elementSet = m_system.Elements;


            foreach (Autodesk.Revit.DB.Element elem in elementSet)
            {
                element = elem;
                break;
            }


            Autodesk.Revit.DB.Connector connector = this.GetOpenConnector(element, null);
            if (connector != null)
            {
                return connector.Owner;
            }
            else
            {
                return null;
            }
        }

        /**
         *向下递归遍历
         * */
        private Autodesk.Revit.DB.Connector GetOpenConnector(Autodesk.Revit.DB.Element element, Autodesk.Revit.DB.Connector inputConnector)
        {
            //一端开放连接件，小于1半径的
            Autodesk.Revit.DB.Connector openOneSidePipe = null;
            // Depth-first search over system connectors. While fewer than two are recorded, an
            // unconnected connector on a pipe wider than the diameter threshold is added to
            // m_listStartingElementNode. The second one ends the whole search and is returned.
            // Null comes back when this branch reaches no second open end.
            Autodesk.Revit.DB.Connector openBothSidePipe = null;
            Autodesk.Revit.DB.ConnectorManager connectorManager = null;

            if (element is Autodesk.Revit.DB.FamilyInstance)
            {
                Autodesk.Revit.DB.FamilyInstance familyInstance = element as Autodesk.Revit.DB.FamilyInstance;
                connectorManager = familyInstance.MEPModel.ConnectorManager;
            }
            else
            {
                Autodesk.Revit.DB.MEPCurve mepCurve = (element as Autodesk.Revit.DB.MEPCurve);
                connectorManager = mepCurve.ConnectorManager;
            }

            foreach (Autodesk.Revit.DB.Connector connector in connectorManager.Connectors)
            {
                if (connector.MEPSystem != null)
                {
                    //判断是否添加的是入口管道
                    if (connector.MEPSystem.Id.IntegerValue.Equals(m_system.Id.IntegerValue))
                    {
                        // The connector joined to the element the search came from is skipped, so
                        // the search never walks back.
                        if (inputConnector == null || !connector.IsConnectedTo(inputConnector))
                        {
                            //开放
                            if (!connector.IsConnected)
                            {                                  
                                Autodesk.Revit.DB.Plumbing.Pipe pipe = connector.Owner as Autodesk.Revit.DB.Plumbing.Pipe;
                                //从立管开始遍历
                                //from the stand pipe
                                if (pipe.Diameter > 0.0853018372703412 && m_listStartingElementNode.Count < 2)
                                {
                                    m_listStartingElementNode.Add(new TreeNode(m_Doc, connector.Owner.Id));

                                    //一定是两个
                                    if (m_listStartingElementNode.Count == 2)
                                    {
                                        openOneSidePipe = connector;
                                        return openOneSidePipe;
                                    }
                                    continue;
                                }
                                return null;
                            }
                            //两端连接
                            else
                            {
                                // When arriving from another element, this element's highest
                                // point, the upper pipe end or fitting location, is compared with
                                // the next kept level above the lowest point of the element it
                                // came from. If it reaches above that level, the break abandons
                                // this element's remaining connectors, so a branch rising past the
                                // next level is not followed.
                                if (inputConnector != null)
                                {
                                    //T字型连接的情况
                                    Autodesk.Revit.DB.XYZ inputPoint = null;
                                    Autodesk.Revit.DB.XYZ elementPoint = null;
                                    Autodesk.Revit.DB.FamilyInstance inputFamilyInstance = inputConnector.Owner as Autodesk.Revit.DB.FamilyInstance;
                                    if (inputFamilyInstance == null)
                                    {
                                        Autodesk.Revit.DB.Plumbing.Pipe inPipe = (inputConnector.Owner as Autodesk.Revit.DB.Plumbing.Pipe);
                                        Autodesk.Revit.DB.LocationCurve inputPipeCurve = (inPipe.Location as Autodesk.Revit.DB.LocationCurve);
                                        Autodesk.Revit.DB.XYZ inputPt0 = inputPipeCurve.Curve.GetEndPoint(0);
                                        Autodesk.Revit.DB.XYZ inputPt1 = inputPipeCurve.Curve.GetEndPoint(1);
                                        if (inputPt0.Z < inputPt1.Z)
                                        {
                                            inputPoint = inputPt0;
                                        }
                                        else
                                        {
                                            inputPoint = inputPt1;
                                        }
                                    }
                                    else
                                    {
                                        Autodesk.Revit.DB.LocationPoint inputLocationPoint = (inputFamilyInstance.Location as Autodesk.Revit.DB.LocationPoint);
                                        inputPoint = inputLocationPoint.Point;

                                    }
                                    Autodesk.Revit.DB.FamilyInstance elementFamilyInstance = element as Autodesk.Revit.DB.FamilyInstance;

                                    if (elementFamilyInstance == null)
                                    {
                                        Autodesk.Revit.DB.Plumbing.Pipe elementPipe = (element as Autodesk.Revit.DB.Plumbing.Pipe);
                                        Autodesk.Revit.DB.LocationCurve elementPipeCurve = (elementPipe.Location as Autodesk.Revit.DB.LocationCurve);
                                        Autodesk.Revit.DB.XYZ elementPt0 = elementPipeCurve.Curve.GetEndPoint(0);
                                        Autodesk.Revit.DB.XYZ elementPt1 = elementPipeCurve.Curve.GetEndPoint(1);
                                        if (elementPt0.Z > elementPt1.Z)
                                        {
                                            elementPoint = elementPt0;
                                        }
                                        else
                                        {
                                            elementPoint = elementPt1;
                                        }
                                    }
                                    else
                                    {
                                        Autodesk.Revit.DB.LocationPoint elementtLocationPoint = (elementFamilyInstance.Location as Autodesk.Revit.DB.LocationPoint);
                                        elementPoint = elementtLocationPoint.Point;
                                    }
                                    //检查立管是向下还是向上
                                    if (elementPoint.Z > this.GetCurrentElementNextLevelHeight(inputPoint.Z))
                                    {
                                        break;//直接跳出，如果满足上层没有无下层立管，就不转换
                                    }
                                }
                            }

                            //搜索线段直接连接件
                            foreach (Autodesk.Revit.DB.Connector connectorRef in connector.AllRefs)
                            {
                                if (connectorRef.ConnectorType == Autodesk.Revit.DB.ConnectorType.End)
                                {
                                    if (!connectorRef.Owner.Id.IntegerValue.Equals(connector.Owner.Id.IntegerValue))
                                    {
                                        if (inputConnector != null)
                                        {
                                            if (connectorRef.Owner.Id.IntegerValue.Equals(inputConnector.Owner.Id.IntegerValue))
                                            {
                                                continue;
                                            }
                                        }
                                        openOneSidePipe = this.GetOpenConnector(connectorRef.Owner, connector);
                                        if (openOneSidePipe != null)
                                        {
                                            return openOneSidePipe;
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
            return openBothSidePipe;
        }

        //遍历
        private void Traverse(TreeNode elementNode)
        {
            // Builds the tree depth first: a node's children are attached, then each child is
            // expanded in turn. Skipping the input connector keeps a child from attaching its
            // parent again.
            this.AppendChildren(elementNode);
            foreach (TreeNode nodeId in elementNode.ChildNodes)
            {
                this.Traverse(nodeId);
            }
        }

        //在管段或管件上添加子管段或管件
        private void AppendChildren(TreeNode elementNode)
        {
            // Adds one child node per system connector that leads to another element. Fittings
            // never become nodes: a non-pipe neighbour is expanded in place and its pipe children
            // are attached here with this node as Parent, so every child is a pipe.
            System.Collections.Generic.List<TreeNode> children = elementNode.ChildNodes;
            Autodesk.Revit.DB.ConnectorSet connectors = null;
            Autodesk.Revit.DB.Element element = this.GetElementById(elementNode.Id);
            Autodesk.Revit.DB.FamilyInstance familyInstance = element as Autodesk.Revit.DB.FamilyInstance;
            if (familyInstance != null)
            {
                connectors = familyInstance.MEPModel.ConnectorManager.Connectors;
            }
            else
            {
                Autodesk.Revit.DB.MEPCurve mepCurve = (element as Autodesk.Revit.DB.MEPCurve);
                connectors = mepCurve.ConnectorManager.Connectors;
            }

            //个头节点
            foreach (Autodesk.Revit.DB.Connector connector in connectors)
            {
                Autodesk.Revit.DB.MEPSystem mepSystem = connector.MEPSystem;
                if (mepSystem != null)
                {
                    if (mepSystem.Id.IntegerValue.Equals(m_system.Id.IntegerValue))
                    {
                        //该子管线点方向与上级管线点方向一至
                        if (elementNode.Parent == null)
                        {
                            // At a root every connected system connector overwrites Direction, so
                            // the last one wins, and none is skipped. A non-root takes Direction
                            // from the connector joined to its InputConnector, then skips that
                            // connector.
                            if (connector.IsConnected)
                            {
                                elementNode.Direction = connector.Direction;
                            }
                        }
                        else
                        {
                            //该子管线点方向与上级管线点方向一至
                            if (connector.IsConnectedTo(elementNode.InputConnector))
                            {
                                elementNode.Direction = connector.Direction;
                                continue;
                            }
                        }
                        Autodesk.Revit.DB.Connector conn = GetConnectedConnector(connector);
                        if (conn != null)
                        {
                            // At a root, a neighbour that is a family instance with exactly three
                            // connectors is left out. This keeps a root riser from growing back
                            // into the tee it was found on, and also drops any other such fitting
                            // directly on a root.
                            if (!(elementNode.Parent == null && (conn.Owner as Autodesk.Revit.DB.FamilyInstance).MEPModel.ConnectorManager.Connectors.Size == 3))
                            {
                                TreeNode childNode = new TreeNode(m_Doc, conn.Owner.Id);
                                // InputConnector is this node's connector, so the child's own
                                // AppendChildren recognises the matching connector as the way
                                // back. Promoted grandchildren keep the fitting's connector, which
                                // is still their way back.
                                childNode.InputConnector = connector;
                                childNode.Parent = elementNode;

                                Autodesk.Revit.DB.Element nextElement = conn.Owner;
                                Autodesk.Revit.DB.Plumbing.Pipe pipe = nextElement as Autodesk.Revit.DB.Plumbing.Pipe;
                                if (pipe == null)
                                {
                                    //管件的子节点直接挂到当前节点下
                                    this.AppendChildren(childNode);
                                    foreach (TreeNode node in childNode.ChildNodes)
                                    {
                                        children.Add(node);
                                        node.Parent = elementNode;
                                    }
                                    continue;
                                }
                                children.Add(childNode);
                            }
                        }
                    }
                }
            }
            //管径从小到大（DN80,DN100,DN150）
            children.Sort(delegate(TreeNode t1, TreeNode t2)
            {
                // With this ordering the smallest branch gets layout index 0 in
                // OrganizationSystemLine. List.Sort is unstable, so children of equal diameter may
                // come in any order.
                if (((this.GetElementById(t1.Id) as Autodesk.Revit.DB.Plumbing.Pipe).Diameter) > ((this.GetElementById(t2.Id) as Autodesk.Revit.DB.Plumbing.Pipe).Diameter))
                {
                    return 1;
                }
                else if (((this.GetElementById(t1.Id) as Autodesk.Revit.DB.Plumbing.Pipe).Diameter) < ((this.GetElementById(t2.Id) as Autodesk.Revit.DB.Plumbing.Pipe).Diameter))
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            );
        }

        //参数为当前入口管线所在图元
        private static Autodesk.Revit.DB.Connector GetConnectedConnector(Autodesk.Revit.DB.Connector connector)
        {
            // Returns the first End-type connector in AllRefs owned by a different element, which
            // skips logical references and the connector's own element. Null means the connector
            // is open or has no physical neighbour.
            Autodesk.Revit.DB.Connector nextConnector = null;
            Autodesk.Revit.DB.ConnectorSet connectorSet = connector.AllRefs;
            foreach (Autodesk.Revit.DB.Connector conn in connectorSet)
            {
                if (conn.ConnectorType == Autodesk.Revit.DB.ConnectorType.End)
                {
                    if (!conn.Owner.Id.IntegerValue.Equals(connector.Owner.Id.IntegerValue))
                    {
                        nextConnector = conn;
                        break;
                    }
                }
            }
            return nextConnector;
        }

        /// <summary>
        /// Thin wrapper over Document.GetElement, which returns null for an id not found in the
        /// document.
        /// </summary>
        private Autodesk.Revit.DB.Element GetElementById(Autodesk.Revit.DB.ElementId eId)
        {
            return m_Doc.GetElement(eId);
        }

        //获取所有含有立管属性的立管图元
        private void GetAllStandPipeNode(TreeNode elementNode)
        {
            // Collects, depth first, pipes whose Z changes by more than 0.000001 and whose
            // riser-number parameter has a string value. The descent stops at the first vertical
            // pipe on each branch, whether or not it qualifies. Non-pipes, horizontal pipes and
            // pipes without a LocationCurve pass the search on to their children.
            Autodesk.Revit.DB.Plumbing.Pipe pipe = null;
            pipe = (this.GetElementById(elementNode.Id) as Autodesk.Revit.DB.Plumbing.Pipe);
            if (pipe != null)
            {
                //判断是否含有立管编号的参数
                Autodesk.Revit.DB.LocationCurve locationCurve = (pipe.Location as Autodesk.Revit.DB.LocationCurve);
                if (locationCurve != null)
                {
                    Autodesk.Revit.DB.XYZ point0 = locationCurve.Curve.GetEndPoint(0);
                    Autodesk.Revit.DB.XYZ point1 = locationCurve.Curve.GetEndPoint(1);

                    //获取立管
                    if (Math.Abs(point0.Z - point1.Z) > 0.000001)
                    {
                        Autodesk.Revit.DB.ParameterSet parameters = (this.GetElementById(elementNode.Id) as Autodesk.Revit.DB.Plumbing.Pipe).Parameters;

                        foreach (Autodesk.Revit.DB.Parameter itemVar in parameters)
                        {
                            if ("立管编号" == itemVar.Definition.Name)
                            {
                                if (itemVar.AsString() != null)
                                {
                                    this.m_StandPipe.Add(elementNode);
                                }
                            }
                        }
                        // Returning here means pipes below a vertical pipe are never visited.
                        return;
                    }
                }
            }
            foreach (TreeNode nodeId in elementNode.ChildNodes)
            {
                this.GetAllStandPipeNode(nodeId);
            }
        }
    }


    #endregion




}
