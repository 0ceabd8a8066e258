namespace ZENLEREX.Win.Common
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>The client's message box: a modal window with an icon, the text and its buttons.</summary>
    public class MessageWindow : Form
    {
        /// <summary>
        /// Private, so only Show creates the window, and Show disposes it.
        /// </summary>
        private MessageWindow(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Only Question and Hand get their own icon; any other value shows Information. Error
            // and Stop equal Hand.
            Icon image = (icon == MessageBoxIcon.Question) ? SystemIcons.Question : ((icon == MessageBoxIcon.Hand) ? SystemIcons.Hand : SystemIcons.Information);
            Label message = new Label { Text = text, AutoSize = true, Location = new Point(60, 20) };
            this.Controls.Add(new PictureBox { Image = image.ToBitmap(), Location = new Point(16, 16), Size = new Size(32, 32) });
            this.Controls.Add(message);
            // The width is never below 260. The extra 90 in height leaves room for the button row,
            // 35 above the bottom.
            this.ClientSize = new Size(System.Math.Max(message.PreferredWidth + 80, 260), message.PreferredHeight + 90);
            // Only YesNo gives two buttons; every other value shows OK alone.
            DialogResult[] results = (buttons == MessageBoxButtons.YesNo) ? new DialogResult[] { DialogResult.Yes, DialogResult.No } : new DialogResult[] { DialogResult.OK };
            for (int i = 0; i < results.Length; i++)
            {
                // The buttons are right-aligned, 85 apart: with two, Yes starts at width - 170 and
                // No at width - 85.
                Button button = new Button { DialogResult = results[i], Location = new Point(this.ClientSize.Width - (85 * (results.Length - i)), this.ClientSize.Height - 35) };
                button.Text = (results[i] == DialogResult.Yes) ? "是" : ((results[i] == DialogResult.No) ? "否" : "确定");
                this.Controls.Add(button);
            }
            this.Text = caption;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            using (MessageWindow window = new MessageWindow(text, caption, buttons, icon))
            {
                return window.ShowDialog();
            }
        }
    }
}
