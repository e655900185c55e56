/*
 * Supplies compiler and toolkit shims plus the main-thread adapters that the view models use for
 * dispatching work and showing dialogs. DispatcherProxy runs delegates either on the UI thread or
 * directly on the caller. AlertImpl turns toast, alert, prompt and picker requests into
 * Xamarin.Forms Shell calls, and every dialog is marshalled to the main thread. The synchronous
 * prompts block their caller until the user answers, and Choose completes only when the modal
 * picker reports a choice or a cancel.
 */
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Utilities;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Declaring this type lets init-only setters and records compile on target frameworks whose
    /// base library lacks it.
    /// </summary>
    public class IsExternalInit { }
}
namespace Xamarin.CommunityToolkit.Initializer
{
    internal sealed class XCTInitCaller
    {
        public void CallInit() => Helpers.XCT.Init();
    }
}
namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Parameter)]
    sealed internal class ParameterAttribute : Attribute
    {
        public ParameterAttribute(string name) => Name = name;

        public string Name { get; }
    }
}
namespace ObvoRio.VMImplememtation
{
	public class DispatcherProxy : QRModels.ViewModels.IDispatcher
	{
		public DispatcherProxy(){}

		/// <summary>
		/// Awaits until the delegate has run on the main thread; a null action completes without
		/// doing anything, and exceptions thrown by the delegate come back wrapped by
		/// DynamicInvoke.
		/// </summary>
		public async Task BeginInvoke(Delegate action, params object[] args)
		{
			await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() =>
		   {
			   action?.DynamicInvoke(args);
		   });
		}

		public void Invoke(Delegate action, params object[] args)
		{
			action?.DynamicInvoke(args);
		}
	}
	public class AlertImpl : QRModels.ViewModels.IAlert
    {
        public AlertImpl()
        {
        }
        /// <summary>
        /// The title is not shown, only the message reaches the toast, and nothing happens when no
        /// IToast service is registered.
        /// </summary>
        public void ShortToast(string title, string message)
        {
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() => Xamarin.Forms.DependencyService.Get<QRMobile.Infrastructure.IToast>()?.Show(message, QRMobile.Infrastructure.ToastDuration.Short));
        }

        public void LongToast(string title, string message)
        {
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() => Xamarin.Forms.DependencyService.Get<QRMobile.Infrastructure.IToast>()?.Show(message, QRMobile.Infrastructure.ToastDuration.Long));
        }

        public async Task<bool> Confirm(string title, string confirmText, string ok, string cancel)
        {
            return await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () => await Xamarin.Forms.Shell.Current.DisplayAlert(title, confirmText, ok, cancel));
        }

        public string Prompt(string title, string promptText, string buttons)
        {
            string result = string.Empty;
            // Buttons come as accept;cancel, e.g. "Save;Discard" gives accept Save and cancel
            // Discard; a null string or one without a semicolon falls back to Ok and Cancel, and
            // entries past the second are ignored.
            var btnArray = buttons?.Split(';') ?? new string[] { "Ok", "Cancel" };
            if (btnArray.Length < 2)
            {
                btnArray = new string[] { "Ok", "Cancel" };
            }
            // Blocks the caller until the prompt closes and returns the typed text, or null when
            // the prompt is cancelled.
            Task.Run(() => Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () => result = await Xamarin.Forms.Shell.Current.DisplayPromptAsync(title, promptText, btnArray[0], btnArray[1]))).Wait();
            return result;
        }

        public bool Prompt2(string title, string promptText, out string result)
        {
            string status = string.Empty;
            result = string.Empty;
            Task.Run(async () =>
            {
                status = await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(() => Xamarin.Forms.Shell.Current.DisplayPromptAsync(title, promptText, "Ok", "Cancel"));
            }).Wait();
            // A null status means the prompt was cancelled, so the out value becomes empty and
            // false is returned.
            result = status ?? string.Empty;
            return status != null;
        }

        public void Error(string title, string message)
        {
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(async () => await Xamarin.Forms.Shell.Current.DisplayAlert(title, message, "OK"));
        }

        public async Task<object> Choose(string title, IEnumerable<object> models)
        {
            // The completion source links the picker's callbacks to the awaiting caller; the await
            // below covers only pushing the page.
            var tcs = new TaskCompletionSource<object>();
            await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () =>
            {
                Action<object> response = async (choice) =>
                {
                    await Xamarin.Forms.Shell.Current.Navigation.PopModalAsync();
                    // The modal is popped before completing, so the caller resumes with the picker
                    // gone; TrySetResult keeps a second callback from throwing.
                    tcs.TrySetResult(choice);
                };
                Action cancel = async () =>
                {
                    await Xamarin.Forms.Shell.Current.Navigation.PopModalAsync();
                    tcs.TrySetResult(null);
                };
                var vm = new QRMobile.Views.ChoicePickerPage(title, models, response, cancel);
                await Xamarin.Forms.Shell.Current.Navigation.PushModalAsync(vm);
            });
            return await tcs.Task;
        }
    }
}
