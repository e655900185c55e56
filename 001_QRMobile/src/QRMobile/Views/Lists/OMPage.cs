using OMTypes;

namespace QRMobile.Views
{
    public class OMPage : EntityListPage
    {
        public OMPage()
        {
            EType = EntityType.OfficeMemorandum;
            Title = "Office Memorandums";
        }
    }
}
