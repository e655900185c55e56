/*
 * Office memorandum list page picked by EntityType.OM, with no Subject or StaticList.
 */
using OMTypes;

namespace QRMobile.Views
{
    public class OMPage : EntityListPage
    {
        public OMPage()
        {
            EType = EntityType.OM;
            Title = "Office Memorandums";
        }
    }
}
