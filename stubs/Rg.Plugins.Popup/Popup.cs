// Stand-in for Rg.Plugins.Popup (not served here): popup pages, shown by the console host above the current page (ConsoleHost.Overlays).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>A page shown above the current one; back (or a touch outside, if allowed) pops it.</summary>
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);
        public static readonly BindableProperty HasSystemPaddingProperty = BindableProperty.Create(nameof(HasSystemPadding), typeof(bool), typeof(PopupPage), true);
        public static readonly BindableProperty BackgroundInputTransparentProperty = BindableProperty.Create(nameof(BackgroundInputTransparent), typeof(bool), typeof(PopupPage), false);
        public bool CloseWhenBackgroundIsClicked { get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty); set => SetValue(CloseWhenBackgroundIsClickedProperty, value); }
        public bool HasSystemPadding { get => (bool)GetValue(HasSystemPaddingProperty); set => SetValue(HasSystemPaddingProperty, value); }
        public bool BackgroundInputTransparent { get => (bool)GetValue(BackgroundInputTransparentProperty); set => SetValue(BackgroundInputTransparentProperty, value); }
        public event EventHandler BackgroundClicked;

        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;

        /// <summary>A touch outside the popup: pops it if OnBackgroundClicked allows.</summary>
        public async Task SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            if (OnBackgroundClicked()) await PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Contracts;

    /// <summary>The popup stack: pushing shows a page in ConsoleHost.Overlays (and the host's back pops the top one).</summary>
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new Stack();

        sealed class Stack : IPopupNavigation
        {
            readonly List<PopupPage> pages = new List<PopupPage>();
            public IReadOnlyList<PopupPage> PopupStack => pages.ToList();

            /// <summary>
            /// The animate argument is ignored: nothing animates and the returned task is already
            /// complete, whereas Rg.Plugins.Popup runs and awaits the page's appearing and
            /// disappearing animations.
            /// </summary>
            public Task PushAsync(PopupPage page, bool animate = true)
            {
                if (page == null) throw new ArgumentNullException(nameof(page));
                if (pages.Contains(page)) throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
                pages.Add(page);
                ConsoleHost.Overlays.Add(page);
                if (!Equals(ConsoleHost.OverlayBack, (Action<Page>)Back)) { previous = ConsoleHost.OverlayBack; ConsoleHost.OverlayBack = Back; }
                page.SendAppearing();
                return Task.CompletedTask;
            }

            static Action<Page> previous;

            /// <summary>The host's back on the top overlay: pops it if it is a popup page, else leaves it to whoever showed it.</summary>
            static void Back(Page top)
            {
                // The host's back removes the popup without calling its OnBackButtonPressed. An
                // override that returns true therefore does not keep it open here, as it does in
                // Rg.Plugins.Popup.
                if (top is PopupPage p && Instance.PopupStack.Contains(p)) _ = Instance.RemovePageAsync(p);
                else if (previous != null) previous(top);
                else ConsoleHost.Overlays.Remove(top);
            }

            public Task PopAsync(bool animate = true)
            {
                if (pages.Count == 0) throw new IndexOutOfRangeException("No Page in PopupStack");
                return RemovePageAsync(pages[pages.Count - 1], animate);
            }

            public async Task PopAllAsync(bool animate = true)
            {
                if (pages.Count == 0) throw new IndexOutOfRangeException("No Page in PopupStack");
                foreach (var p in pages.ToList()) await RemovePageAsync(p, animate);
            }

            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                if (page == null) throw new ArgumentNullException(nameof(page));
                if (!pages.Remove(page)) throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
                ConsoleHost.Overlays.Remove(page);
                page.SendDisappearing();
                return Task.CompletedTask;
            }
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true) => PopupNavigation.Instance.PushAsync(page, animate);
        public static Task PopPopupAsync(this INavigation sender, bool animate = true) => PopupNavigation.Instance.PopAsync(animate);
    }
}
