namespace QRConstants
{
    /// <summary>Constants shared by the app's parts.</summary>
    public static class QRConstants
    {
        public const string CloudbookExtension = ".mellelix";
    }
}
