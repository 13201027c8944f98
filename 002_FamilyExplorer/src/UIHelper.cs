/*
 * Builds ListView items that carry Revit families and sets a ListView's icon spacing with a raw
 * Win32 message.
 */
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;

using System.Windows.Forms;

namespace FamilyExplorer
{
    class UIHelper
    {
        private const int LVM_FIRST = 4096;

        /// <summary>
        /// LVM_SETICONSPACING is LVM_FIRST + 53, which gives 4096 + 53 = 4149.
        /// </summary>
        private const int LVM_SETICONSPACING = 4149;

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(int Handle, int wMsg, int wParam, int lParam);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static System.Windows.Forms.ListViewItem CreateFamilyItem(Autodesk.Revit.DB.Family family)
        {
            System.Windows.Forms.ListViewItem listViewItem = new System.Windows.Forms.ListViewItem();
            // Tag keeps the Family object so handlers can recover it from a selected item. Name
            // uses the element id so items can be found by key.
            listViewItem.Tag = family;
            listViewItem.Name = family.Id.IntegerValue.ToString();
            listViewItem.Text = family.Name;
            return listViewItem;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetListViewSpacing(System.Windows.Forms.ListView lst, int x, int y)
        {
            if (lst != null)
            {
                int wParam = 0;
                // x goes in the low 16 bits and y in the high 16 bits. For example, x=100 and y=80
                // give 100 | 5242880 = 5242980. Values above 65535 spill into the other half.
                int lParam = x | y << 16;
                // Reading lst.Handle forces the native control to be created if it does not exist
                // yet.
                UIHelper.SendMessage(lst.Handle.ToInt32(), LVM_SETICONSPACING, wParam, lParam);
            }
        }
    }
}
