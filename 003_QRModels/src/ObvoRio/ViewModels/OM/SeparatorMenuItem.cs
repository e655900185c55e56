/*
 * Defines two menu item types on BaseMenuItem: one with a bindable separator flag, one that adds
 * nothing.
 */
namespace ObvoRio.ViewModels
{
    public class SeparatorMenuItem : BaseMenuItem
    {
        /// <summary>
        /// The is separator.
        /// </summary>
        public bool _isSeparator;
        public bool IsSeparator
        {
            get
            {
                return this._isSeparator;
            }

            set
            {
                // Assigned through the inherited SetProperty.
                this.SetProperty(ref this._isSeparator, value);
            }
        }
    }

    public class HeaderMenuItem : BaseMenuItem
    {
    }

}
