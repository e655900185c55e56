/*
 * Chooses a platform-specific view and passes the same arguments through: on iOS it builds
 * RulesView2 or EntityListView2, and on any other platform RulesView or EntityListView. It holds
 * no state, so one instance can serve any number of calls.
 */
using OMTypes;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

#pragma warning disable 1591

namespace QRMobile.Views
{
    internal class EntityViewFactory
    {
        public ContentView GetView(SubjectInfoViewModel subject, RuleType ruleType)
        {
            switch (Device.RuntimePlatform)
            {
                case "iOS":
                    return ForIos(subject, ruleType);
                case "Android":
                    return ForAndroid(subject, ruleType);
                // Platforms other than iOS and Android get the Android view, so a new platform
                // needs its own case here.
                default:
                    return ForAndroid(subject, ruleType);
            }
        }

        public ContentView GetView(EntityType eType, EntityType? filter = null, bool showSubjectFilter = true, bool showSearch = true)
        {
            switch (Device.RuntimePlatform)
            {
                case "iOS":
                    // Options are set through the initializer, so they are applied after the
                    // view's constructor has run.
                    return new EntityListView2 { EType = eType, EFilter = filter, ShowSubjectFilter = showSubjectFilter, ShowSearch = showSearch };
                default: //All other platforms - set Android as their output
                    return new EntityListView { EType = eType, EFilter = filter, ShowSubjectFilter = showSubjectFilter, ShowSearch = showSearch };
            }
        }

        private ContentView ForAndroid(SubjectInfoViewModel subject, RuleType ruleType)
        {
            return new RulesView(subject, ruleType);
        }

        private ContentView ForIos(SubjectInfoViewModel subject, RuleType ruleType)
        {
            return new RulesView2(subject, ruleType);
        }
    }
}
