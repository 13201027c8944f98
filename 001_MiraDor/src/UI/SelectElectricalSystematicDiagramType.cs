/*
 * The caller shows this form modally and reads isVerticalType only after it returns
 * DialogResult.OK; Vertical starts checked, so a plain OK gives true.
 */
using System;
using System.Windows.Forms;

namespace MiraDor.UI
{
    /// <summary>
    /// Asks for the layout of the power-supply diagram. OK closes with DialogResult.OK and sets
    /// isVerticalType from the choice; Cancel closes with DialogResult.Cancel.
    /// </summary>
    public class SelectElectricalSystematicDiagramType : System.Windows.Forms.Form
    {
        /// <summary>
        /// Only the OK click sets this, so after Cancel, Escape or closing the window it keeps its
        /// default, false.
        /// </summary>
        public bool isVerticalType;

        private System.Windows.Forms.RadioButton radioButton_Vertical;
        private System.Windows.Forms.RadioButton radioButton_Horizontal;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_Cancel;

        public SelectElectricalSystematicDiagramType()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.radioButton_Vertical = new System.Windows.Forms.RadioButton();
            this.radioButton_Horizontal = new System.Windows.Forms.RadioButton();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            // 
            // radioButton_Vertical
            // 
            this.radioButton_Vertical.Checked = true;
            this.radioButton_Vertical.Location = new System.Drawing.Point(24, 16);
            this.radioButton_Vertical.Name = "radioButton_Vertical";
            this.radioButton_Vertical.Size = new System.Drawing.Size(160, 24);
            this.radioButton_Vertical.Text = "竖向系统图";
            // 
            // radioButton_Horizontal
            // 
            this.radioButton_Horizontal.Location = new System.Drawing.Point(24, 48);
            this.radioButton_Horizontal.Name = "radioButton_Horizontal";
            this.radioButton_Horizontal.Size = new System.Drawing.Size(160, 24);
            this.radioButton_Horizontal.Text = "横向系统图";
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(24, 88);
            this.button_OK.Name = "button_OK";
            this.button_OK.Text = "确定";
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Cancel.Location = new System.Drawing.Point(112, 88);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Text = "取消";
            // 
            // SelectElectricalSystematicDiagramType
            // 
            this.AcceptButton = this.button_OK;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new System.Drawing.Size(216, 128);
            this.Controls.Add(this.radioButton_Vertical);
            this.Controls.Add(this.radioButton_Horizontal);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.Name = "SelectElectricalSystematicDiagramType";
            this.Text = "选择系统图类型";
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            // Enter also gets here, since button_OK is the AcceptButton; Horizontal checked gives
            // false.
            this.isVerticalType = this.radioButton_Vertical.Checked;
        }
    }
}
