/*
 * Asks the doctor for a written reason in a multiline box. OK, or Enter through AcceptButton,
 * stores the trimmed text in value and closes with OK; Cancel or Escape closes with Cancel and
 * leaves value empty.
 */
using System;
using System.Windows.Forms;

namespace PrideNex
{
    /// <summary>
    /// Opened by obsarixInfo when the review server answers the 104 message with anything but
    /// "104|1". The doctor enters the value that goes back in the 105 message: OK returns it in
    /// value, and Cancel is the forced close that withdraws the orders.
    /// </summary>
    public class obsarixAutomatic : Form
    {
        /// <summary>
        /// Read by the caller after ShowDialog returns; it is set only by OK.
        /// </summary>
        public string value = string.Empty;

        public obsarixAutomatic()
        {
            InitializeComponent();
        }

        #region button
        private void btnOK_Click(object sender, EventArgs e)
        {
            // The text is trimmed, so a reply of nothing but spaces gives an empty value.
            value = txtValue.Text.Trim();
            DialogResult = DialogResult.OK;
        }
        #endregion

        #region InitializeComponent
        private void InitializeComponent()
        {
            this.lbtitle = new System.Windows.Forms.Label();
            this.txtValue = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbtitle
            // 
            this.lbtitle.AutoSize = true;
            this.lbtitle.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Bold);
            this.lbtitle.Location = new System.Drawing.Point(12, 12);
            this.lbtitle.Name = "lbtitle";
            this.lbtitle.Text = "药师要求说明用药理由，请填写：";
            // 
            // txtValue
            // 
            this.txtValue.Location = new System.Drawing.Point(12, 40);
            this.txtValue.Multiline = true;
            this.txtValue.Name = "txtValue";
            this.txtValue.Size = new System.Drawing.Size(400, 100);
            this.txtValue.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(226, 150);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(90, 28);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "确定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(322, 150);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 28);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消";
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // 
            // obsarixAutomatic
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(424, 190);
            this.Controls.Add(this.lbtitle);
            this.Controls.Add(this.txtValue);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "obsarixAutomatic";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "审方";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.Label lbtitle;
        private System.Windows.Forms.TextBox txtValue;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
