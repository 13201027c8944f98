/*
 * Collects 2D line segments and then draws them as detail curves in the document's active view,
 * under a line style chosen by an enum value. A caller builds a DrawLine with the document, a
 * LineStyleType and a unit, calls Append once per segment, and then calls Draw. Append passes each
 * endpoint's X and Y through Unit.ConvertToAPI, drops Z and stores a bound Line in m_LineArray.
 * Draw maps the LineStyleType to a subcategory name under the built-in Lines category. It creates
 * that subcategory with a fixed color and projection line weight when the document lacks it, then
 * creates one detail curve per stored line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using System.Windows.Forms;

using MiraDor.UI;
namespace MiraDor.Electrical
{
    /// <summary>
    /// Holds the pending segments, plus the style and unit settings, between the Append calls and
    /// the final Draw; Draw does not reset any of them.
    /// </summary>
    class DrawLine
    {
        /// <summary>
        /// Segments queued by Append, already converted and flattened to z = 0. Draw walks them in
        /// insertion order and never empties the list, so calling Draw twice draws each segment
        /// twice.
        /// </summary>
        private List<Line> m_LineArray;
        /// <summary>
        /// Chooses the subcategory name in Draw and, when that subcategory has to be created, its
        /// color and line weight.
        /// </summary>
        private LineStyleType m_LineStyle;

        /// <summary>
        /// Target document for the subcategory lookup or creation and for the detail curves; its
        /// ActiveView at the time Draw runs decides where the curves land.
        /// </summary>
        private Autodesk.Revit.DB.Document m_Document;
        /// <summary>
        /// The unit that Append's input coordinates are given in; every coordinate passes through
        /// Unit.ConvertToAPI with it.
        /// </summary>
        private Autodesk.Revit.DB.DisplayUnitType m_Dut;

        /// <summary>
        /// Only stores its arguments, and nothing touches the document until Draw. The style and
        /// unit therefore stay fixed for the life of the instance.
        /// </summary>
        public DrawLine(Autodesk.Revit.DB.Document doc, LineStyleType style, Autodesk.Revit.DB.DisplayUnitType dut)
        {
            m_LineArray = new List<Line>();
            m_Document = doc;
            m_LineStyle = style;
            m_Dut = dut;
        }

        /// <summary>
        /// Queues one segment and reads only X and Y from both points. Two points that differ only
        /// in Z count as the same point and are skipped, and Z never reaches the stored line.
        /// Example: Start (0,0,5) and End (0,0,9) return at once with nothing queued, while (0,0,5)
        /// to (1000,0,9) becomes a line with both ends at z = 0 whose X ends are the converted
        /// values of 0 and 1000.
        /// </summary>
        public void Append(Autodesk.Revit.DB.XYZ Start ,Autodesk.Revit.DB.XYZ End)
        {
            if (Start.X == End.X && Start.Y == End.Y)
            {
                return; //因为划线需要两个不同的点，所以不处理相同点问题
            }
            // The duplicate test above compares the raw input values, before conversion; each
            // coordinate is then converted on its own with the same m_Dut.
            double Start_X = Unit.ConvertToAPI(Start.X, m_Dut);
            double Start_Y = Unit.ConvertToAPI(Start.Y, m_Dut);

            double End_X = Unit.ConvertToAPI(End.X, m_Dut);

            double End_Y = Unit.ConvertToAPI(End.Y, m_Dut);

            // Z is set to 0 instead of being taken from the input, which puts every queued line on
            // the z = 0 plane.
            XYZ StartPoint = new XYZ(Start_X, Start_Y, 0);
            XYZ EndPoint = new XYZ(End_X, End_Y, 0);
            // CreateBound builds a finite segment between the two converted points. Revit rejects
            // segments shorter than its short-curve tolerance by throwing, and in that case the
            // list is left unchanged.
            Line Line =  Line.CreateBound(StartPoint, EndPoint);
            m_LineArray.Add(Line);
        }

        /// <summary>
        /// Resolves or creates the line style, then turns every queued line into a detail curve. It
        /// changes the document without opening a transaction of its own, so the caller must
        /// already have one open, as the Revit API requires for any change. It returns Failed only
        /// for a family document whose category name lacks "Detail"; otherwise it returns
        /// Succeeded, including when no lines were queued.
        /// </summary>
        public Result Draw()
        {

            // Default name, kept when m_LineStyle matches no case in the switch below.
            String lineStyleName = "细线";
            // Line styles in Revit are subcategories of the built-in Lines category, so this
            // category is the parent for both the name lookup and NewSubcategory below.
            Category ElectricBaseCategory = m_Document.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);//OST_Lines 普通的模型线
            // Ends up as the subcategory whose graphics style the project-document curves receive;
            // it is set either by the creation switch or by the lookup in the else branch.
            Category newline = null;
     
            // Maps each enum value to a fixed subcategory name. The name is the only key used to
            // find an existing style, so any subcategory that already carries this name is reused
            // as it stands.
            switch (m_LineStyle)
            {
                case LineStyleType.E_POWER_LINE:
                    {
                        lineStyleName = "电-消防电源线";
                    }
                    break;
                case LineStyleType.E_SIGNAL_LINE:
                    {
                        lineStyleName = "电-消防信号线";
                    }
                    break;
                case LineStyleType.E_TEL_LINE:
                    {
                        lineStyleName = "电-消防电话线";
                    }
                    break;
                case LineStyleType.E_BROADCAST_LINE:
                    {
                        lineStyleName = "电-消防广播线";
                    }
                    break;


                // The main-line variants get their own names, so they become styles separate from
                // the plain variants above, even though the creation switch gives them the same
                // colors.
                case LineStyleType.E_MAINPOWER_LINE:
                    {
                        lineStyleName = "电-主消防电源线";
                    }
                    break;
                case LineStyleType.E_MAINSIGNAL_LINE:
                    {
                        lineStyleName = "电-主消防信号线";
                    }
                    break;
                case LineStyleType.E_MAINTEL_LINE:
                    {
                        lineStyleName = "电-主消防电话线";
                    }
                    break;
                case LineStyleType.E_MAINBROADCAST_LINE:
                    {
                        lineStyleName = "电-主消防广播线";
                    }
                    break;
                    
                // The E_H_ values map to names containing 横向 and the E_V_ values to names
                // containing 竖向, giving each group its own set of styles.
                case LineStyleType.E_H_BLOCK_LINE :
                    {
                        lineStyleName = "配电-横向-外框线";
                    }
                    break;

                case LineStyleType.E_H_BUS_LINE :
                    {
                        lineStyleName = "配电-横向-母线";
                    }
                    break;


                case LineStyleType.E_H_INLET_LINE :
                    {
                        lineStyleName = "配电-横向-干线";
                    }
                    break;
                case LineStyleType.E_H_OUTLET_LINE:
                    {
                        lineStyleName = "配电-横向-支线";
                    }
                    break;
                case LineStyleType.E_H_PANEL_LINE:
                    {
                        lineStyleName = "配电-横向-配电箱线";
                    }
                    break;
              
                case LineStyleType.E_V_GRID_LINE:
                    {
                        lineStyleName = "配电-竖向-表格线";
                    }
                    break;
                case LineStyleType.E_V_BUS_LINE:
                    {
                        lineStyleName = "配电-竖向-母线";
                    }
                    break;
                case LineStyleType.E_V_INLET_LINE:
                    {
                        lineStyleName = "配电-竖向-干线";
                    }
                    break;
                case LineStyleType.E_V_OUTLET_LINE:
                    {
                        lineStyleName = "配电-竖向-支线";
                    }
                    break;
                case LineStyleType.E_V_PANEL_LINE:
                    {
                        lineStyleName = "配电-竖向-配电箱线";
                    }
                    break;
                case LineStyleType.E_V_ANNOTATION_LINE:
                    {
                        lineStyleName = "配电-竖向-注释线";
                    }
                    break;
                case LineStyleType.E_V_ELC_LINE:
                    {
                        lineStyleName = "配电-竖向-应急照明充电线";
                    }
                    break;




            }

            
            // A subcategory is created only when none with this exact name exists yet. An existing
            // one is reused in the else branch without touching its color or weight, so later
            // changes to the values below do not reach documents that already have the style.
            if (!ElectricBaseCategory.SubCategories.Contains(lineStyleName))
            {
                // White placeholder; every named case replaces it before LineColor is assigned, so
                // this value is never applied.
                Autodesk.Revit.DB.Color color = new Autodesk.Revit.DB.Color(255, 255, 255);


                switch (m_LineStyle)
                {
                 
                    case LineStyleType.E_POWER_LINE:
                        {
                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(255, 0, 0);
                            newline.LineColor = color;
                            newline.SetLineWeight(1, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                         break;
                    case LineStyleType.E_SIGNAL_LINE:
                        {
                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(0, 255, 255);
                            newline.LineColor = color;
                            newline.SetLineWeight(1, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                        break;
                    case LineStyleType.E_TEL_LINE:
                        {
                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(255, 0, 255);
                            newline.LineColor = color;
                            newline.SetLineWeight(1, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                        break;
                    // Same color and weight as E_TEL_LINE, so these two styles differ only by
                    // name.
                    case LineStyleType.E_BROADCAST_LINE:
                        {

                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(255, 0, 255);
                            newline.LineColor = color;
                            newline.SetLineWeight(1, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                        break;
                        
                    // The four main variants repeat the colors of the plain cases above; only the
                    // weight of 8 sets them apart.
                    case LineStyleType.E_MAINPOWER_LINE:
                        {
                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(255, 0, 0);
                            newline.LineColor = color;
                            newline.SetLineWeight(8, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                        break;
                    case LineStyleType.E_MAINSIGNAL_LINE:
                        {
                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(0, 255, 255);
                            newline.LineColor = color;
                            newline.SetLineWeight(8, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                        break;
                    case LineStyleType.E_MAINTEL_LINE:
                        {
                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(255, 0, 255);
                            newline.LineColor = color;
                            newline.SetLineWeight(8, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                        break;
                    case LineStyleType.E_MAINBROADCAST_LINE:
                        {

                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(255, 0, 255);
                            newline.LineColor = color;
                            newline.SetLineWeight(8, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                        break;
        
                    // The horizontal group uses gray (128, 128, 128) for its block and panel
                    // lines, with a different color for the bus.
                    case LineStyleType.E_H_BLOCK_LINE:
                        {
                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(128, 128, 128);
                            newline.LineColor = color;
                            newline.SetLineWeight(1, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                        break;
                    case LineStyleType.E_H_BUS_LINE:
                        {
                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(255, 63, 0);
                            newline.LineColor = color;
                            newline.SetLineWeight(8, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                        break;
         
                    case LineStyleType.E_H_INLET_LINE:
                        {
                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(255, 0, 191);
                            newline.LineColor = color;
                            newline.SetLineWeight(5, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                        break;
                        
                            
                    // Same color as the horizontal inlet style; only the weight, 2 instead of 5,
                    // tells the two apart.
                    case LineStyleType.E_H_OUTLET_LINE:
                        {
                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(255, 0, 191);
                            newline.LineColor = color;
                            newline.SetLineWeight(2, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                        break;
                    case LineStyleType.E_H_PANEL_LINE :
                        {
                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(128, 128, 128);
                            newline.LineColor = color;
                            newline.SetLineWeight(1, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                        break;

                    case LineStyleType.E_V_GRID_LINE:
                        {
                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(100, 100, 100);
                            newline.LineColor = color;
                            newline.SetLineWeight(1, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                        break;
                    // The vertical bus, inlet and outlet styles share the color (0, 255, 0) and
                    // are distinguished by weights 8, 6 and 2.
                    case LineStyleType.E_V_BUS_LINE:
                        {
                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(0, 255, 0);
                            newline.LineColor = color;
                            newline.SetLineWeight(8, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                        break;

                    case LineStyleType.E_V_INLET_LINE:
                        {
                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(0, 255, 0);
                            newline.LineColor = color;
                            newline.SetLineWeight(6, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                        break;


                    case LineStyleType.E_V_OUTLET_LINE:
                        {
                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(0, 255, 0);
                            newline.LineColor = color;
                            newline.SetLineWeight(2, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                        break;
                    case LineStyleType.E_V_PANEL_LINE :
                        {
                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(255, 255, 0);
                            newline.LineColor = color;
                            newline.SetLineWeight(1, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                        break;
                    // Identical color and weight to E_V_PANEL_LINE; the two styles differ only by
                    // name.
                    case LineStyleType.E_V_ANNOTATION_LINE:
                        {
                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(255, 255, 0);
                            newline.LineColor = color;
                            newline.SetLineWeight(1, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                        break;
                    case LineStyleType.E_V_ELC_LINE:
                        {
                            newline = m_Document.Settings.Categories.NewSubcategory(ElectricBaseCategory, lineStyleName);
                            color = new Autodesk.Revit.DB.Color(255, 0,255);
                            newline.LineColor = color;
                            newline.SetLineWeight(1, Autodesk.Revit.DB.GraphicsStyleType.Projection);
                        }
                        break;
                        
                    // An enum value with no case here creates no subcategory.
                    default: break;     
                            
                }
                
            }
            else
            {
                // Reuses the subcategory found by name, leaving its current color and weight as
                // the document has them.
                newline = ElectricBaseCategory.SubCategories.get_Item(lineStyleName);
            }
            

            // Creates one detail curve per queued line, in Append order, in whichever view is
            // active at this moment.
            foreach (Line singleline in m_LineArray)
            {
                DetailCurve detailCurve = null;
                
     
                // Project documents go through Document.Create and receive the resolved style;
                // family documents go through FamilyCreate instead.
                if (!m_Document.IsFamilyDocument)
                {
                    detailCurve = m_Document.Create.NewDetailCurve(m_Document.ActiveView, singleline);
                    // The curve takes the subcategory's projection graphics style, which is how
                    // the color and weight set above appear on it.
                    detailCurve.LineStyle = newline.GetGraphicsStyle(GraphicsStyleType.Projection);
                }
                else
                {
                    // This test reads only the family's category, not the line. It therefore
                    // either stops on the first pass, before any curve is made, or passes on every
                    // pass. A family with no owner family or no category skips the test and goes
                    // straight to creation.
                    if (m_Document.OwnerFamily != null && m_Document.OwnerFamily.FamilyCategory != null &&
                        !m_Document.OwnerFamily.FamilyCategory.Name.Contains("Detail"))
                    {
                        MessageBox.Show("Please make sure you open a detail based family template.", "RevitLookup", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return Result.Failed;
                    }

                    // In a family document the curve is created, but no LineStyle is assigned
                    // here, so it keeps the default style Revit gives it.
                    detailCurve = m_Document.FamilyCreate.NewDetailCurve(
                                                m_Document.ActiveView, singleline);
                }
            }
            // Reached once every queued line has a curve, and also when the list is empty; any
            // subcategory created above stays in the document either way.
            return Result.Succeeded;
        }

    }
}
