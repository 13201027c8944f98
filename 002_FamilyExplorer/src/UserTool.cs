/*
 * Keeps the current user in a static field. Assigning it also persists the user name and password
 * through ConfigHelper.SetValue, so setting the property both changes in-memory state and writes
 * configuration.
 */
namespace FamilyExplorer
{
    class UserTool
    {
        private static MyUser currentUser;

        public static MyUser CurrentUser
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return UserTool.currentUser;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                UserTool.currentUser = value;
                // The field is assigned before these calls. Assigning null therefore clears the
                // field and then throws a NullReferenceException, so nothing is persisted.
                ConfigHelper.SetValue("UserName", value.UserName);
                ConfigHelper.SetValue("Password", value.Password);
            }
        }
    }
}
