/*
 * Contract supplying two strings through methods: a device id and an app version.
 */
namespace QRMobile.Infrastructure
{
    public interface IDeviceIdentifier
    {
		string GetDeviceId();
		string GetAppVersion();
    }
}
