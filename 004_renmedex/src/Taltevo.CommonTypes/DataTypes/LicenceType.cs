namespace Taltevo.CommonTypes.DataTypes
{
    /// <summary>The kinds of licence (LicenceInfo.LicenceType).</summary>
    public static class LicenceType
    {
        /// <summary>
        /// Const values compile into callers; changing one needs callers rebuilt.
        /// </summary>
        public const short Free = 1;
        public const short Paid = 2;
        public const short MellelixSuite = 3;
    }
}
