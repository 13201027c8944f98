/*
 * Lets the user choose a local server or a remote one given by IP and port, and hands the choice
 * back through public fields. The radio buttons enable the two text boxes only for the remote
 * choice. OK validates the input and copies it into mServerType, mServerIp and mServerPort before
 * closing, so callers read them after the dialog returns. Cancel closes without writing any field,
 * which leaves earlier values in place (0 and null on a fresh form).
 */
using System;

using System.Drawing;


using System.ComponentModel;

using System.Windows.Forms;




namespace FamilyExplorer

{
	/// <summary>

	/// Summary description for FormServer.

	/// </summary>



	public class FormServer : System.Windows.Forms.Form

	{

		/// <summary>
		/// 1 for the local server and 2 for the remote one; only OK sets it.
		/// </summary>
		public	int		mServerType;

		public	string	mServerIp;

		/// <summary>
		/// Parsed from textBox_Port on OK, even when the local server is chosen; 0 when the
		/// local server is chosen and the text is no number.
		/// </summary>
		public	int		mServerPort;



		/// <summary>

		/// Required designer variable.

		/// </summary>

		private System.ComponentModel.IContainer components;



		private System.Windows.Forms.TextBox textBox_Ip;

		private System.Windows.Forms.TextBox textBox_Port;

		private System.Windows.Forms.Label label4;

		private System.Windows.Forms.RadioButton radioButton_Server;

		private System.Windows.Forms.RadioButton radioButton_Local;

		private System.Windows.Forms.Label label2;

		private System.Windows.Forms.Button button_OK;

		private System.Windows.Forms.Button button_Cancel;



		public FormServer()

		{

			//

			// Required for Windows Form Designer support

			//

			InitializeComponent();

		}



		#region Windows Form Designer generated code

		/// <summary>

		/// Required method for Designer support - do not modify

		/// the contents of this method with the code editor.

		/// </summary>

		private void InitializeComponent()

		{

			this.label4 = new System.Windows.Forms.Label();

			this.textBox_Ip = new System.Windows.Forms.TextBox();

			this.textBox_Port = new System.Windows.Forms.TextBox();

			this.radioButton_Server = new System.Windows.Forms.RadioButton();

			this.radioButton_Local = new System.Windows.Forms.RadioButton();

			this.label2 = new System.Windows.Forms.Label();

			this.button_OK = new System.Windows.Forms.Button();

			this.button_Cancel = new System.Windows.Forms.Button();

			

			// 

			// label4

			// 

			this.label4.Location = new System.Drawing.Point(24, 160);

			this.label4.Size = new System.Drawing.Size(80, 24);

			this.label4.TabIndex = 12;

			this.label4.Text = "Port";

			// 

			// textBox_Ip

			// 

			this.textBox_Ip.Location = new System.Drawing.Point(120, 128);

			this.textBox_Ip.Size = new System.Drawing.Size(200, 21);

			this.textBox_Ip.TabIndex = 13;

			this.textBox_Ip.Text = "203.0.113.10";

			this.textBox_Ip.Enabled = false;

			// 

			// textBox_Port

			// 

			this.textBox_Port.Location = new System.Drawing.Point(120, 160);

			this.textBox_Port.Size = new System.Drawing.Size(200, 21);

			this.textBox_Port.TabIndex = 16;

			this.textBox_Port.Text = "8080";

			this.textBox_Port.Enabled = false;

			// 

			// radioButton_Server

			// 

			this.radioButton_Server.Location = new System.Drawing.Point(24, 128);

			this.radioButton_Server.TabIndex = 18;

			this.radioButton_Server.CheckedChanged += new System.EventHandler(this.radioButton_Server_CheckedChanged);

			// 

			// radioButton_Local

			// 

			this.radioButton_Local.Checked = true;

			this.radioButton_Local.Location = new System.Drawing.Point(24, 96);

			this.radioButton_Local.TabIndex = 19;

			this.radioButton_Local.TabStop = true;

			this.radioButton_Local.CheckedChanged += new System.EventHandler(this.radioButton_Local_CheckedChanged);

			// 

			// label2

			// 

			this.label2.Location = new System.Drawing.Point(24, 128);

			this.label2.Size = new System.Drawing.Size(80, 24);

			this.label2.TabIndex = 21;

			this.label2.Text = "IP Address";

			// 

			// button_OK

			// 

			this.button_OK.Location = new System.Drawing.Point(120, 216);

			this.button_OK.TabIndex = 25;

			this.button_OK.Text = "确认";

			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);

			// 

			// FormServer

			// 

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);

			this.BackColor = System.Drawing.Color.GhostWhite;

			this.ClientSize = new System.Drawing.Size(384, 261);

			this.Controls.Add(this.label4);

			this.Controls.Add(this.textBox_Ip);

			this.Controls.Add(this.textBox_Port);

			this.Controls.Add(this.radioButton_Server);

			this.Controls.Add(this.radioButton_Local);

			this.Controls.Add(this.label2);

			this.Controls.Add(this.button_OK);

			

			this.Controls.Add(this.button_Cancel);

			

			this.MaximumSize = new System.Drawing.Size(392, 288);

			this.MinimumSize = new System.Drawing.Size(392, 288);

			this.Name = "FormServer";

			this.Text = "FormServer";

			

			// 

			// button_Cancel

			// 

			this.button_Cancel.Location = new System.Drawing.Point(232, 216);

			this.button_Cancel.Size = new System.Drawing.Size(64, 24);

			this.button_Cancel.TabIndex = 27;

			this.button_Cancel.Text = "取消";

			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);

		}

		#endregion







		/// <summary>
		/// Neither handler reads Checked, so each one sets the text box state whenever its own
		/// button's check changes, in either direction.
		/// </summary>
		private void radioButton_Local_CheckedChanged(object sender, EventArgs e)

		{

			this.textBox_Ip.Enabled = false;

			this.textBox_Port.Enabled = false;

		}



		private void radioButton_LocalArea_CheckedChanged(object sender, EventArgs e)

		{



		}



		private void radioButton_Server_CheckedChanged(object sender, EventArgs e)

		{

			this.textBox_Ip.Enabled = true;

			this.textBox_Port.Enabled = true;

		}



		/// <summary>
		/// The port is parsed before the server type is checked. With the remote server chosen,
		/// port text that is no number shows a message and keeps the form open.
		/// </summary>
		private void button_OK_Click(object sender, EventArgs e)

		{

			// The IP is copied before the port is checked, so it is already updated even when the
			// form stays open on a bad port.
			this.mServerIp = this.textBox_Ip.Text;

			if (!int.TryParse(this.textBox_Port.Text, out this.mServerPort) && this.radioButton_Server.Checked == true)

			{

				MessageBox.Show("请输入正确的端口号", "提示");

				return;

			}

			// For example, with local chosen and port text "abc", the check above passes, this
			// gives type 1, and mServerPort is 0.
			if( this.radioButton_Local.Checked == true ){

				this.mServerType = 1;

			} else if( this.radioButton_Server.Checked == true ){

				this.mServerType = 2;

			} else

			{

				MessageBox.Show("请先选择服务器类型", "提示");

				return;

			}

			

			

			this.Close();

		}



		protected override void Dispose( bool disposing )

		{

			if( disposing )

			{

				if (components != null) 

				{

					components.Dispose();

				}

			}

			base.Dispose( disposing );

		}



		private void button_Cancel_Click(object sender, EventArgs e)

		{

			this.Close();

		}

	}

}
