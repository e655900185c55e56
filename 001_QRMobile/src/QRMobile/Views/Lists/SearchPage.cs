/*
 * Leaves every list setting at the EntityListPage defaults, since the constructor sets nothing.
 */
using OMTypes;
namespace QRMobile.Views
{
    public class SearchPage : EntityListPage
    {
        public SearchPage()
        {
        }
    }
}
