/*
 * Shows the pharmacist's reason and collects the doctor's answer. Load reads value, so the caller
 * must fill it before showing the form. Both OK buttons build value103 from a code and the trimmed
 * answer, while Cancel closes with value103 still empty.
 */
using System;
using System.Windows.Forms;

namespace PrideNex
{
    /// <summary>
    /// Opened by obsarixInfo when the pharmacist disagrees ("102|0|..."). value holds that reply,
    /// and the text after its second '|' is shown. With OK, value103 holds the doctor's answer:
    /// "103|1|" and the text goes back to the pharmacist, and "103|0|" and the text lets the orders
    /// pass at once. Cancel withdraws the orders.
    /// </summary>
    public class obsarixDisagree : Form
    {
        public string value = string.Empty;
        public string value103 = string.Empty;

        public obsarixDisagree()
        {
            InitializeComponent();
        }

        #region obsarixDisagree_Load
        private void obsarixDisagree_Load(object sender, EventArgs e)
        {
            // The reply is split into at most three parts, so any '|' inside the reason stays in
            // it. For example, "102|0|剂量过大$" loses its trailing '$' and gives 102, 0 and 剂量过大. A
            // reply with fewer than two '|' is shown whole.
            string[] val = value.TrimEnd('$').Split(new char[] { '|' }, 3);
            txtReply.Text = val.Length > 2 ? val[2] : value;
        }
        #endregion

        #region button
        private void btnAppeal_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the modal form with OK, and the caller tells appeal from
            // sign-off only by the code after "103|".
            value103 = "103|1|" + txtAnswer.Text.Trim();
            DialogResult = DialogResult.OK;
        }

        private void btnSign_Click(object sender, EventArgs e)
        {
            value103 = "103|0|" + txtAnswer.Text.Trim();
            DialogResult = DialogResult.OK;
        }
        #endregion

        #region InitializeComponent
        private void InitializeComponent()
        {
            this.lbReply = new System.Windows.Forms.Label();
            this.txtReply = new System.Windows.Forms.TextBox();
            this.lbAnswer = new System.Windows.Forms.Label();
            this.txtAnswer = new System.Windows.Forms.TextBox();
            this.btnAppeal = new System.Windows.Forms.Button();
            this.btnSign = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbReply
            // 
            this.lbReply.AutoSize = true;
            this.lbReply.Location = new System.Drawing.Point(12, 12);
            this.lbReply.Name = "lbReply";
            this.lbReply.Text = "药师意见：";
            // 
            // txtReply
            // 
            this.txtReply.Location = new System.Drawing.Point(12, 32);
            this.txtReply.Multiline = true;
            this.txtReply.Name = "txtReply";
            this.txtReply.ReadOnly = true;
            this.txtReply.Size = new System.Drawing.Size(460, 80);
            // 
            // lbAnswer
            // 
            this.lbAnswer.AutoSize = true;
            this.lbAnswer.Location = new System.Drawing.Point(12, 122);
            this.lbAnswer.Name = "lbAnswer";
            this.lbAnswer.Text = "医生说明：";
            // 
            // txtAnswer
            // 
            this.txtAnswer.Location = new System.Drawing.Point(12, 142);
            this.txtAnswer.Multiline = true;
            this.txtAnswer.Name = "txtAnswer";
            this.txtAnswer.Size = new System.Drawing.Size(460, 80);
            this.txtAnswer.TabIndex = 0;
            // 
            // btnAppeal
            // 
            this.btnAppeal.Location = new System.Drawing.Point(132, 232);
            this.btnAppeal.Name = "btnAppeal";
            this.btnAppeal.Size = new System.Drawing.Size(110, 28);
            this.btnAppeal.TabIndex = 1;
            this.btnAppeal.Text = "提交药师";
            this.btnAppeal.Click += new System.EventHandler(this.btnAppeal_Click);
            // 
            // btnSign
            // 
            this.btnSign.Location = new System.Drawing.Point(247, 232);
            this.btnSign.Name = "btnSign";
            this.btnSign.Size = new System.Drawing.Size(110, 28);
            this.btnSign.TabIndex = 2;
            this.btnSign.Text = "双签通过";
            this.btnSign.Click += new System.EventHandler(this.btnSign_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(362, 232);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(110, 28);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "返回修改";
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // 
            // obsarixDisagree
            // 
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(484, 272);
            this.Controls.Add(this.lbReply);
            this.Controls.Add(this.txtReply);
            this.Controls.Add(this.lbAnswer);
            this.Controls.Add(this.txtAnswer);
            this.Controls.Add(this.btnAppeal);
            this.Controls.Add(this.btnSign);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "obsarixDisagree";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "药师审核意见";
            this.Load += new System.EventHandler(this.obsarixDisagree_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.Label lbReply;
        private System.Windows.Forms.TextBox txtReply;
        private System.Windows.Forms.Label lbAnswer;
        private System.Windows.Forms.TextBox txtAnswer;
        private System.Windows.Forms.Button btnAppeal;
        private System.Windows.Forms.Button btnSign;
        private System.Windows.Forms.Button btnCancel;
    }
}
