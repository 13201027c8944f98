// Example: opens FamilyExplorer's dialogs one after another, as the rest of the program would, and
// prints what a caller reads back from each. RemoteDirDialog asks the family server that
// Dialogs.exe.config names: start the stand-in in stubs/FamilyServer first.
//   mono Dialogs.exe [folder to ask the server for]
using System;
using System.Windows.Forms;
using FamilyExplorer;

namespace Dialogs
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            using (FormServer server = new FormServer())
            {
                server.ShowDialog();
                Console.WriteLine("FormServer: mServerType={0} mServerIp={1} mServerPort={2}", server.mServerType, server.mServerIp, server.mServerPort);
            }
            using (PromptDialog prompt = new PromptDialog())
                Console.WriteLine("PromptDialog: {0} KeyWords={1}", prompt.ShowDialog(), prompt.KeyWords);
            using (RemoteDirDialog remote = new RemoteDirDialog(new FamilyExplorer.RemoteFamilyService.WebService(), args.Length > 0 ? args[0] : ""))
                Console.WriteLine("RemoteDirDialog: {0} DirName={1} NewDirName={2}", remote.ShowDialog(), remote.DirName, remote.NewDirName);
            using (FormNotice notice = new FormNotice())
                Console.WriteLine("FormNotice: {0}", notice.ShowDialog());
        }
    }
}
