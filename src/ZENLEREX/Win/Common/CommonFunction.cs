namespace ZENLEREX.Win.Common
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using ZENLEREX.Win.UserControl;
    using ZENLEREX.Win.UserControl.InputText;

    public static class CommonFunction
    {
        /// <summary>Width of the caption label in front of an input control.</summary>
        private const int CaptionWidth = 66;

        /// <summary>The control of that name among parent's controls at any depth; null when none.</summary>
        public static Control FindControl(Control parent, string name)
        {
            Control[] found = parent.Controls.Find(name, true);
            return (found.Length == 0) ? null : found[0];
        }

        /// <summary>
        /// Builds on parent the input controls of a styles code from the layout file
        /// InputControlsStyles.xml beside the program: for each of its rows a caption label and the
        /// control named ControlName, top pixels lower than the row's Top. Returns those rows.
        /// </summary>
        public static DataRow[] CreateInputControls(Control parent, string stylesCode, int top)
        {
            DataSet styles = new DataSet();
            styles.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InputControlsStyles.xml"));
            DataRow[] rows = styles.Tables[0].Rows.Cast<DataRow>().Where(r => r["StylesCode"].ToString() == stylesCode).ToArray();
            foreach (DataRow style in rows)
            {
                int left = int.Parse(style["Left"].ToString());
                int y = top + int.Parse(style["Top"].ToString());
                if (style["Caption"].ToString() != "")
                {
                    parent.Controls.Add(new Label { Text = style["Caption"].ToString(), AutoSize = true, Location = new Point(left, y + 3) });
                    left += CaptionWidth;
                }
                Control input = (style["ControlType"].ToString() == "HLabel") ? (Control)new HLabel() : new MyInputText();
                input.Name = style["ControlName"].ToString();
                input.Text = style["DefaultValue"].ToString();
                input.SetBounds(left, y, int.Parse(style["Width"].ToString()), 20);
                parent.Controls.Add(input);
            }
            return rows;
        }
    }
}
