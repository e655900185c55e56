/*
 * Message display contract; Show defaults to Short, though default(ToastDuration) is Long.
 */
namespace QRMobile.Infrastructure
{
    public enum ToastDuration
    {
        Long, Short
    }

    public interface IToast
    {
		void Show(string message, ToastDuration duration = ToastDuration.Short);
    }
}
