/*
 * Builds a tree of pipes from a Revit piping system and draws it as a 2D schematic in the active
 * view. The tree starts at an element with an open connector, and the walk goes connector by
 * connector, folding fittings so that a node's children are the pipes reached through them.
 * Traverse then runs the passes in a fixed order. It gathers and sorts the levels, tags each pipe
 * as stand, horizontal, home stub or inherited, and lays out 2D points per node. It then appends
 * line segments, DN labels, riser tags and symbols, and finally draws the feed, annotation and
 * level lines. The passes share m_Level and each node's PipeType, LinesEndPoint and RightTop.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Analysis;
using MiraDor;
using MiraDor.PlumbingUnit;
namespace MiraDor.Plumbing.WaterSupply
{
    public class TraversalTree
    {
        /// <summary>
        /// Height of one level row in schematic units; a level n rows above the starting pipe's
        /// level sits at Y = n * 10.
        /// </summary>
        private const double DefaultLevelHeight = 10.0;
        /// <summary>
        /// Base step of the layout: one fifth (2) is a row offset, one half (5) is a branch run,
        /// one tenth (1) is used for inherited pipes.
        /// </summary>
        private const double DefaultStandPipeDistance = 10.0;

        private Document m_Doc = null;
        private MEPSystem m_system = null;
        private bool m_isMechanicalSystem = false;
        /// <summary>
        /// Root of the tree, whose pipe (if it is one) defines row 0 for every level Y computed
        /// from m_Level.
        /// </summary>
        private TreeNode m_startingElementNode = null;

        private List<String> m_ReferenceLevel = null;
        /// <summary>
        /// Distinct-by-name reference levels of all pipes in the tree, sorted by ascending
        /// elevation in Traverse; a level's index is its row.
        /// </summary>
        private List<Level> m_Level = null;
        /// <summary>
        /// Filled by GetAllStandPipeNode with nodes of vertical pipes that carry the riser number
        /// parameter.
        /// </summary>
        List<TreeNode> m_StandPipe = null;
    
        /// <summary>
        /// Length display unit of the document, passed with every schematic coordinate to
        /// Unit.ConvertToAPI and to the DrawLine objects.
        /// </summary>
        private DisplayUnitType m_Dut;

        //仅绘线       
        private DrawLine FeedLine = null; //给/排-- 水 FEED LEVEL AND RISER LINE 
        /// <summary>
        /// Collects one horizontal segment per level in DrawLevelLine.
        /// </summary>
        private DrawLine LevelLine = null;//加标高
        /// <summary>
        /// Collects the leader segments for riser tags in CreateSystemLine; drawn together with
        /// FeedLine in DrawLine.
        /// </summary>
        private DrawLine AnnotationLine = null;//


        /// <summary>
        /// build the hierarchical tree of elements in the system
        /// </summary>
        /// <param name="activeDocument"></param>
        /// <param name="system"></param>
        /// <returns></returns>
        public TraversalTree(Document activeDocument, MEPSystem system)
        {
            m_Doc = activeDocument;
            m_system = system;
            m_isMechanicalSystem = (system is MechanicalSystem);
            m_Level = new List<Level>();
            m_StandPipe = new List<TreeNode>();

            // Reads the document's length format. If the format options throw, decimal feet is
            // used so the constructor still completes.
            Autodesk.Revit.DB.UnitType ut = UnitType.UT_Length;
            Units units = m_Doc.GetUnits();
            try
            {
                FormatOptions lenOption = units.GetFormatOptions(ut);
                m_Dut = lenOption.DisplayUnits; 
            }
            catch (Exception)
            {
                m_Dut = DisplayUnitType.DUT_DECIMAL_FEET;
            }

            // Each DrawLine only collects segments with its line style; nothing appears until its
            // Draw is called.
            FeedLine = new DrawLine(m_Doc, LineStyleType.P_FEED_LINE, m_Dut);
            LevelLine = new DrawLine(m_Doc, LineStyleType.LEVEL_LINE, m_Dut);
            AnnotationLine = new DrawLine(m_Doc, LineStyleType.P_ANNOTATION_LINE, m_Dut);
        }


        /// <summary>
        /// traverse the tree
        /// </summary>
        public void Traverse()
        {
            // Builds the root from the open connector and then the full tree; AppendChildren
            // records levels for each pipe it adds as a child.
            m_startingElementNode = GetStartingElementNode();
            Traverse(m_startingElementNode);
            //添加楼层数据。
            Pipe p = GetElementById(m_startingElementNode.Id) as Pipe;
            // The starting pipe is never added as anyone's child, so its level is added here,
            // matched by name to keep m_Level free of duplicates.
            if (p != null)
            {
                Boolean isFind = false;
                foreach (Level l in m_Level)
                {
                    if (p.ReferenceLevel.Name == l.Name)
                    {
                        isFind = true;
                        break;
                    }
                }
                if (!isFind)
                {
                    m_Level.Add(p.ReferenceLevel);
                }
            }
            // Ascending elevation makes index the row number used by GetCurrentElementNodeRefY and
            // GetLevelRefY, so this sort must precede layout.
            m_Level.Sort((Level t1, Level t2) =>
            {
                return t1.Elevation > t2.Elevation ? 1 : t1.Elevation < t2.Elevation ? -1 : 0;
            });
            //获取立管参数。
            GetAllStandPipeNode(m_startingElementNode);
            //模型管类型检测。
            TraversalPipeType(m_startingElementNode);
            

            //小关线组计算
            OrganizationSystemLine(m_startingElementNode, 0);
            //小关线组创建
            CreateSystemLine(m_startingElementNode);
            // Pipe types must exist before layout and drawing, which switch on them. Drawing runs
            // last: FeedLine and AnnotationLine are filled by CreateSystemLine. DrawLevelLine
            // reads the root's RightTop.X, which is final only once the layout has merged every
            // child's extent.
            DrawLine();
            DrawLevelLine();
        }

        /// <summary>
        /// 模型管类型检测。INHERIT_PARENT
        /// </summary>
        /// <param name="elementNode"></param>
        private void TraversalPipeType(TreeNode elementNode)
        {
            //本级管类型检测。
            Element element = GetElementById(elementNode.Id);
            Pipe pipe = element as Pipe;

            // Ends that differ in Z by more than 0.0001 make a stand pipe. Ends level within
            // 0.000001 that move in X or Y make a horizontal pipe. A Z difference between the two
            // tolerances, or a non-pipe node, keeps its current PipeType.
            if (pipe != null)
            {
                LocationCurve curve = pipe.Location as LocationCurve;
                XYZ sp = curve.Curve.GetEndPoint(0);
                XYZ lp = curve.Curve.GetEndPoint(1);
                if (Math.Abs(sp.Z - lp.Z) > 0.0001)
                {//立管
                    elementNode.PipeType = TreeNode.PipeObjectType.STAND_PIPE;
                }
                else if (Math.Abs(sp.X - lp.X) > 0.0001 || Math.Abs(sp.Y - lp.Y) > 0.0001)
                {//横管 
                    if (Math.Abs(sp.Z - lp.Z) < 0.000001)
                    {
                        elementNode.PipeType = TreeNode.PipeObjectType.HORIZONTAL_PIPE;
                    }
                }

            }

            //子级管类型检测。
            foreach (TreeNode child in elementNode.ChildNodes)
            {
                // Under a stand pipe that is not the root, each horizontal child pipe becomes
                // HOME_PIPE. Its children are cleared, so it is drawn as one short stub and no
                // later pass visits that branch.
                if (elementNode.Parent != null && elementNode.PipeType == TreeNode.PipeObjectType.STAND_PIPE)
                {//起始节点不算。
                    //立管子节点标记
                    Pipe p = GetElementById(child.Id) as Pipe;
                    LocationCurve lc = p.Location as LocationCurve;
                    XYZ s = lc.Curve.GetEndPoint(0);
                    XYZ l = lc.Curve.GetEndPoint(1);
                    if (Math.Abs(s.X - l.X) > 0.0001 || Math.Abs(s.Y - l.Y) > 0.0001)
                    {//横管
                        if (Math.Abs(s.Z - l.Z) < 0.000001)
                        {
                            child.PipeType = TreeNode.PipeObjectType.HOME_PIPE;
                            child.ChildNodes.Clear();
                            continue;//不在遍历当前分支节点
                        }
                    }
                }
                // Types are set top-down, but the folding check below runs after the children
                // return. So a child has already decided whether to fold before its parent does.
                TraversalPipeType(child);
            }

            //父级管类型检测。  与其子节点管径一致。
            if (elementNode.Parent != null && elementNode.Parent.ChildNodes.Count == 1 && (elementNode.PipeType != TreeNode.PipeObjectType.INHERIT_PARENT))
            {
                //父节点
                Pipe p = GetElementById(elementNode.Parent.Id) as Pipe;
                // Only a parent's sole child can fold into it. With the same diameter and the same
                // PipeType, the node becomes INHERIT_PARENT and adds no line of its own.
                if (p != null && p.Diameter == pipe.Diameter)
                {//父管径与本管径相等
                    if (elementNode.PipeType == elementNode.Parent.PipeType)
                    {//元素类型一致
                        elementNode.PipeType = TreeNode.PipeObjectType.INHERIT_PARENT;
                        return;
                    }
                    else
                    {//元素类型不一致
                        // The look-back below reads up to the fourth ancestor, so a node with
                        // fewer ancestors stops here.
                        if (elementNode.Parent.Parent == null || elementNode.Parent.Parent.Parent == null || elementNode.Parent.Parent.Parent.Parent == null)
                        {
                            return;
                        }


                        //回溯节点
                        if (elementNode.PipeType == TreeNode.PipeObjectType.HORIZONTAL_PIPE
                            && elementNode.Parent.Parent.ChildNodes.Count == 1)
                        {//横管与立管为父子级而不是兄弟级则不需处理。
                            // A horizontal node under a single-child chain of four equal-diameter
                            // pipes may flatten the chain. This happens when the node and its
                            // great-grandparent both start on the same side in Z of the
                            // grandparent. E.g. node Z=12, grandparent Z=10, great-grandparent
                            // Z=11: both higher, so the node and its three nearest ancestors
                            // become INHERIT_PARENT.
                            if (elementNode.Parent.Parent.Parent.ChildNodes.Count == 1
                            && elementNode.Parent.Parent.Parent.Parent.ChildNodes.Count == 1)
                            {
                                Pipe p1 =GetElementById(elementNode.Parent.Parent.Parent.Parent.Id) as Pipe;
                                Pipe p2 =GetElementById(elementNode.Parent.Parent.Parent.Id) as Pipe;
                                Pipe p3 = GetElementById(elementNode.Parent.Parent.Id) as Pipe ;

                                if (pipe.Diameter == p1.Diameter && pipe.Diameter == p2.Diameter && pipe.Diameter == p3.Diameter)
                                {
                                    //所有管道直径相等
                                    LocationCurve lpipe = pipe.Location as LocationCurve;
                                    LocationCurve lp2 = p2.Location as LocationCurve;
                                    LocationCurve lp3 = p3.Location as LocationCurve;

                                    if (((lpipe.Curve.GetEndPoint(0).Z > lp3.Curve.GetEndPoint(0).Z) && (lp2.Curve.GetEndPoint(0).Z > lp3.Curve.GetEndPoint(0).Z))
                                        || ((lpipe.Curve.GetEndPoint(0).Z < lp3.Curve.GetEndPoint(0).Z) && (lp2.Curve.GetEndPoint(0).Z < lp3.Curve.GetEndPoint(0).Z)))
                                    {
                                        //当前节点坐标点比父父坐标点都高，或，比父父坐标点都低。
                                        elementNode.PipeType = TreeNode.PipeObjectType.INHERIT_PARENT;
                                        elementNode.Parent.PipeType = TreeNode.PipeObjectType.INHERIT_PARENT;
                                        elementNode.Parent.Parent.PipeType = TreeNode.PipeObjectType.INHERIT_PARENT;
                                        elementNode.Parent.Parent.Parent.PipeType = TreeNode.PipeObjectType.INHERIT_PARENT;
                                    }
                                   
                                }
                                // The method returns here whether or not the chain was flattened.
                                return;
                            }
                        }


                    }
                }
            }
        } 

        /// <summary>
        /// Lays out the schematic. It appends 2D points in schematic units to each node's
        /// LinesEndPoint and widens RightTop to the rightmost and highest point of the node's
        /// subtree. ChildNodeNum is the node's index among its siblings, which picks a horizontal
        /// branch's offset. Always returns 0.
        /// </summary>
        public double OrganizationSystemLine(TreeNode elementNode, int ChildNodeNum)
        {
            //节点对应模型管道
            Element element = GetElementById(elementNode.Id);
            Pipe pipe = element as Pipe;
            if (pipe != null)
            {
                LocationCurve lc = pipe.Location as LocationCurve;
                XYZ sp = lc.Curve.GetEndPoint(0);
                XYZ lp = lc.Curve.GetEndPoint(1);

                // The reference point is the last point of the nearest ancestor, the parent
                // included, typed STAND_PIPE or HORIZONTAL_PIPE. Inherited nodes are skipped, and
                // for the root the point stays at the origin.
                TreeNode p = elementNode.Parent;
                XYZ parentRefxyz = new XYZ(0,0,0);
                if (elementNode.Parent != null)
                {
                    while((p.PipeType != TreeNode.PipeObjectType.STAND_PIPE) &&  (p.PipeType != TreeNode.PipeObjectType.HORIZONTAL_PIPE))
                    {//找立管或横管的虚拟路径参考点
                        p = p.Parent;
                    }

                    // Keeps only the final point; an empty list leaves the origin.
                    foreach (XYZ pxyz in p.LinesEndPoint)
                    {
                        parentRefxyz = pxyz;
                    }
                }

                // A stand pipe starts at the reference point and goes vertically to 2 below its
                // own level's row. E.g. reference (5,-2), pipe on the level two rows above the
                // start: second point (5, 20 - 2) = (5,18).
                if (elementNode.PipeType == TreeNode.PipeObjectType.STAND_PIPE)
                {
                    XYZ pxyz = parentRefxyz;
                    elementNode.LinesEndPoint.Add(parentRefxyz);
                    // isBottom compares the parent pipe's start Z with this pipe's start Z. With
                    // no parent pipe, the first child's start Z is compared instead.
                    Boolean isBottom = false; 
                    //判断立管高程是上升还是下降
                    if (elementNode.Parent != null && GetElementById(elementNode.Parent.Id) is Pipe)
                    {
                        LocationCurve parentlc = GetElementById(elementNode.Parent.Id) as Pipe == null ? null :
                            (GetElementById(elementNode.Parent.Id) as Pipe).Location as LocationCurve;
                        XYZ panrentxyz = parentlc.Curve.GetEndPoint(0);
                        if (panrentxyz.Z < sp.Z)
                        {//上升
                            isBottom = true;
                        }
                        else
                            isBottom = false;
                        
                    }
                    else
                    {
                        foreach (TreeNode tn in elementNode.ChildNodes)
                        {
                            LocationCurve lls = (GetElementById(tn.Id) as Pipe).Location as LocationCurve;
                            XYZ tnsp = lls.Curve.GetEndPoint(0);
                            if (tnsp.Z > sp.Z)
                            {//上升
                                isBottom = true;
                                break;
                            }
                            else
                            {
                                isBottom = false;
                                break;
                            }
                        }

                    }

                    // A root stand pipe has no row to reach, so it ends one row height above the
                    // reference point, e.g. (0,0) to (0,10).
                    if (elementNode.Parent == null)
                    {//无父元素
                        if (isBottom)
                        {//获取树干立管点
                            elementNode.LinesEndPoint.Add(new XYZ(parentRefxyz.X, parentRefxyz.Y + DefaultLevelHeight, 0.0));
                        }
                        else
                        {
                            elementNode.LinesEndPoint.Add(new XYZ(parentRefxyz.X, parentRefxyz.Y + DefaultLevelHeight, 0.0));
                        }        
                    }
                    else
                    {//所有立管节点
                        if (isBottom)
                        {//立管路过的各节点
                            pxyz = new XYZ(pxyz.X, GetCurrentElementNodeRefY(elementNode) - DefaultStandPipeDistance/5.0, 0.0);
                        }
                        else
                        {
                            pxyz = new XYZ(pxyz.X, GetCurrentElementNodeRefY(elementNode) - DefaultStandPipeDistance/5.0, 0.0);
                        }
                        elementNode.LinesEndPoint.Add(pxyz);
                    }

                    // Starts RightTop at the pipe's top point; the child loop below widens it.
                    elementNode.RightTop = new XYZ(pxyz.X, pxyz.Y, 0);
                }
                else if (elementNode.PipeType == TreeNode.PipeObjectType.HORIZONTAL_PIPE)
                {
                    // A horizontal pipe starts at the reference point; its remaining points depend
                    // on whether it is the root, a sole child or one of several branches.
                    XYZ pxyz = parentRefxyz;
                    elementNode.LinesEndPoint.Add(parentRefxyz);            

                    if (elementNode.Parent == null)
                    {//无父元素
                        // A root horizontal pipe runs 10 to the right.
                        elementNode.LinesEndPoint.Add(new XYZ(parentRefxyz.X + DefaultStandPipeDistance, parentRefxyz.Y, 0));
                    }
                    else if (elementNode.Parent.ChildNodes.Count == 1)
                    {//父元素不是分水器之类的排管分歧处
                        // As a sole child under a horizontal parent the run first steps 2 down,
                        // then goes 5 right. Under a stand pipe it goes straight 5 right.
                        Element parent = GetElementById(elementNode.Parent.Id);
                        Pipe parentpipe = parent as Pipe;
                        if (elementNode.Parent.PipeType == TreeNode.PipeObjectType.HORIZONTAL_PIPE)
                        {//父元素不是立管。
                            pxyz = new XYZ(pxyz.X, pxyz.Y - DefaultStandPipeDistance / 5.0, 0);
                            elementNode.LinesEndPoint.Add(pxyz);
                        }


                        pxyz = new XYZ(pxyz.X + DefaultStandPipeDistance/2.0, pxyz.Y, 0);
                        elementNode.LinesEndPoint.Add(pxyz);
                    }
                    else
                    {//过程准备。
                        // Siblings are sorted by ascending diameter in AppendChildren. Index 0
                        // steps 2 down, index 1 stays on the same Y, index 2 steps 2 up. Each then
                        // ends 5 right of the larger of its own X and p.RightTop.X. When p is the
                        // parent, its RightTop grows after each sibling's subtree. E.g. p ends at
                        // (0,18): sibling 0 goes (0,16) then (5,16). If its subtree reaches X=20,
                        // sibling 1 goes to (25,18). A fourth or later sibling keeps only the
                        // reference point.
                        int d = ChildNodeNum;
                        switch (d)
                        {                     
                            case 0:
                                //第一个支路
                                pxyz = new XYZ(pxyz.X, pxyz.Y - DefaultStandPipeDistance / 5.0, 0.0);
                                elementNode.LinesEndPoint.Add(pxyz);
                                if (null != p.RightTop && p.RightTop.X >= pxyz.X) 
                                    //制定基于同级中的最右侧一点，显示下一步图形位置。修改此处，可以让多条水平管并进。
                                {
                                    pxyz = new XYZ(p.RightTop.X + DefaultStandPipeDistance/2.0, pxyz.Y, 0.0);
                                }
                                else
                                {
                                    pxyz = new XYZ(pxyz.X + DefaultStandPipeDistance / 2.0, pxyz.Y, 0.0);
                                }                               
                                elementNode.LinesEndPoint.Add(pxyz);
                                break;
                            case 1:
                                //第二个支路
                                if (p.RightTop.X >= pxyz.X)
                                {
                                    pxyz = new XYZ(p.RightTop.X + DefaultStandPipeDistance / 2.0, pxyz.Y, 0.0);
                                }
                                else
                                {
                                    pxyz = new XYZ(pxyz.X + DefaultStandPipeDistance / 2.0, pxyz.Y, 0.0);
                                }
                                elementNode.LinesEndPoint.Add(pxyz);
                                break;
                            case 2:
                                //第三个支路
                                pxyz = new XYZ(pxyz.X, pxyz.Y + DefaultStandPipeDistance / 5.0, 0.0);
                                elementNode.LinesEndPoint.Add(pxyz);
                                if (p.RightTop.X >= pxyz.X)
                                {
                                    pxyz = new XYZ(p.RightTop.X + DefaultStandPipeDistance / 2.0, pxyz.Y, 0.0);
                                }
                                else
                                {
                                    pxyz = new XYZ(pxyz.X + DefaultStandPipeDistance / 2.0, pxyz.Y, 0.0);
                                }
                                elementNode.LinesEndPoint.Add(pxyz);
                                break;
                       }
                    }
                    // The branch's final point becomes its initial extent.
                    elementNode.RightTop = new XYZ(pxyz.X, pxyz.Y, 0);
                }
                else if (elementNode.PipeType == TreeNode.PipeObjectType.INHERIT_PARENT)
                {
                    // An inherited pipe adds no points, so it is drawn as part of its parent's
                    // line and its children measure from the nearest drawn ancestor.
                    XYZ pxyz = parentRefxyz;
                    //从父级中获取节点Y值。
                    Pipe parent = GetElementById(elementNode.Parent.Id) as Pipe;
                    LocationCurve parentlc = parent.Location as LocationCurve;
                    XYZ pxyz1 = parentlc.Curve.GetEndPoint(0);

                    if (sp.Z > pxyz1.Z)
                    {//当前节点坐标点比父坐标点高，父管道可能为横管。
                    }
                    else
                    {
                        pxyz = new XYZ(pxyz.X, GetCurrentElementNodeRefY(elementNode) - DefaultStandPipeDistance/10.0, 0);
                       
                    }
                }
                else if (elementNode.PipeType == TreeNode.PipeObjectType.HOME_PIPE)
                {
                    // A home stub runs 4 to the right from the reference point on the same Y;
                    // CreateSystemLine places two symbols along it.
                    XYZ pxyz = parentRefxyz;
                    elementNode.LinesEndPoint.Add(pxyz);
                    pxyz = new XYZ(pxyz.X + 4.0, pxyz.Y, 0);
                    elementNode.LinesEndPoint.Add(pxyz);
                }
            }
            else
            {//对于没有管道的节点进行单节点标记。
                // For non-pipe nodes such as fittings, a node whose parent is a pipe is folded
                // into the parent. A node with exactly one pipe child, the root among them, is
                // marked to inherit from that child.
                if (elementNode.Parent != null && GetElementById(elementNode.Parent.Id) as Pipe != null)
                {
                    elementNode.PipeType = TreeNode.PipeObjectType.INHERIT_PARENT;
                }
                else
                {
                    if (elementNode.ChildNodes != null && elementNode.ChildNodes.Count == 1) //只要节点不只含一个管道而且只有一个子节点就标记。
                    {
                        foreach (TreeNode n in elementNode.ChildNodes)
                        {
                            if (GetElementById(n.Id) as Pipe != null)
                            {
                                elementNode.PipeType = TreeNode.PipeObjectType.INHERIT_CHILD;
                            }
                        }
                    }
                }
            }

            //节点对应模型管道处理
            int i = 0;
            // Children are laid out in list order with their index. Then RightTop becomes the
            // component-wise maximum of its own and each child's RightTop. E.g. (5,18) and a child
            // at (25,16) give (25,18).
            foreach (TreeNode child in elementNode.ChildNodes)
            {
                OrganizationSystemLine(child, i++);
                if (child.RightTop.X > elementNode.RightTop.X)
                {
                    elementNode.RightTop = new XYZ(child.RightTop.X, elementNode.RightTop.Y,0);
                }
                if (child.RightTop.Y > elementNode.RightTop.Y)
                {
                    elementNode.RightTop = new XYZ(elementNode.RightTop.X, child.RightTop.Y, 0);
                }

            }

            return 0;
        }

        /// <summary>
        /// Returns the row Y of the node's level relative to the starting pipe's level, found by
        /// name in the sorted list. For example, if the start is at index 1 and the node at index
        /// 3, Y = (3 - 1) * 10 = 20. A level that is not found, or a start that is no pipe,
        /// counts as index 0.
        /// </summary>
        private double GetCurrentElementNodeRefY(TreeNode elementNode)
        {
            int n = 0;
            int p1 = 0;
            int p2 = 0;
            Pipe curent = GetElementById(elementNode.Id) as Pipe;
            Pipe start = GetElementById(m_startingElementNode.Id) as Pipe;



            // Levels are unique by name, so at most one entry matches each test; p2 is the running
            // index.
            foreach (Level l in m_Level)
            {
                if (curent.ReferenceLevel.Name == l.Name)
                {
                    p1 = p2;
                }
                if (start != null && start.ReferenceLevel.Name == l.Name)
                {
                    n = p2;
                }

                p2++;
            }
            p2 = p1 - n;
            return p2 * DefaultLevelHeight;
        }

        /// <summary>
        /// Same row arithmetic as GetCurrentElementNodeRefY, but for a given level; DrawLevelLine
        /// uses it to place each level's line.
        /// </summary>
        private double GetLevelRefY(Level level)
        {
            int n = 0;
            int p1 = 0;
            int p2 = 0;
            Pipe start = GetElementById(m_startingElementNode.Id) as Pipe;

            foreach (Level l in m_Level)
            {
                if (level.Name == l.Name)
                {
                    p1 = p2;
                }
                if (start != null && start.ReferenceLevel.Name == l.Name)
                {
                    n = p2;
                }

                p2++;
            }
            p2 = p1 - n;
            return p2 * DefaultLevelHeight;
        }


        /// <summary>
        /// 创建流程管线
        /// </summary>
        public void CreateSystemLine(TreeNode elementNode)
        {
            // Only stand, horizontal and home pipes draw. Inherited nodes draw nothing here, but
            // their children are still visited at the end.
            if ((elementNode.PipeType == TreeNode.PipeObjectType.HORIZONTAL_PIPE) 
                || (elementNode.PipeType == TreeNode.PipeObjectType.STAND_PIPE) 
                || (elementNode.PipeType == TreeNode.PipeObjectType.HOME_PIPE)
                )
            {//非继承父级或子级才默认为绘制对象。
                XYZ xyz = new XYZ(0, 0, 0);
                XYZ preXyz = new XYZ(0, 0,0);
                XYZ lastXyz = new XYZ(0, 0, 0);
                // The first point is the pen start. A point with the same X and Y as the pen adds
                // no segment. preXyz and lastXyz end as the last segment's ends, which place the
                // label and symbols.
                int i = 0;

                //绘制管。
                foreach (XYZ lp in elementNode.LinesEndPoint)
                {
                    if (i++ == 0)
                    {
                        xyz = lp;
                        continue;
                    }

                    if (lp.X != xyz.X || lp.Y != xyz.Y)
                    {
                        FeedLine.Append(new XYZ(xyz.X, xyz.Y, 0), new XYZ(lp.X, lp.Y,0));
                        preXyz = xyz;
                        xyz = lp;
                        lastXyz = lp;
                    }
                }

                //绘制备注文字。
                double width = (GetElementById(elementNode.Id) as Pipe).Diameter; 
                // Diameter is in internal units. Converting to millimetres and rounding with f0
                // gives e.g. DN25 for a 25 mm pipe.
                width=UnitUtils.ConvertFromInternalUnits(width, DisplayUnitType.DUT_MILLIMETERS);
                string strDN = "DN"+width.ToString("f0");
                // A vertical last segment longer than 8 gets an upright label 1 left and 2 below
                // its start. Otherwise a horizontal one longer than 8, or any home stub, gets a
                // label 1 right and 1 above its start. E.g. (5,-2) to (5,18) is 20 long and
                // labeled; a 5-long branch is not. If no segment was drawn, both points are the
                // origin and only a home stub is labeled.
                if (preXyz.Y != lastXyz.Y)
                {//横垂直管道。
                    if (Math.Abs(preXyz.Y - lastXyz.Y) > 8.0)
                    {
                        // Text positions are schematic units converted with the document display
                        // unit, while line segments are passed to DrawLine unconverted.
                        m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(preXyz.X-1.0,m_Dut), Unit.ConvertToAPI(preXyz.Y-2.0,m_Dut), 0.0), new XYZ(0.0, 1.0, 0.0), new XYZ(0.0, 1.0, 0.0), 0.08, Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,
                                      strDN);
                       
                    }
                }
                else if (Math.Abs(preXyz.X - lastXyz.X) > 8.0 || elementNode.PipeType == TreeNode.PipeObjectType.HOME_PIPE)
                {//水平水管道。
                    m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(preXyz.X + 1.0, m_Dut), Unit.ConvertToAPI(preXyz.Y + 1.0, m_Dut), 0.0), new XYZ(1.0, 0.0, 0.0), new XYZ(1.0, 0.0, 0.0), 0.08, Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,
                                      strDN);
                    
                }

                //创建阀门与断线显示。
                if (elementNode.PipeType == TreeNode.PipeObjectType.HOME_PIPE)
                {
                    // The stub's first point is preXyz and it is 4 long, so the first symbol sits
                    // 2 along it and the second at its end.
                    CreateFamilyInstance("入户阀门",new XYZ(preXyz.X + DefaultStandPipeDistance/5.0, preXyz.Y, 0.0));
                    CreateFamilyInstance("水管断线", new XYZ(preXyz.X + 2* DefaultStandPipeDistance / 5.0, preXyz.Y, 0.0));
                }

                //绘制立管竖横线
                if ((elementNode.PipeType == TreeNode.PipeObjectType.STAND_PIPE) && (elementNode.Parent != null)
                    && (elementNode.Parent.PipeType != TreeNode.PipeObjectType.STAND_PIPE))
                {//立管竖线
                    // A stand pipe whose parent is not a stand pipe is tagged from each parameter
                    // with this name and a non-null string. The tag is a diagonal leader from 1
                    // below the segment start to (x+1, y-2), a shelf to x+4, and the value written
                    // just above the shelf.
                    foreach (Parameter pa in (GetElementById(elementNode.Id) as Pipe).Parameters)
                    {
                        if ("立管编号" == pa.Definition.Name)
                        {
                            if (pa.AsString() != null)
                            {
                                AnnotationLine.Append(new XYZ(preXyz.X, preXyz.Y - 1.0, 0.0), new XYZ(preXyz.X + 1.0, preXyz.Y - 2.0, 0.0));
                                AnnotationLine.Append(new XYZ(preXyz.X + 1.0, preXyz.Y - 2.0, 0.0), new XYZ(preXyz.X + 4.0, preXyz.Y - 2.0, 0.0));
                                m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI(preXyz.X + 3.0, m_Dut), Unit.ConvertToAPI(preXyz.Y - 1.2, m_Dut), 0.0), new XYZ(1.0, 0.0, 0.0), new XYZ(1.0, 0.0, 0.0), 0.08, Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,
                                     pa.AsString());

                            }

                        }
                    }

                }//绘制立管竖横线

            }

            //孩子递归
            foreach (TreeNode child in elementNode.ChildNodes)
            {
                // Recursion covers every node, so drawing order follows the tree.
                CreateSystemLine(child);
            }

        }


        /// <summary>
        /// Finds a detail component family by name, takes its type with the same name, activates it
        /// if needed and places one instance at the schematic point in the active view. Any
        /// exception returns Failed, including the case where no family or type matched and FamType
        /// stays null.
        /// </summary>
        private Autodesk.Revit.UI.Result CreateFamilyInstance(String FamilyName, XYZ Coordinate)
        {
            FamilySymbol FamInstance = null;
            FilteredElementCollector Collector = new FilteredElementCollector(m_Doc);
            ICollection<Autodesk.Revit.DB.Element> Elems = Collector.OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_DetailComponents).ToElements();
            FamilySymbol FamType = null;
            foreach (Autodesk.Revit.DB.Element Elem in Elems)
            {
                FamInstance = Elem as FamilySymbol;
                if (FamInstance.Category != null && FamInstance.Family.Name == FamilyName)
                {
                    IList<ElementId> Ids = FamInstance.Family.GetFamilySymbolIds();
                    List<FamilySymbol> symbolList = new List<FamilySymbol>();
                    foreach (ElementId id in Ids)
                    {
                        symbolList.Add(m_Doc.GetElement(id) as FamilySymbol);
                    }
                    foreach (FamilySymbol fSymbol in symbolList)
                    {
                        if (fSymbol.Name == FamilyName)
                        {
                            FamType = fSymbol;
                            break;
                        }
                    }
                    // Stops at the first family with the name, even when none of its types
                    // matched.
                    break;
                }
            }

            try
            {
                if (!FamType.IsActive)
                {
                    FamType.Activate();
                }
                m_Doc.Create.NewFamilyInstance(new XYZ(Unit.ConvertToAPI( Coordinate.X,m_Dut), Unit.ConvertToAPI(Coordinate.Y,m_Dut), 0.0), FamType, m_Doc.ActiveView);
            }
            catch (Exception)
            {
                return  Autodesk.Revit.UI.Result.Failed;
            }
            return  Autodesk.Revit.UI.Result.Succeeded;


        }

        /// <summary>
        /// Flushes the segments CreateSystemLine collected, so it must run after it.
        /// </summary>
        public void DrawLine()
        {
            FeedLine.Draw();
            AnnotationLine.Draw();
        }

        public void DrawLevelLine()
        {
            double p = 0.0;
            foreach(Level l in m_Level)
            {
                p = GetLevelRefY(l) - 5; 
                LevelLine.Append(new XYZ(-3, p, 0.0), new XYZ(m_startingElementNode.RightTop.X+10, p, 0.0));
                m_Doc.Create.NewTextNote(m_Doc.ActiveView, new XYZ(Unit.ConvertToAPI( - 2.5,m_Dut), Unit.ConvertToAPI(p+1,m_Dut), 0.0), new XYZ(1.0, 0.0, 0.0), new XYZ(1.0, 0.0, 0.0), 0.08, Autodesk.Revit.DB.TextAlignFlags.TEF_ALIGN_RIGHT,
                                         l.Name);
            }
            LevelLine.Draw();
        }

        /// <summary>
        /// A null Parent and InputConnector mark the root, which AppendChildren and the layout pass
        /// test for.
        /// </summary>
        private TreeNode GetStartingElementNode()
        {
            TreeNode startingElementNode = null;
            startingElementNode = new TreeNode(m_Doc, GetOwnerOfOpenConnector().Id);
            startingElementNode.Parent = null;
            startingElementNode.InputConnector = null;
            return startingElementNode;
        }
       
        /// <summary>
        /// GetOwnerOfOpenConnector
        /// </summary>
        /// <returns></returns>
        private  Element GetOwnerOfOpenConnector()
        {
            // Starts from the first element the system enumerates and returns the owner of the
            // first open connector reachable from it.
            Element ele = null;
            ElementSet elementSet = m_system.Elements;
            foreach (Element m in elementSet)
            {
                ele = m;
                break;
            }
            Connector openConnector = GetOpenConnector(ele, null);
            return openConnector.Owner;
        }

        /// <summary>
        /// get an open connector starting from a given element
        /// </summary>
        /// <param name="element"></param>
        /// <param name="inputConnector"></param>
        /// <returns></returns>
        private  Connector GetOpenConnector(Element element, Connector inputConnector)
        {
            // Depth-first search through the system's connectors. It returns the first unconnected
            // connector, or null when none is reachable.
            Connector openConnector = null;
            //construct a connector manager for the given element
            ConnectorManager connectorManager = null;
            // Family instances expose connectors through their MEP model; any other element is
            // treated as an MEP curve.
            FamilyInstance familyInstance;
            MEPCurve mepCurve;
            if (element is FamilyInstance)
            {
                familyInstance = element as FamilyInstance;
                connectorManager = familyInstance.MEPModel.ConnectorManager;
            }
            else
            {
                mepCurve = element as MEPCurve;
                connectorManager = mepCurve.ConnectorManager;
            }
                // Only connectors in this system count, and the one linked to inputConnector is
                // skipped so the search does not step back to where it came from.
                foreach (Connector c in connectorManager.Connectors)
                {
                    if (c.MEPSystem != null)
                    {
                        int a = (int)(c.MEPSystem.Id.IntegerValue);
                        if (a.Equals(m_system.Id.IntegerValue))
                        {
                            if (inputConnector == null || !c.IsConnectedTo(inputConnector))
                            {
                                if (!c.IsConnected)
                                {
                                    openConnector = c;
                                    break;
                                }
                                // Follows each End reference on another element, except the
                                // element just left, recursing with c as the new input connector.
                                // The first non-null result ends the search.
                                foreach (Connector refConnector in c.AllRefs)
                                {
                                    if (refConnector.ConnectorType == ConnectorType.End)
                                    {
                                        int b = (int)(refConnector.Owner.Id.IntegerValue);
                                        if (!b.Equals(c.Owner.Id.IntegerValue))
                                        {
                                            if (inputConnector != null)
                                            {
                                                if (refConnector.Owner.Id.IntegerValue.Equals(inputConnector.Owner.Id.IntegerValue))
                                                {
                                                    continue;
                                                }
                                            }
                                            openConnector = GetOpenConnector(refConnector.Owner, c);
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
        /// traverse a mechanical tree starting from its root node
        /// </summary>
        /// <param name="elementNode"></param>
        private void Traverse(TreeNode elementNode)
        {
            // AppendChildren adds a node's children, then each child is expanded in turn, building
            // the tree depth first from the root.
            AppendChildren(elementNode);
            foreach (TreeNode child in elementNode.ChildNodes)
            {
                Traverse(child);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="elementNode"></param>
        private void AppendChildren(TreeNode elementNode)
        {
            // Adds one child for each of this element's connectors in the system that leads to
            // another element. The connector it was entered through is excluded.
            List<TreeNode> childNodes = elementNode.ChildNodes;
            ConnectorSet connectorSet;
            Element element = GetElementById(elementNode.Id);
                FamilyInstance familyInstance = element as FamilyInstance;
                MEPCurve mepCurve;
                if (familyInstance != null)
                {
                    connectorSet = familyInstance.MEPModel.ConnectorManager.Connectors;
                }
                else
                {
                    mepCurve = element as MEPCurve;
                    connectorSet = mepCurve.ConnectorManager.Connectors;
                }
            

            foreach (Connector c in connectorSet)
            {
                MEPSystem t = c.MEPSystem;
                if (t != null)
                {
                    if (t.Id.IntegerValue.Equals(m_system.Id.IntegerValue))
                    {
                        // The root has no incoming connector, so it records the direction of a
                        // connected connector and examines all of them.
                        if (elementNode.Parent == null)
                        {
                            if (c.IsConnected)
                            {
                                elementNode.Direction = c.Direction;
                            }
                        }
                        else
                        {
                            // This connector leads back to the parent: its direction is recorded
                            // and it is skipped.
                            if (c.IsConnectedTo(elementNode.InputConnector))
                            {
                                elementNode.Direction = c.Direction;
                                continue;
                            }
                        }
                        Connector connector = GetConnectedConnector(c);
                        if (connector != null)
                        {
                            TreeNode childNode = new TreeNode(m_Doc, connector.Owner.Id);
                            childNode.InputConnector = c;
                            childNode.Parent = elementNode;
                            Element ele = connector.Owner;
                            Pipe p = ele as Pipe;
                            // A non-pipe child such as a fitting is expanded at once. Its children
                            // are hoisted here with this node as parent, so fittings vanish from
                            // the tree. Each hoisted node keeps the fitting's connector as
                            // InputConnector, which is what its own AppendChildren needs.
                            if (p == null)
                            {
                                AppendChildren(childNode);
                                foreach (TreeNode tn in childNode.ChildNodes)
                                {
                                    childNodes.Add(tn);
                                    tn.Parent = elementNode;
                                }
                            }
                            else
                            {
                                childNodes.Add(childNode);
                            }


                            // Each pipe child's reference level is added to m_Level unless a level
                            // of that name is already present.
                            if (p != null)
                            {
                                Boolean isInsert = false;
                                if (m_Level != null)
                                {
                                    foreach (Level l in m_Level)
                                    {
                                        if (p.ReferenceLevel.Name == l.Name)
                                        {
                                            isInsert = true;
                                            break;
                                        }
                                    }
                                    if (!isInsert)
                                    {
                                        m_Level.Add(p.ReferenceLevel);
                                    }
                                }
                                else
                                {
                                    m_Level.Add(p.ReferenceLevel);
                                }
                            }
                        }
                    }
                }

            }

            // Children are ordered by ascending diameter, which decides their branch index and so
            // their offset in OrganizationSystemLine.
            childNodes.Sort((TreeNode t1, TreeNode t2) =>
            {
                return (GetElementById(t1.Id) as Pipe).Diameter > (GetElementById(t2.Id) as Pipe).Diameter ? 1 : (GetElementById(t1.Id) as Pipe).Diameter < (GetElementById(t2.Id) as Pipe).Diameter ? -1 : 0;
            });
        }

        /// <summary>
        /// get the connector connected to the passed in connector
        /// </summary>
        /// <param name="connector"></param>
        /// <returns></returns>
        private static Connector GetConnectedConnector(Connector connector)
        {
            // Returns the first End connector among the references that belongs to a different
            // element, or null for an open end.
            Connector connectedConnector = null;
            ConnectorSet connectorSet = connector.AllRefs;
            foreach (Connector c in connectorSet)
            {
                if (c.ConnectorType == ConnectorType.End)//直接管道
                {
                    if (!c.Owner.Id.IntegerValue.Equals(connector.Owner.Id.IntegerValue))
                    {
                        connectedConnector = c;
                        break;
                    }
                }
            }
            return connectedConnector;
        }

        /// <summary>
        /// get the element given the element id
        /// </summary>
        /// <param name="eid"></param>
        private Element GetElementById(ElementId eid)
        {
            return m_Doc.GetElement(eid);
        }

        /// <summary>
        /// Collects stand pipes top-down; a vertical pipe's subtree is not searched further.
        /// </summary>
        private void GetAllStandPipeNode(TreeNode elementNode)
        {
            //本级管类型检测。
            Pipe pipe = null;
            pipe = GetElementById(elementNode.Id) as Pipe;

            if (pipe != null)
            {
                LocationCurve curve = pipe.Location as LocationCurve;
                if (curve != null)
                {
                    XYZ sp = curve.Curve.GetEndPoint(0);
                    XYZ lp = curve.Curve.GetEndPoint(1);
                    // A pipe whose ends differ in Z by more than 0.000001 is added once for each
                    // parameter with this name that holds a non-null string.
                    if (Math.Abs(sp.Z - lp.Z) > 0.000001)
                    {//立管


                        foreach (Parameter pa in pipe.Parameters)
                        {
                            if ("立管编号" == pa.Definition.Name)
                            {
                                if (pa.AsString() != null)
                                {
                                    m_StandPipe.Add(elementNode);
                                }

                            }
                        }
                        return;
                    }
                }
            }

            //子级管类型检测。
            foreach (TreeNode child in elementNode.ChildNodes)
            {
                GetAllStandPipeNode(child);
            }


        }

    }
}
