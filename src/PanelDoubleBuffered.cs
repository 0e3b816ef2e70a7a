using System.Windows.Forms;

namespace BelbeZo
{
    /// <summary>
    /// Double-buffered panel used for the rows of the local IP chooser; selected marks the row
    /// the user clicked.
    /// </summary>
    public class PanelDoubleBuffered : Panel
    {
        public bool selected;

        public PanelDoubleBuffered()
        {
            DoubleBuffered = true;
        }
    }
}
