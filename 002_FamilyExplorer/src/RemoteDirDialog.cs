/*
 * Dialog that confirms a remote folder through the web service client it is given. The folder path
 * comes from the constructor and is not changed here; the text box only supplies NewDirName. OK
 * asks the service to start on that path and closes with DialogResult.OK on success. Otherwise, or
 * when there is no client, it shows an error and stays open.
 */
using System;



using System.Drawing;






using System.Windows.Forms;





namespace FamilyExplorer

{
	/// <summary>

	/// Summary description for RemoteDirDialog.

	/// </summary>

	public class RemoteDirDialog : System.Windows.Forms.Form

	{

		private RemoteFamilyService.WebService mHelper;

		private string mCurRemoteDir;//全路径 



		/// <summary>

		/// Required designer variable.

		/// </summary>

		private System.ComponentModel.IContainer components;



		private System.Windows.Forms.TextBox textBox_NewName;

		private System.Windows.Forms.Button button_OK;

		private System.Windows.Forms.Button button_Cancel;

		private System.Windows.Forms.ErrorProvider errorProvider1;



		/// <summary>
		/// client may be null, in which case OK refuses to proceed.
		/// </summary>
		public RemoteDirDialog(RemoteFamilyService.WebService client, string rootPath)

		{

			//

			// Required for Windows Form Designer support

			//

			InitializeComponent();



			this.mHelper = client;

			this.mCurRemoteDir = rootPath;



		}



		private void textBox_NewName_TextChanged(object sender, EventArgs e)

		{



		}



		public string DirName

		{

			get

			{

				return mCurRemoteDir;

			}

		}



		private void button_OK_Click(object sender, EventArgs e)

		{

			if( mHelper == null )

			{

				// With no client, an empty name is filled with a default before the error is
				// shown, so NewDirName is not empty afterwards.
				if( textBox_NewName.Text == "" )

					textBox_NewName.Text = "默认样板";



				errorProvider1.SetError(textBox_NewName, "需要连接局域网，请先用查看模式连接服务器");

				return;



			}



			// Only the path from the constructor is sent; textBox_NewName plays no part in this
			// call.
			if( mHelper.StartDir( mCurRemoteDir ))

			{

				this.DialogResult = System.Windows.Forms.DialogResult.OK ;

				return;

			}

			else

			{

				errorProvider1.SetError( this.textBox_NewName, "请先选择文件夹" );

				return;

			}

		}



		public string NewDirName

		{

			get

			{

				return textBox_NewName.Text;

			}

		}



		#region Windows Form Designer generated code

		/// <summary>

		/// Required method for Designer support - do not modify

		/// the contents of this method with the code editor.

		/// </summary>

		private void InitializeComponent()

		{

			this.components = new System.ComponentModel.Container();

			this.textBox_NewName = new System.Windows.Forms.TextBox();

			

			this.button_OK = new System.Windows.Forms.Button();

			this.button_Cancel = new System.Windows.Forms.Button();

			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);



			// 

			// textBox_NewName

			// 

			this.textBox_NewName.Location = new System.Drawing.Point(112, 248);

			this.textBox_NewName.Size = new System.Drawing.Size(200, 21);

			this.textBox_NewName.TabIndex = 7;

			this.textBox_NewName.Text = "";

			this.textBox_NewName.TextChanged += new System.EventHandler(this.textBox_NewName_TextChanged);

			



			// 

			// button_OK

			// 

			this.button_OK.Location = new System.Drawing.Point(128, 280);

			this.button_OK.Size = new System.Drawing.Size(64, 24);

			this.button_OK.TabIndex = 13;

			this.button_OK.Text = "确认";

			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);

			// 

			// button_Cancel

			// 

			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;

			this.button_Cancel.Location = new System.Drawing.Point(248, 280);

			this.button_Cancel.Size = new System.Drawing.Size(64, 24);

			this.button_Cancel.TabIndex = 14;

			this.button_Cancel.Text = "取消";

			// 

			// errorProvider1

			// 

			this.errorProvider1.ContainerControl = this;

			// 

			// RemoteDirDialog

			// 

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);

			this.BackColor = System.Drawing.Color.GhostWhite;

			this.ClientSize = new System.Drawing.Size(432, 315);

			this.Controls.Add(this.textBox_NewName);

			this.Controls.Add(this.button_OK);

			this.Controls.Add(this.button_Cancel);

			this.Name = "RemoteDirDialog";

			this.Text = "请选择待查看库族所在文件夹";

		}

		#endregion



		protected override void Dispose( bool disposing )

		{

			if( disposing )

			{

				if(components != null)

				{

					components.Dispose();

				}

			}

			base.Dispose( disposing );

		}

	}

}
