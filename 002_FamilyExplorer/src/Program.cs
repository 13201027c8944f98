/*
 * Revit external command that opens the family explorer. Execute first makes sure the multi-user
 * login state exists. It then shows FormExplorer modally only when the add-in's Config.ini is
 * found, and otherwise reports missing permissions. Manual transaction mode means Revit opens no
 * transaction for the command, so model changes such as DeleteElement need a transaction opened by
 * the caller.
 */
namespace FamilyExplorer
{
    using Autodesk.Revit;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual), Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class Program : IExternalCommand
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Program()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            //确保能弹出该窗体,并因此能加载配置文件，起了关键作用,因为用户程序会来修改配置文件
            if (multiuser.LoginApplication.UserInfos == null)
            {
                // The new instance is not kept; the call is made only for what its constructor
                // does.
                multiuser.LoginApplication loginApp = new multiuser.LoginApplication();

            }
            // This relative path resolves against the add-in's folder, not the process's current
            // directory.
            if (File.Exists(Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), @"..\Addins\Config.ini")))
            {
                using (FormExplorer explorer = new FormExplorer())
                {

                    explorer.ReceiveApplication(commandData.Application);

                    // Blocks until the explorer closes; the using block then disposes it.
                    explorer.ShowDialog();

                }
            }
            else
            {
                MessageBox.Show("你没有库族的相关权限！");

            }

            // Succeeded is returned on both branches, so Revit records no failure when permission
            // is missing.
            return Result.Succeeded;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void frmVersionDlg()
        {
            //确保能弹出该窗体,并因此能加载配置文件，起了关键作用,因为用户程序会来修改配置文件
            if (multiuser.LoginApplication.UserInfos == null)
            {
                multiuser.LoginApplication loginApp = new multiuser.LoginApplication();

            }

            // Checked again because the constructor above need not have filled UserInfos.
            if (multiuser.LoginApplication.UserInfos!=null)
            {

                using (Form_Version dialog = new Form_Version())
                {

                    dialog.UserInfos = multiuser.LoginApplication.UserInfos;

                    dialog.ShowDialog();

                }
            }
            else
            {
                MessageBox.Show("你没有库族的相关权限！");

            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DeleteElement(Document document, ElementId elementId)
        {
            // Only document is checked; elementId is passed on as given.
            if (document == null)
            {
                throw new ArgumentNullException();
            }

            // Revit also deletes the elements that depend on this one.
            document.Delete(elementId);

           
        }
    }
}
