/*
 * Shows a fixed-size notice dialog: static labels carry the trial-limit text and contact lines,
 * and an OK button closes it. Nothing is returned to the caller.
 */
using System;

using System.Drawing;

using System.Windows.Forms;



namespace FamilyExplorer

{

	/// <summary>

	/// Summary description for FormNotice.

	/// </summary>

	public class FormNotice : System.Windows.Forms.Form

	{

		private Label label1;

		private Label label2;

		private Label label3;

		private Label label4;

		private Label label_AddressInfo;

		private GroupBox groupBox1;

		private CheckBox checkBox_Notice;

		private Button button_OK;



		/// <summary>

		/// Required designer variable.

		/// </summary>

		private System.ComponentModel.IContainer components;



		public FormNotice()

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

				// components is never created in InitializeComponent, so it stays null, and this
				// check keeps Dispose from throwing.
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

			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label_AddressInfo = new System.Windows.Forms.Label();

			this.button_OK = new System.Windows.Forms.Button();



			this.label1.Location = new System.Drawing.Point(24, 24);
			this.label1.Size = new System.Drawing.Size(400, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "本软件为试用版，仅能提供50个库族。如需解除此限制，则运行本软件时需要连接公司服务器。";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(24, 69);
			this.label2.Size = new System.Drawing.Size(272, 23);
			this.label2.TabIndex = 2;
			this.label2.Text = "Address:  1 Example Road,Example City,";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(24, 100);
			this.label3.Size = new System.Drawing.Size(272, 23);
			this.label3.TabIndex = 3;
			this.label3.Text = "        Example Prov.,P.R.China.";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(24, 137);
			this.label4.Size = new System.Drawing.Size(160, 23);
			this.label4.TabIndex = 6;
			this.label4.Text = "Phone: 000-00000000-000";
			// 
			// label_AddressInfo
			// 
			this.label_AddressInfo.Location = new System.Drawing.Point(24, 101);
			this.label_AddressInfo.Size = new System.Drawing.Size(272, 23);
			this.label_AddressInfo.TabIndex = 7;
			this.label_AddressInfo.Text = "如有疑问和购买意向，请联系实地软件。地址：示例大厦1层101";
			
			// 
			// button_OK
			// 
			this.button_OK.Location = new System.Drawing.Point(184, 152);
			this.button_OK.Size = new System.Drawing.Size(64, 24);
			this.button_OK.TabIndex = 8;
			this.button_OK.Text = "确认";
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// FormNotice
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
			this.BackColor = System.Drawing.Color.GhostWhite;
			this.ClientSize = new System.Drawing.Size(438, 183);
			
			this.Controls.Add(this.label_AddressInfo);

			this.Controls.Add(this.label1);

			this.Controls.Add(this.label2);

			this.Controls.Add(this.label3);

			this.Controls.Add(this.label4);

			this.Controls.Add(this.button_OK);

			this.MaximumSize = new System.Drawing.Size(446, 217);

			this.MinimumSize = new System.Drawing.Size(446, 217);

			this.Text = "FormNotice";

		}

		#endregion



		/// <summary>
		/// On a form shown with ShowDialog, Close only hides it and leaves disposal to the caller;
		/// on one shown with Show, it also disposes the form.
		/// </summary>
		private void button_OK_Click(object sender, EventArgs e)

		{

			this.Close();			

		}

		private void checkBox_Notice_CheckedChanged(object sender, EventArgs e)
		{
			
		}

	}

}
