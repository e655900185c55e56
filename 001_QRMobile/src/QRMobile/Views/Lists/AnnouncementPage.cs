/*
 * Announcement list page with the search box turned off and no Subject set.
 */
using OMTypes;

namespace QRMobile.Views
{
    public class AnnouncementPage : EntityListPage
    {
        public AnnouncementPage()
        {
            ShowSearch = false;
            EType = EntityType.Announcement;
            Title = "Announcements";
        }
    }
}
