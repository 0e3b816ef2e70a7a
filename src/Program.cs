/*
 * Starts the desktop application: on Windows NT it removes the Close command from the console
 * window's system menu, then sets up visual styles and text rendering and runs the Home form until
 * it closes. Exceptions raised on the form's thread go to a handler that prints them to the
 * console, while one escaping start-up or the message loop is logged through the shared Log
 * instance.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using BelbeZo.LogManager;
using BelbeZo.Models;
using System.Runtime.InteropServices;

namespace BelbeZo
{
    static class Program
    {
        [DllImport("user32.dll")]
        public static extern int DeleteMenu(IntPtr hMenu, int nPosition, int wFlags);
        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("kernel32.dll", ExactSpelling = true)]
        private static extern IntPtr GetConsoleWindow();

        /// <summary>
        /// With MF_BYCOMMAND (zero), DeleteMenu treats nPosition as a command identifier rather
        /// than a menu position, so SC_CLOSE selects the Close item.
        /// </summary>
        private const int MF_BYCOMMAND = 0x00000000;
        public const int SC_CLOSE = 0xF060;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT) // the console window calls exist on Windows only
                DeleteMenu(GetSystemMenu(GetConsoleWindow(), false), SC_CLOSE, MF_BYCOMMAND); //For console disable close button
                Application.EnableVisualStyles();
                // This must run before any window is created, so it stays ahead of
                // Application.Run.
                Application.SetCompatibleTextRenderingDefault(false);
                // An exception on the window's thread is reported and the window stays open.
                Application.ThreadException += Application_ThreadException;
                Application.Run(new Home());
            }
            catch (Exception ex)
            {
                // Only exceptions that escape start-up or Application.Run land here.
                SingletonBase<Log>.Instance.Logger.Error(ex.Message, ex);
            }
        }
        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            try
            {
                // The empty catch keeps a failing console write from throwing out of the handler.
                Console.WriteLine("Unhandled Exception caught Application_ThreadException ::: " + e.Exception.Message);
            }
            catch
            {
            }
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Console.WriteLine("Unhandled Exception caught CurrentDomain_UnhandledException ::: " + (e.ExceptionObject as Exception).Message);
            }
            catch
            {
            }
        }
    }
}
