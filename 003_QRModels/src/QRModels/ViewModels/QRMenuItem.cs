/*
 * Menu item view models. BaseMenuItem holds an icon URI and a display name that raise change
 * notifications, and ClickableMenuItem adds a settable ClickCommand.
 */
using QRModels.Infrastructure;
using System;
using System.Windows.Input;

namespace ObvoRio.ViewModels
{
    public class BaseMenuItem:BaseViewModel
    {
        Uri _icon;
        public string _name = null;
        public Uri Icon
        {
            get { return _icon; }
            set { SetProperty(ref _icon, value); }
        }
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
    }
    public class ClickableMenuItem:BaseMenuItem
    {
        public ICommand ClickCommand { get; set; }
    }

}
