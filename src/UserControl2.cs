/*
 * Shows one screening warning as six labels on a white, bordered panel: drug name, module, red
 * severity and SlCode on the top row, the warning below them and the grey abstract at the bottom.
 * Each string property reads and writes the Text of its own label directly, so the label is the
 * only place the value is kept.
 */
using System.Windows.Forms;

namespace PrideNex
{
    /// <summary>
    /// One screening warning as obsarixInfo lists it: drug name, module, severity, SlCode, warning
    /// and abstract, each shown in its own label.
    /// </summary>
    public class UserControl2 : UserControl
    {
        public UserControl2()
        {
            InitializeComponent();
        }

        #region 属性
        public string drugname
        {
            get { return lbDrugName.Text; }
            set { lbDrugName.Text = value; }
        }

        public string ModuleName
        {
            get { return lbModuleName.Text; }
            set { lbModuleName.Text = value; }
        }

        public string Severity
        {
            get { return lbSeverity.Text; }
            set { lbSeverity.Text = value; }
        }

        public string SlCode
        {
            get { return lbSlCode.Text; }
            set { lbSlCode.Text = value; }
        }

        public string Warning
        {
            get { return lbWarning.Text; }
            set { lbWarning.Text = value; }
        }

        public string Abstract
        {
            get { return lbAbstract.Text; }
            set { lbAbstract.Text = value; }
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        /// Layout is fixed rather than anchored. The top row sits at y 6 with labels at x 10, 320,
        /// 480 and 580, so the last one ends at 580 + 90 = 670. The two lower rows start at x 10
        /// and are 660 wide, also ending at 670, which leaves a 10-pixel margin on each side of the
        /// 680-wide control.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbDrugName = new System.Windows.Forms.Label();
            this.lbModuleName = new System.Windows.Forms.Label();
            this.lbSeverity = new System.Windows.Forms.Label();
            this.lbSlCode = new System.Windows.Forms.Label();
            this.lbWarning = new System.Windows.Forms.Label();
            this.lbAbstract = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lbDrugName
            // 
            this.lbDrugName.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Bold);
            this.lbDrugName.Location = new System.Drawing.Point(10, 6);
            this.lbDrugName.Name = "lbDrugName";
            this.lbDrugName.Size = new System.Drawing.Size(300, 20);
            // 
            // lbModuleName
            // 
            this.lbModuleName.Location = new System.Drawing.Point(320, 6);
            this.lbModuleName.Name = "lbModuleName";
            this.lbModuleName.Size = new System.Drawing.Size(150, 20);
            // 
            // lbSeverity
            // 
            this.lbSeverity.ForeColor = System.Drawing.Color.Red;
            this.lbSeverity.Location = new System.Drawing.Point(480, 6);
            this.lbSeverity.Name = "lbSeverity";
            this.lbSeverity.Size = new System.Drawing.Size(90, 20);
            // 
            // lbSlCode
            // 
            this.lbSlCode.Location = new System.Drawing.Point(580, 6);
            this.lbSlCode.Name = "lbSlCode";
            this.lbSlCode.Size = new System.Drawing.Size(90, 20);
            // 
            // lbWarning
            // 
            this.lbWarning.Location = new System.Drawing.Point(10, 30);
            this.lbWarning.Name = "lbWarning";
            this.lbWarning.Size = new System.Drawing.Size(660, 20);
            // 
            // lbAbstract
            // 
            this.lbAbstract.ForeColor = System.Drawing.Color.DimGray;
            this.lbAbstract.Location = new System.Drawing.Point(10, 54);
            this.lbAbstract.Name = "lbAbstract";
            this.lbAbstract.Size = new System.Drawing.Size(660, 20);
            // 
            // UserControl2
            // 
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.lbDrugName);
            this.Controls.Add(this.lbModuleName);
            this.Controls.Add(this.lbSeverity);
            this.Controls.Add(this.lbSlCode);
            this.Controls.Add(this.lbWarning);
            this.Controls.Add(this.lbAbstract);
            this.Name = "UserControl2";
            this.Size = new System.Drawing.Size(680, 80);
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Label lbDrugName;
        private System.Windows.Forms.Label lbModuleName;
        private System.Windows.Forms.Label lbSeverity;
        private System.Windows.Forms.Label lbSlCode;
        private System.Windows.Forms.Label lbWarning;
        private System.Windows.Forms.Label lbAbstract;
    }
}
