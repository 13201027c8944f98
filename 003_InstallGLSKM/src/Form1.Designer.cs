namespace InstallGLSKM
{
    partial class Form1
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.button_Install = new System.Windows.Forms.Button();
            this.button_UnInstall = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // button_Install
            // 
            this.button_Install.Location = new System.Drawing.Point(19, 65);
            this.button_Install.Name = "button_Install";
            this.button_Install.Size = new System.Drawing.Size(110, 29);
            this.button_Install.TabIndex = 0;
            this.button_Install.Text = "安装";
            this.button_Install.UseVisualStyleBackColor = true;
            this.button_Install.Click += new System.EventHandler(this.button_Install_Click);
            // 
            // button_UnInstall
            // 
            this.button_UnInstall.Location = new System.Drawing.Point(162, 65);
            this.button_UnInstall.Name = "button_UnInstall";
            this.button_UnInstall.Size = new System.Drawing.Size(110, 29);
            this.button_UnInstall.TabIndex = 0;
            this.button_UnInstall.Text = "卸载";
            this.button_UnInstall.UseVisualStyleBackColor = true;
            this.button_UnInstall.Click += new System.EventHandler(this.button_UnInstall_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 169);
            this.Controls.Add(this.button_UnInstall);
            this.Controls.Add(this.button_Install);
            this.Name = "Form1";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button button_Install;
        private System.Windows.Forms.Button button_UnInstall;

        public int Action
        {
            get { return this.action; }
            set { this.action = value; }
        }
        private int action;
    }
}
