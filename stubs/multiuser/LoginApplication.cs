// Stand-in for multiuser.LoginApplication, a class of the separate sign-in program, which can't be
// had here. A sign-in service is not rebuilt: constructing it takes the user signed in on this
// machine as the user info. It creates no file.
namespace multiuser
{
    public class LoginApplication
    {
        public static string UserInfos;

        public LoginApplication()
        {
            UserInfos = System.Environment.UserName;
        }
    }
}
