using System;
using System.Windows.Forms;

namespace InstallGLSKM
{
    static class Program
    {
        /// <summary>
        /// 1 as the first argument installs; anything else, or none, uninstalls.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Form1 form = new Form1();
            form.Action = args.Length > 0 && args[0] == "1" ? 1 : 0;
            Application.Run(form);
        }
    }
}
