using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FamilyExplorer
{
    /// <summary>
    /// The explorer window: lists the families of the active document, one item each.
    /// </summary>
    public class FormExplorer : System.Windows.Forms.Form
    {
        private ListViewNF listView_Family;

        public FormExplorer()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.listView_Family = new ListViewNF();
            // 
            // listView_Family
            // 
            this.listView_Family.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_Family.Name = "listView_Family";
            // 
            // FormExplorer
            // 
            this.ClientSize = new System.Drawing.Size(480, 360);
            this.Controls.Add(this.listView_Family);
            this.Name = "FormExplorer";
            this.Text = "库族浏览";
        }

        /// <summary>
        /// Keeps the Revit application for the rest of the program and lists the families of its
        /// active document.
        /// </summary>
        public void ReceiveApplication(UIApplication app)
        {
            FamliyFileHelper.revitUIApp = app;
            this.listView_Family.Items.Clear();
            foreach (Element family in new FilteredElementCollector(app.ActiveUIDocument.Document).OfClass(typeof(Family)).ToElements())
            {
                this.listView_Family.Items.Add(UIHelper.CreateFamilyItem((Family)family));
            }
        }
    }
}
