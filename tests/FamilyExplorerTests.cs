/*
 * Drives the FamilyExplorer add-in's command, forms and dialogs against an in-memory document
 * built by SampleProject, with no Revit session. Dialog tests give Support.Answer a handler that
 * fills fields and clicks buttons on the form that ShowDialog, called inside the using, opens.
 * They read the results back through the form's public members, or by field name through
 * Support.Field. The remote folder test starts a local HTTP server on port 18231 over a temporary
 * folder, which the web-service client's URL must point at. It stops that server and deletes the
 * folder however the asserts end.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FamilyExplorer;
using RevitHost;
using Xunit;

namespace Tests
{
    public class FamilyExplorerTests
    {
        /// <summary>
        /// Wraps the document in a UIApplication, the only part of the command data these tests
        /// fill in.
        /// </summary>
        static ExternalCommandData CommandData(Document doc)
        {
            return new ExternalCommandData { Application = new UIApplication(doc) };
        }

        [Fact]
        public void CommandSignsInAndNeedsTheLibraryPermission()
        {
            // Cleared first, so the equality check below proves that the command itself
            // constructed LoginApplication, which sets UserInfos to the name of the user signed in
            // on this machine.
            multiuser.LoginApplication.UserInfos = null;
            string shown = null;
            string message = "";
            Result result;
            // The handler records the text of the message box the command shows and closes the
            // box, so Execute can return.
            using (Support.Answer(box =>
            {
                shown = Support.Field<string>(box, "msgbox_text");
                box.Close();
            }))
                result = new FamilyExplorer.Program().Execute(CommandData(SampleProject.Build()), ref message, new ElementSet());

            // Signing in must not leave a Config.ini in the Addins folder that sits beside the
            // folder of the add-in's assembly.
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(typeof(FormExplorer).Assembly.Location), @"..\Addins\Config.ini")));
            Assert.Equal(Environment.UserName, multiuser.LoginApplication.UserInfos);
            Assert.Equal("你没有库族的相关权限！", shown);
            // Lacking the permission still ends with Succeeded, not Failed or Cancelled.
            Assert.Equal(Result.Succeeded, result);
        }

        [Fact]
        public void ExplorerListsTheDocumentsFamilies()
        {
            Document doc = SampleProject.Build();
            using (FormExplorer explorer = new FormExplorer())
            {
                explorer.ReceiveApplication(new UIApplication(doc));
                // Controls.Find with false searches only the form's direct controls, and Single
                // fails if the list is missing or found twice.
                ListView list = (ListView)explorer.Controls.Find("listView_Family", false).Single();
                // Item texts must be the family names in the document's own order, and each item's
                // Name must be the family's element id as an integer string; the first item checks
                // the Name.
                Assert.Equal(doc.Elements.OfType<Family>().Select(f => f.Name), list.Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.Equal(doc.Elements.OfType<Family>().First().Id.IntegerValue.ToString(), list.Items[0].Name);
            }
        }

        [Fact]
        public void ApplicationStartsAndShutsDown()
        {
            IExternalApplication app = (IExternalApplication)typeof(FormExplorer).Assembly.CreateInstance("FamilyExplorer.App");
            Assert.Equal(Result.Succeeded, app.OnStartup(new UIControlledApplication()));
            Assert.Equal(Result.Succeeded, app.OnShutdown(new UIControlledApplication()));
        }

        [Fact]
        public void DeleteElementRemovesTheElement()
        {
            Document doc = SampleProject.Build();
            Family family = doc.Elements.OfType<Family>().First();
            // The delete is committed before the check, so the element must be gone from the
            // document once the transaction ends.
            using (Transaction transaction = new Transaction(doc, "delete"))
            {
                transaction.Start();
                FamilyExplorer.Program.DeleteElement(doc, family.Id);
                transaction.Commit();
            }
            Assert.Null(doc.GetElement(family.Id));
            // A null document must raise ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => FamilyExplorer.Program.DeleteElement(null, family.Id));
        }

        [Fact]
        public void FormServerReturnsTheChosenServer()
        {
            using (FormServer local = new FormServer())
            {
                // Clicking OK without touching any control keeps the default choice, which reports
                // server type 1.
                using (Support.Answer(form => Support.Click(form, "button_OK")))
                    local.ShowDialog();
                Assert.Equal(1, local.mServerType);
            }
            using (FormServer server = new FormServer())
            {
                string shown = null;
                // This handler answers the server form; the nested Answer inside it handles the
                // message box that the first OK click raises.
                using (Support.Answer(form =>
                {
                    Support.Field<RadioButton>(form, "radioButton_Server").Checked = true;
                    Support.Field<TextBox>(form, "textBox_Ip").Text = "127.0.0.1";
                    // A port that is no number is refused with a message, and the form stays open.
                    Support.Field<TextBox>(form, "textBox_Port").Text = "";
                    using (Support.Answer(box =>
                    {
                        shown = Support.Field<string>(box, "msgbox_text");
                        box.Close();
                    }))
                        Support.Click(form, "button_OK");
                    // The second OK, now with a numeric port, closes the form, and its values are
                    // read back below.
                    Support.Field<TextBox>(form, "textBox_Port").Text = "18231";
                    Support.Click(form, "button_OK");
                }))
                    server.ShowDialog();
                Assert.Equal("请输入正确的端口号", shown);
                // Choosing the server radio button gives type 2, with the entered address and the
                // port parsed to an integer.
                Assert.Equal(2, server.mServerType);
                Assert.Equal("127.0.0.1", server.mServerIp);
                Assert.Equal(18231, server.mServerPort);
            }
        }

        [Fact]
        public void PromptDialogReturnsTheKeyWordsAndRefusesEmptyText()
        {
            using (PromptDialog prompt = new PromptDialog())
            {
                DialogResult result;
                using (Support.Answer(form =>
                {
                    Support.Field<TextBox>(form, "textBox_keyWords").Text = "防火门";
                    Support.Click(form, "button_OK");
                }))
                    result = prompt.ShowDialog();
                // OK with non-empty key words closes the dialog with DialogResult.OK and exposes
                // the text through KeyWords.
                Assert.Equal(DialogResult.OK, result);
                Assert.Equal("防火门", prompt.KeyWords);

                // After the dialog has closed, clearing the text is enough for errorProvider1 to
                // hold the empty-text error, with no further OK click.
                TextBox keyWords = Support.Field<TextBox>(prompt, "textBox_keyWords");
                keyWords.Text = "";
                Assert.Equal("搜索关键词不能是空!", Support.Field<ErrorProvider>(prompt, "errorProvider1").GetError(keyWords));
            }
        }

        /// <summary>Clicks OK once; returns the error then shown and whether the dialog stayed open.</summary>
        static Tuple<DialogResult, string, bool> ClickOk(RemoteDirDialog dialog)
        {
            string error = null;
            bool open = false;
            DialogResult result;
            using (Support.Answer(form =>
            {
                Support.Click(form, "button_OK");
                error = Support.Field<ErrorProvider>(form, "errorProvider1").GetError(Support.Field<TextBox>(form, "textBox_NewName"));
                // The dialog counts as still open when OK left it visible without setting a
                // DialogResult; it is then cancelled so ShowDialog returns, which is why refused
                // cases report Cancel.
                open = form.Visible && form.DialogResult == DialogResult.None;
                if (open)
                    Support.Click(form, "button_Cancel");
            }))
                result = dialog.ShowDialog();
            return Tuple.Create(result, error, open);
        }

        [Fact]
        public void RemoteDirDialogAsksTheServerForTheFolder()
        {
            // With no service the dialog cannot check the folder, so OK is refused and the new
            // folder name keeps its default.
            using (RemoteDirDialog offline = new RemoteDirDialog(null, "门"))
            {
                Assert.Equal(Tuple.Create(DialogResult.Cancel, "需要连接局域网，请先用查看模式连接服务器", true), ClickOk(offline));
                Assert.Equal("默认样板", offline.NewDirName);
            }

            // A random folder under the temp path holds one subfolder named after the category the
            // next dialog asks for.
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "门"));
            // The client must reach the stand-in on this machine, never the settings' default address.
            Assert.StartsWith("http://127.0.0.1:18231/", new FamilyExplorer.RemoteFamilyService.WebService().Url);
            // FamilyServer listens on 18231 and serves the temporary folder; the finally block
            // stops it and deletes the folder even when an assert fails.
            System.Net.HttpListener server = FamilyServer.Program.Start(18231, root);
            try
            {
                using (RemoteDirDialog found = new RemoteDirDialog(new FamilyExplorer.RemoteFamilyService.WebService(), "门"))
                {
                    // The folder exists on the server, so OK closes the dialog and DirName holds
                    // its name.
                    Assert.Equal(DialogResult.OK, ClickOk(found).Item1);
                    Assert.Equal("门", found.DirName);
                }
                // No subfolder of this name exists, so OK is refused with an error and the dialog
                // stays open.
                using (RemoteDirDialog missing = new RemoteDirDialog(new FamilyExplorer.RemoteFamilyService.WebService(), "窗"))
                    Assert.Equal(Tuple.Create(DialogResult.Cancel, "请先选择文件夹", true), ClickOk(missing));
            }
            finally
            {
                server.Stop();
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void FormNoticeClosesOnOk()
        {
            using (FormNotice notice = new FormNotice())
            {
                using (Support.Answer(form => Support.Click(form, "button_OK")))
                    notice.ShowDialog();
                // Once ShowDialog returns, the notice must no longer be visible.
                Assert.False(notice.Visible);
            }
        }
    }
}
