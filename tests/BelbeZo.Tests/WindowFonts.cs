using System.IO;
using System.Windows.Forms;

namespace BelbeZo.Tests
{
    /// <summary>
    /// The windows load their Karla fonts from Application.StartupPath, which under dotnet test is the
    /// test host's folder, not the build output; the build's copies are put there once.
    /// </summary>
    internal static class WindowFonts
    {
        public static void Install()
        {
            string from = System.AppDomain.CurrentDomain.BaseDirectory;
            foreach (string name in new[] { "Karla_Regular.ttf", "Karla_Bold.ttf", "Karla_Italic.ttf" })
            {
                string to = Path.Combine(Application.StartupPath, name);
                if (!File.Exists(to))
                    File.Copy(Path.Combine(from, name), to);
            }
        }
    }
}
