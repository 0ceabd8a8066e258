namespace ZENLEREX.Win.UserControl.InputText
{
    using System.Windows.Forms;

    /// <summary>A text input.</summary>
    public class MyInputText : TextBox
    {
        /// <summary>
        /// Another name for Text; setting either one sets both.
        /// </summary>
        public string TextBoxText
        {
            get { return this.Text; }
            set { this.Text = value; }
        }
    }
}
