/*
 * Content error for a plan whose view limit is used up; the message states the given maximum count
 * and suggests upgrading.
 */
using ObvoRio.ViewModels;

namespace QRModels.ViewModels
{
    public class FeatureViewCountExceededException : ContentException
    {
        public FeatureViewCountExceededException(int fdTimes)
            : base($"The access count for this content has exceeded the maximum limit of {fdTimes}. Please upgrade to access this content.")
        {
        }
    }
}
