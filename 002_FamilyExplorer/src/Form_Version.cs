/*
 * A small modal box: the caller sets UserInfos, which fills the label, then shows the form, which
 * the close button or Enter closes with DialogResult.OK.
 */
namespace FamilyExplorer
{
    /// <summary>
    /// Shows the signed-in user's info and the add-in's version, with a close button.
    /// </summary>
    public class Form_Version : System.Windows.Forms.Form
    {
        private string userInfos;

        private System.Windows.Forms.Label label_Info;
        private System.Windows.Forms.Button button_Close;

        public Form_Version()
        {
            InitializeComponent();
        }

        public string UserInfos
        {
            get
            {
                return this.userInfos;
            }
            set
            {
                this.userInfos = value;
                // The label is rebuilt on each set, with the user on one line and the version of
                // this add-in's assembly on the next.
                this.label_Info.Text = "用户：" + value + "\n版本：" + typeof(Form_Version).Assembly.GetName().Version;
            }
        }

        private void InitializeComponent()
        {
            this.label_Info = new System.Windows.Forms.Label();
            this.button_Close = new System.Windows.Forms.Button();
            // 
            // label_Info
            // 
            this.label_Info.Location = new System.Drawing.Point(24, 16);
            this.label_Info.Name = "label_Info";
            this.label_Info.Size = new System.Drawing.Size(240, 48);
            // 
            // button_Close
            // 
            this.button_Close.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_Close.Location = new System.Drawing.Point(104, 72);
            this.button_Close.Name = "button_Close";
            this.button_Close.Text = "关闭";
            // 
            // Form_Version
            // 
            this.AcceptButton = this.button_Close;
            this.ClientSize = new System.Drawing.Size(288, 112);
            this.Controls.Add(this.label_Info);
            this.Controls.Add(this.button_Close);
            this.Name = "Form_Version";
            this.Text = "版本信息";
        }
    }
}
