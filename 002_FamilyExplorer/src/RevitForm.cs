/*
 * Wraps a raw window handle as an IWin32Window so WinForms can use that window, for example as a
 * dialog owner. The constructor stores the handle once, and Handle returns it unchanged.
 */
using Autodesk.Revit.UI;
using System;
using System.Windows.Forms;

namespace FamilyExplorer
{
    class RevitForm : System.Windows.Forms.IWin32Window
    {
        private System.IntPtr handle;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RevitForm(System.IntPtr hwnd)
        {
            this.handle = hwnd;
        }

        public System.IntPtr Handle
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.handle;
            }
        }
    }
}
