using System;
using System.Windows.Forms;

namespace BelbeZo
{
    /// <summary>
    /// Each helper returns a default without running function when the control is disposed or
    /// disposing: nothing, false, 0 or null, so callers must treat these as possible results.
    /// </summary>
    public class ThreadSafeFormControlHelper
    {
        //Delegate for a parameterless function that returns void type
        private delegate void UniversalVoidDelegate();
        //Delegate for a parameterless function that returns bool type        
        private delegate bool UniversalBoolDelegate();
        //Delegate for a parameterless function that returns int type
        private delegate int UniversalIntDelegate();
        //Delegate for a parameterless function that returns an array of Control type
        private delegate Control[] UniversalListViewItemDelegate();

        /// <summary>
        /// These public delegates are the shapes callers pass in; the private ones above wrap the
        /// recursive call for Invoke.
        /// </summary>
        public delegate bool MyBoolAction();
        public delegate int MyIntAction();
        public delegate Control[] MyListViewItemAction();

        //This function invokes any function that returns void on the control itself with null parameters
        public static void ControlInvoke(Control control, Action function)
        {
            //If the control for which we want to execute function is destroyed then simply return
            //We cannot perform any task on it
            if (control.IsDisposed || control.Disposing) return;
            // The delegate re-enters this method on the owning thread, so the disposal check runs
            // again there before function executes.
            if (control.InvokeRequired)
            {
                //Invokes the function on the UI thread on which the control is sitting
                control.Invoke(new UniversalVoidDelegate(delegate { ControlInvoke(control, function); }));
            }
            else
            {
                //Simply execute function if Invoke is not required
                function();
            }
        }

        //This function invokes any function that returns bool on the control itself with null parameters
        public static bool ControlInvokeWithBoolReturn(Control control, MyBoolAction function)
        {
            //If the control for which we want to execute function is destroyed then simply return false
            //We cannot perform any task on it
            if (control.IsDisposed || control.Disposing) return false;
            // Invoke returns object, so the unboxing cast relies on the re-entered call always
            // producing a bool, which it does, including the false for a disposed control.
            if (control.InvokeRequired)
            {
                //Invokes the function on the UI thread on which the control is sitting
                return (bool)control.Invoke(new UniversalBoolDelegate(delegate { return ControlInvokeWithBoolReturn(control, function); }));
            }

            //Simply execute function if Invoke is not required
            return function();
        }

        //This function invokes any function that returns integer on the control itself with null parameters
        public static int ControlInvokeWithIntReturn(Control control, MyIntAction function)
        {
            //If the control for which we want to execute function is destroyed then simply return 0
            //We cannot perform any task on it
            if (control.IsDisposed || control.Disposing) return 0;
            // A NullReferenceException from Invoke is logged and thrown on to the caller, so
            // function is not run a second time on this calling thread.
            if (control.InvokeRequired)
            {
                try
                {
                    //Invokes the function on the UI thread on which the control is sitting
                    return (int)control.Invoke(new UniversalIntDelegate(delegate { return ControlInvokeWithIntReturn(control, function); }));
                }
                catch (NullReferenceException ex)
                {
                    Console.WriteLine("NullReferenceException EXCEPTION THROWN " + ex.ToString());
                    throw;
                }
            }

            //Simply execute function if Invoke is not required
            return function();
        }

        //This function invokes any function that returns Control[] on the control itself with null parameters
        public static Control[] ControlInvokeWithListViewItemReturn(Control control, MyListViewItemAction function)
        {
            //If the control for which we want to execute function is destroyed then simply return null
            //We cannot perform any task on it
            if (control.IsDisposed || control.Disposing) return null;
            // A NullReferenceException from Invoke is logged and thrown on to the caller, so
            // function is not run a second time on this calling thread.
            if (control.InvokeRequired)
            {
                try
                {
                    //Invokes the function on the UI thread on which the control is sitting
                    return (Control[])control.Invoke(new UniversalListViewItemDelegate(delegate { return ControlInvokeWithListViewItemReturn(control, function); }));
                }
                catch (NullReferenceException ex)
                {
                    Console.WriteLine("NullReferenceException EXCEPTION THROWN " + ex.ToString());
                    throw;
                }
            }

            //Simply execute function if Invoke is not required
            return function();
        }
    }
}
