namespace ZENLEREX.Client.Cwzz
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using ZENLEREX.Win.Frm;
    using ZENLEREX.Win.Common;
    using ZENLEREX.Win.UserControl.InputText;

    /// <summary>
    /// Dialog for entering cash book list filter criteria; the input control layout is looked up by
    /// the InputControlsStylesCode set in InitializeComponent.
    /// </summary>
    public class Cwzz_CashBookListEditQc : FrmQueryConditionInput
    {
        private Container components = null;

        public Cwzz_CashBookListEditQc()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.OkButton.Name = "OkButton";
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            this.CancelOperationButton.Name = "CancelOperationButton";
            this.CancelOperationButton.Click += new System.EventHandler(this.CancelOperationButton_Click);
            this.DefaultButton.Name = "DefaultButton";
            this.DefaultButton.Click += new System.EventHandler(this.DefaultButton_Click);
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            base.ClientSize = new Size(346, 229);
            base.InputControlsStylesCode = "Cwzz_CashBookListEditQc";
            base.Name = "Cwzz_CashBookListEditQc";
            base.StateExplain = false;
            this.Text = "查询条件";
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // The dialog closes only when the query condition string is built; on false it stays
            // open so the user can correct the inputs. The journal form reads the year from
            // characters 0-3 of 会计期间 and the period from characters 5-6.
            string KjYearPeriod = CommonFunction.FindControl(this, "KjYearPeriod").Text.Trim();
            if ((KjYearPeriod != "") && !Regex.IsMatch(KjYearPeriod, "^[0-9]{4}.[0-9]{2}$"))
            {
                MessageWindow.Show("会计期间格式不正确，应如2026-12！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else if (base.CreateQueryConditionString())
            {
                base.Close();
            }
        }

        /// <summary>
        /// Closes the dialog without a query condition, so the form keeps what it had.
        /// </summary>
        private void CancelOperationButton_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        private void DefaultButton_Click(object sender, EventArgs e)
        {
            base.InputControlResume();
        }
    }
}
