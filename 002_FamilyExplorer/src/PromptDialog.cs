/*
 * Modal prompt for one search keyword. Through AcceptButton and CancelButton, Enter triggers OK
 * and Esc triggers Cancel; each sets DialogResult, which closes a form shown with ShowDialog, and
 * the caller then reads KeyWords. Validation runs only as the text changes and only marks the box
 * with an error icon.
 */
using System;

using System.Drawing;

using System.Windows.Forms;



namespace FamilyExplorer

{

	/// <summary>

	/// Summary description for Prompt.

	/// </summary>

	public class PromptDialog : System.Windows.Forms.Form

	{

		/// <summary>

		/// Required designer variable.

		/// </summary>

		private System.ComponentModel.IContainer components;

		

		private System.Windows.Forms.Button button_OK;

		private System.Windows.Forms.Button button_Cancel;

		private System.Windows.Forms.TextBox textBox_keyWords;

		private System.Windows.Forms.ErrorProvider errorProvider1;



		/// <summary>

		/// 返回用户输入的关键字。

		/// </summary>

		public string KeyWords

		{

			get

			{

				return this.textBox_keyWords.Text;

			}

		}



		public PromptDialog()

		{

			//

			// Required for Windows Form Designer support

			//

			InitializeComponent();

		}



		/// <summary>

		/// Clean up any resources being used.

		/// </summary>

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



		#region Windows Form Designer generated code

		/// <summary>

		/// Required method for Designer support - do not modify

		/// the contents of this method with the code editor.

		/// </summary>

		private void InitializeComponent()

		{

			this.components = new System.ComponentModel.Container();

			this.button_OK = new System.Windows.Forms.Button();

			this.button_Cancel = new System.Windows.Forms.Button();

			this.textBox_keyWords = new System.Windows.Forms.TextBox();

			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);

			

			// 

			// button_OK

			// 

			this.button_OK.Location = new System.Drawing.Point(88, 88);

			this.button_OK.Name = "button_OK";

			this.button_OK.TabIndex = 4;

			this.button_OK.Text = "确定";

			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);

			// 

			// button_Cancel

			// 

			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;

			this.button_Cancel.Location = new System.Drawing.Point(216, 88);

			this.button_Cancel.Name = "button_Cancel";

			this.button_Cancel.TabIndex = 5;

			this.button_Cancel.Text = "取消";

			// 

			// textBox_keyWords

			// 

			this.textBox_keyWords.Location = new System.Drawing.Point(88, 32);

			this.textBox_keyWords.Name = "textBox_keyWords";

			this.textBox_keyWords.Size = new System.Drawing.Size(200, 21);

			this.textBox_keyWords.TabIndex = 3;

			this.textBox_keyWords.Text = "";

			this.textBox_keyWords.TextChanged += new System.EventHandler(this.textBox_keyWords_TextChanged);

			// 

			// errorProvider1

			// 

			this.errorProvider1.ContainerControl = this;

			// 

			// PromptDialog

			// 

			this.AcceptButton = this.button_OK;

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);

			this.CancelButton = this.button_Cancel;

			this.ClientSize = new System.Drawing.Size(330, 123);

			this.Controls.Add(this.button_OK);

			this.Controls.Add(this.button_Cancel);

			this.Controls.Add(this.textBox_keyWords);

			this.Name = "PromptDialog";

			this.Text = "请输入搜索项";

			this.TopMost = true;

			this.ResumeLayout(false);



		}

		#endregion



		private void button_OK_Click(object sender, EventArgs e)

		{

            // OK does not call CheckValidity, so an empty keyword can still come back with
            // DialogResult.OK.
            this.DialogResult =  System.Windows.Forms.DialogResult.OK;

		}



		/// <summary>
		/// Returns false and shows the error only for exactly empty text; whitespace such as " "
		/// counts as valid. Passing "" to SetError removes the icon.
		/// </summary>
		private bool CheckValidity()

		{

			string userInput = this.textBox_keyWords.Text;

			if( userInput == "" )

			{

				this.errorProvider1.SetError(this.textBox_keyWords, "搜索关键词不能是空!");

				return false;

			}

			else

			{

				this.errorProvider1.SetError(this.textBox_keyWords, "");

				return true;

			}

		}



		/// <summary>
		/// The return value is ignored, and the icon first appears only after an edit, for example
		/// typing a letter and deleting it.
		/// </summary>
		private void textBox_keyWords_TextChanged(object sender, EventArgs e)

		{

			CheckValidity();

		}



	}

}
