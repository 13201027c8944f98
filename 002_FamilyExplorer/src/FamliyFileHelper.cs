/*
 * Holds a public static Revit UIApplication reference that any class can set.
 */
namespace FamilyExplorer
{
    class FamliyFileHelper
    {
        public static Autodesk.Revit.UI.UIApplication revitUIApp;
    }
}
