/*
 * Disables a Windows Forms control from construction until disposal, then puts back the Enabled
 * value it had before, which suits a using block around a long operation.
 */
using System;
using System.Windows.Forms;

namespace Bratania.Shell.Winform
{
    public class ProcessingControlDisable :IDisposable
    {
        private readonly bool _isEnabled;

        private readonly Control _control;

        public ProcessingControlDisable(Control control)
        {

            _control = control ?? throw new ArgumentNullException(nameof(control));
            // The prior value is captured before disabling, so a control that was already disabled
            // stays disabled after disposal.
            _isEnabled = control.Enabled;
            _control.Enabled = false;

        }
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            // This flag makes a second Dispose call do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    _control.Enabled = _isEnabled;
                }


                disposedValue = true;
            }
        }


        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
