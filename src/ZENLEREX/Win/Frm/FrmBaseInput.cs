namespace ZENLEREX.Win.Frm
{
    using System;
    using System.Windows.Forms;
    using ZENLEREX.Win.Common;

    /// <summary>
    /// Base of the input forms: the header controls of a styles code from the layout file, printing
    /// and help.
    /// </summary>
    public class FrmBaseInput : Form
    {
        public bool StateExplain { get; set; }

        /// <summary>Builds the header controls of stylesCode, top pixels lower than the layout puts them.</summary>
        public void CommonlyInputInitialize(string stylesCode, int top)
        {
            CommonFunction.CreateInputControls(this, stylesCode, top);
        }

        public void PrintSetupOperation(string stylesCode)
        {
            throw new NotImplementedException();
        }

        public void PrintOperation(string stylesCode, Control grid)
        {
            throw new NotImplementedException();
        }

        public void PrintViewOperation(string stylesCode, Control grid)
        {
            throw new NotImplementedException();
        }
    }
}
