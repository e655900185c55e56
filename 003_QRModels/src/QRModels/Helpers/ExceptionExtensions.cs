/*
 * Gives exceptions an extension that follows the InnerException chain to its end and returns the
 * innermost message.
 */
namespace QRModels.Helpers
{
    public static class ExceptionExtensions
    {
        /// <summary>The innermost exception's message.</summary>
        public static string ExtractMessage(this System.Exception ex)
        {
            while (ex.InnerException != null) ex = ex.InnerException;
            return ex.Message;
        }
    }
}
