namespace Utils
{
    /// <summary>The files that import Utils reach Utilities.EnumUtils by this name.</summary>
    public static class EnumUtils
    {
        public static string Enum2Description(object value) => Utilities.EnumUtils.Enum2Description(value);

        public static string Enum2Description<T>(T value) => Utilities.EnumUtils.Enum2Description(value);
    }
}
