/*
 * Declares two private static string fields that no member shown here uses.
 */
namespace FamilyExplorer
{
    class ConfigHelper
    {
        private static string webService;

        private static string familyService;
    }
}
