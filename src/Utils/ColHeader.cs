/*
 * Wraps a WinForms ColumnHeader built from a caption, a text alignment and a pixel width, for list
 * view columns.
 */
using System.Windows.Forms;

namespace BelbeZo.Utils
{
  public class ColHeader
  {
    public ColumnHeader cHeader { get; set; }
    
    public ColHeader(string _title, HorizontalAlignment hAlign, int _width)
    {
        cHeader = new System.Windows.Forms.ColumnHeader();
        cHeader.Text = _title;
        cHeader.TextAlign = hAlign;
        cHeader.Width = _width;
    }
  }
}
