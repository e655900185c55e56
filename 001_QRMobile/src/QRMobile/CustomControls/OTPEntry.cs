/*
 * Adds a backspace event to the Forms Entry, raised only when other code calls OnBackspacePressed.
 */
using System;
using Xamarin.Forms;

namespace QRMobile.CustomControls
{
    public class OTPEntry : Entry
    {
        public event BackspaceEventHandler OnBackspace;

        public OTPEntry() : base()
        {
            
        }

        public delegate void BackspaceEventHandler(object sender, System.EventArgs e);

        public void OnBackspacePressed()
        {
            if (OnBackspace != null)
            {
                // Handlers receive null for both sender and arguments, not this control.
                OnBackspace.Invoke(null, null);
            }
        }

    }
}
