/*
 * Lists five item identifiers; Home is first and so is the default.
 */
namespace QRMobile.Views
{
    public enum TBItems
    {
		Home, Account, Settings, Print, Download
    }
}
