/*
 * Defines a small exception hierarchy. ContentException carries a caller-supplied message, and
 * each of its three subclasses passes a fixed upgrade prompt to it. NoOpException derives directly
 * from Exception with no message, so handlers that catch ContentException do not catch it.
 */
using System;

namespace ObvoRio.ViewModels
{
    public class ContentException:Exception
    {
        public ContentException(string messsage):base(messsage)
        {
        }
    }
    public class FeatureNotAccessibleException : ContentException
    {
        public FeatureNotAccessibleException():base("Please upgrade your subscription to access this content!")
        {
        }
    }
    public class  NoOpException : Exception
    {
        public NoOpException()
        {

        }
    }
    public class FeatureDownloadNotEnabledException:ContentException
    {
        public FeatureDownloadNotEnabledException() : base("Please upgrade your subscription plan to download this content!")
        {
        }
    }
    public class FeaturePrintNotEnabledException : ContentException
    {
        public FeaturePrintNotEnabledException () : base("Please upgrade your subscription to print this content!")
        {
        }
    }

}
