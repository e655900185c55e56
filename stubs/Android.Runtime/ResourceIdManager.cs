// Stand-in for Android.Runtime.ResourceIdManager: on the console host there are no Android resource ids to update.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
