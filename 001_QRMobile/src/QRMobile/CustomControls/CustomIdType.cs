/*
 * Names login-screen controls; None is first, so it is the default value.
 */
namespace QRMobile.CustomControls
{
    public enum CustomIdType
    {
        None, Username, Password, LoginButton
    }
}
