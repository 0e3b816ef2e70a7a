/*
 * Lets callers switch optimized double buffering on any control by reaching Control's non-public
 * SetStyle through reflection, because it cannot be called from outside.
 */
using System.Reflection;
using System.Windows.Forms;

namespace BelbeZo.Utils
{
    public static class ControlExtensions
    {
        // Enables double buffering of a specific control
        // eg: dataGridView1.DoubleBuffering(true);
        public static void DoubleBuffering(this Control control, bool enable)
        {
            var method = typeof(Control).GetMethod("SetStyle", BindingFlags.Instance | BindingFlags.NonPublic);
            method.Invoke(control, new object[] { ControlStyles.OptimizedDoubleBuffer, enable });
        }
    }
}
