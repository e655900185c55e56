/*
 * Pairs an SPForm field with a flag for multi-line editing.
 */
using static Utilities.SPForm;

namespace QRMobile.Helpers
{
    public class NativeEditorContext
    {
        public bool IsMultiline { get; set; }

        public FormField Field
        {
            get;

            set;
        }
    }
}
