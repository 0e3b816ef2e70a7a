/*
 * A checkbox that paints itself as a white 30x30 square with a black outline and, when checked,
 * the groupSelect resource image inside it; AutoSize is held off so the size set in code stays.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Net.Sockets;

using BelbeZo;
using Newtonsoft.Json;

public class CustomCheckBox : CheckBox
{
	/// <summary>
	/// Both flags are read and cleared by panelGateway's CheckedChanged handler to decide how to
	/// treat the next change.
	/// </summary>
	public bool isCalledAfterUpdateComplete = false;
	public bool isNeedToIgnoreClickEvent = false;
    public CustomCheckBox()
    {
        this.Appearance = System.Windows.Forms.Appearance.Button;
        this.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        this.TextAlign = ContentAlignment.MiddleRight;
        this.FlatAppearance.BorderSize = 0;

        // Hide checkbox itself,to avoid overlap
        AutoSize = false;
        this.Height = 16;
    }

    public override bool AutoSize
    {
        get
        {
            return base.AutoSize;
        }
        set
        {
            //Force Off
            base.AutoSize = false;
        }
    }
    protected override void OnPaint(PaintEventArgs pevent)
    {
        // Clearing first wipes the default button rendering, so only the drawn square and tick
        // show.
        pevent.Graphics.Clear(this.BackColor);
        Point point = new Point(0, 1);
       
        Rectangle box = new Rectangle(point, new Size(30, 30));

        pevent.Graphics.FillRectangle(Brushes.White, box);

        if (Checked)
        {
            Point tickLocation = new Point(4, 4);
            pevent.Graphics.DrawImage(BelbeZo.Properties.Resources.groupSelect, tickLocation);
        }
 
        pevent.Graphics.DrawRectangle(Pens.Black, box);

    }
}
