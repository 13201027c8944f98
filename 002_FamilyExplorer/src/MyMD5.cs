/*
 * Declares an internal class that has no fields, methods or state.
 */
namespace FamilyExplorer
{
    class MyMD5
    {
    }
}
