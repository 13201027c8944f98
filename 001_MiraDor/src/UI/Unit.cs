using Autodesk.Revit.DB;

namespace MiraDor.UI
{
    class Unit
    {
        /// <summary>
        /// Converts a diagram coordinate, given in the project's display length unit, to Revit's
        /// internal unit, decimal feet. For example, 304.8 millimetres give 1.
        /// </summary>
        public static double ConvertToAPI(double value, DisplayUnitType dut)
        {
            return UnitUtils.ConvertToInternalUnits(value, dut);
        }
    }
}
