/*
 * Contract with a single parameterless action, RateApp, returning nothing.
 */
namespace QRMobile.Infrastructure
{
    public interface IAppRating
    {
		void RateApp();
    }
}
