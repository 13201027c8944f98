/*
 * Subclasses ListView without adding members, so it behaves exactly like the base control.
 */
using System.Windows.Forms;



namespace FamilyExplorer
{
    class ListViewNF : System.Windows.Forms.ListView
    {
    }
}
