namespace ZENLEREX.Win.UserControl
{
    using System.Windows.Forms;

    /// <summary>A label that shows a value, framed like an input.</summary>
    public class HLabel : Label
    {
        public HLabel()
        {
            this.BorderStyle = BorderStyle.Fixed3D;
            this.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        }
    }
}
