/*
 * Content error for a plan limited to a date range; its message shows both dates in dd-MMM-yyyy
 * form and asks for an upgrade.
 */
using System;
using ObvoRio.ViewModels;

namespace QRModels.ViewModels
{
    public class FeatureAccessDateWindowException : ContentException
    {
        public FeatureAccessDateWindowException(in DateTime startDate, in DateTime endDate)
            : base(String.Format("Your plan allows access to content dated between {0:dd-MMM-yyyy} and {1:dd-MMM-yyyy}. Please upgrade to remove this restriction.", startDate, endDate))
        {
        }
    }
}
