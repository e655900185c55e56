/*
 * Case law list page picked by EntityType.CaseLaw, without a Subject.
 */
using OMTypes;

namespace QRMobile.Views
{
    public class CLPage : EntityListPage
    {
        public CLPage()
        {
            EType = EntityType.CaseLaw;
            Title = "Case Law";
        }
    }
}
