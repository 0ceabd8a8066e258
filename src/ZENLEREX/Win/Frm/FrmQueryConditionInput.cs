namespace ZENLEREX.Win.Frm
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using ZENLEREX.Win.Common;

    /// <summary>
    /// Base of the query condition dialogs: the inputs of InputControlsStylesCode from the layout
    /// file, and OK, Default and Cancel along the bottom.
    /// </summary>
    public class FrmQueryConditionInput : Form
    {
        protected Button OkButton = new Button { Text = "确定" };
        protected Button DefaultButton = new Button { Text = "默认" };
        protected Button CancelOperationButton = new Button { Text = "取消" };
        private DataRow[] inputStyles;

        public FrmQueryConditionInput()
        {
            this.Controls.AddRange(new Control[] { this.OkButton, this.DefaultButton, this.CancelOperationButton });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
        }

        public string InputControlsStylesCode { get; set; }

        public bool StateExplain { get; set; }

        /// <summary>
        /// Null until OK succeeds; then table "QueryCondition" with a row (Name, Value) per input.
        /// </summary>
        public DataSet QueryCondition { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            this.inputStyles = CommonFunction.CreateInputControls(this, this.InputControlsStylesCode, 0);
            Button[] buttons = new Button[] { this.OkButton, this.DefaultButton, this.CancelOperationButton };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Location = new Point(this.ClientSize.Width - (85 * (buttons.Length - i)), this.ClientSize.Height - 35);
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// Builds QueryCondition from the inputs; a required input left empty gives a message naming
        /// it, and false.
        /// </summary>
        public bool CreateQueryConditionString()
        {
            DataSet condition = new DataSet("QueryCondition");
            DataTable table = condition.Tables.Add("QueryCondition");
            table.Columns.Add("Name");
            table.Columns.Add("Value");
            foreach (DataRow style in this.inputStyles)
            {
                string value = CommonFunction.FindControl(this, style["ControlName"].ToString()).Text.Trim();
                if ((value == "") && (style["Required"].ToString() == "1"))
                {
                    MessageWindow.Show(style["Caption"] + "不能为空！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
                table.Rows.Add(style["ControlName"], value);
            }
            this.QueryCondition = condition;
            return true;
        }

        /// <summary>Puts every input back to its default from the layout file.</summary>
        public void InputControlResume()
        {
            foreach (DataRow style in this.inputStyles)
            {
                CommonFunction.FindControl(this, style["ControlName"].ToString()).Text = style["DefaultValue"].ToString();
            }
        }
    }
}
