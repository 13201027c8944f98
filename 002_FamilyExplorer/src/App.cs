/*
 * Acts as a Revit external application whose startup and shutdown hooks do nothing but report
 * success. ShowMainForm keeps a single FormExplorer in a static field. On the first call it
 * creates the form and shows it modally. On later calls it restores the existing form to normal
 * size and activates it.
 */
using System.Windows.Forms;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using System.Web;


namespace FamilyExplorer
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class App : IExternalApplication
    {

        private static RevitForm revitForm;
        private static FormExplorer mainForm;

        public static FormExplorer MainForm
        {
            get
            {
                return App.mainForm;
            }
            set
            {
                App.mainForm = value;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ShowMainForm()
        {
            // A null field means no form has been created yet. Any non-null value counts as an
            // existing form to bring forward.
            if (App.MainForm == null)
            {
                App.MainForm = new FormExplorer();

                Application.EnableVisualStyles();
                Application.DoEvents();
                // ShowDialog blocks the caller until the form closes, and the field still holds
                // the form afterwards.
                App.MainForm.ShowDialog();
            }
            else
            {
                App.MainForm.WindowState = FormWindowState.Normal;
                App.MainForm.Activate();
            }

        }
        public Autodesk.Revit.UI.Result OnShutdown(Autodesk.Revit.UI.UIControlledApplication application)
        {
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        public Autodesk.Revit.UI.Result OnStartup(Autodesk.Revit.UI.UIControlledApplication application)
        {
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
