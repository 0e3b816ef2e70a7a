/*
 * A Panel whose window class adds the CS_DROPSHADOW style, so Windows draws a drop shadow beneath
 * it.
 */
using System.Windows.Forms;

namespace BelbeZo
{
    internal class PanelWithShadow : Panel
    {
        private const int CS_DROPSHADOW = 0x00020000;
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams parameters = base.CreateParams;
                parameters.ClassStyle |= CS_DROPSHADOW;
                return parameters;
            }
        }

    }
}
