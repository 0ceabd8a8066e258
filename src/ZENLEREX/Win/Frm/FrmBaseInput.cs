namespace ZENLEREX.Win.Frm
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using ZENLEREX.Win.Common;

    /// <summary>
    /// Base of the input forms: the header controls of a styles code from the layout file, printing
    /// of the title, header and grid, and help on F1.
    /// </summary>
    public class FrmBaseInput : Form
    {
        private readonly PrintDocument printDocument = new PrintDocument();
        private DataRow[] inputStyles = new DataRow[0];
        private DataGridView printGrid;
        private int printRow;

        public FrmBaseInput()
        {
            this.KeyPreview = true;
            this.printDocument.BeginPrint += (sender, e) => this.printRow = 0;
            this.printDocument.PrintPage += new PrintPageEventHandler(this.PrintPage);
        }

        public bool StateExplain { get; set; }

        /// <summary>Builds the header controls of stylesCode, top pixels lower than the layout puts them.</summary>
        public void CommonlyInputInitialize(string stylesCode, int top)
        {
            this.inputStyles = CommonFunction.CreateInputControls(this, stylesCode, top);
        }

        /// <summary>The page settings of the form's document, used by Print and Print preview.</summary>
        public void PrintSetupOperation(string stylesCode)
        {
            using (PageSetupDialog dialog = new PageSetupDialog { Document = this.Document(stylesCode, null) })
            {
                dialog.ShowDialog(this);
            }
        }

        /// <summary>Prints the title, the header and the grid on the default printer.</summary>
        public void PrintOperation(string stylesCode, Control grid)
        {
            this.Document(stylesCode, grid).Print();
        }

        public void PrintViewOperation(string stylesCode, Control grid)
        {
            using (PrintPreviewDialog dialog = new PrintPreviewDialog { Document = this.Document(stylesCode, grid) })
            {
                dialog.ShowDialog(this);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                // The help lists the toolbar's buttons with what they do.
                StringBuilder help = new StringBuilder(this.Text + "\n\n");
                foreach (ToolBarButton button in ((ToolBar)CommonFunction.FindControl(this, "toolBarBase")).Buttons)
                {
                    if (button.Style != ToolBarButtonStyle.Separator)
                    {
                        help.AppendLine(button.Text + "：" + button.ToolTipText);
                    }
                }
                MessageWindow.Show(help.ToString(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        private PrintDocument Document(string stylesCode, Control grid)
        {
            this.printDocument.DocumentName = stylesCode;
            this.printGrid = (DataGridView)grid;
            return this.printDocument;
        }

        /// <summary>A page: the title, the header's captions and values, then the grid's visible columns and the rows that fit.</summary>
        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;
            // Mono's printer graphics places text in points, where the page's bounds are in hundredths of an inch.
            float scale = ((Type.GetType("Mono.Runtime") != null) && !this.printDocument.PrintController.IsPreview) ? 0.72f : 1f;
            float left = e.MarginBounds.Left * scale;
            float y = e.MarginBounds.Top * scale;
            float lineHeight = this.Font.GetHeight(g) * 1.6f;
            using (Font title = new Font(this.Font.FontFamily, 16, FontStyle.Bold))
            {
                g.DrawString(this.Text, title, Brushes.Black, left, y);
                y += title.GetHeight(g) * 2;
            }
            float x = left;
            foreach (DataRow style in this.inputStyles)
            {
                string text = style["Caption"] + "：" + CommonFunction.FindControl(this, style["ControlName"].ToString()).Text;
                float width = g.MeasureString(text, this.Font).Width + 20;
                if (x + width > e.MarginBounds.Right * scale)
                {
                    x = left;
                    y += lineHeight;
                }
                g.DrawString(text, this.Font, Brushes.Black, x, y);
                x += width;
            }
            y += lineHeight * 2;
            DataGridViewColumn[] columns = this.printGrid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).ToArray();
            Action<string[]> printLine = texts =>
            {
                x = left;
                for (int i = 0; i < columns.Length; i++)
                {
                    g.DrawString(texts[i], this.Font, Brushes.Black, x, y);
                    x += columns[i].Width * scale;
                }
                y += lineHeight;
            };
            printLine(columns.Select(c => c.HeaderText).ToArray());
            while ((this.printRow < this.printGrid.Rows.Count) && (y + lineHeight <= e.MarginBounds.Bottom * scale))
            {
                DataGridViewRow row = this.printGrid.Rows[this.printRow++];
                printLine(columns.Select(c => Convert.ToString(row.Cells[c.Index].Value)).ToArray());
            }
            e.HasMorePages = this.printRow < this.printGrid.Rows.Count;
        }
    }
}
