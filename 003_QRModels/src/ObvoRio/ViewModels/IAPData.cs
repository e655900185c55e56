/*
 * Holds a purchase reference and an access length, displays as, say, "30 day access", and hashes
 * by AccessDays.
 */
namespace ObvoRio.ViewModels
{
    public class IAPData
    {
        public string IAPRef { get; set; }
        public int AccessDays { get; set; }

        public override string ToString()
        {
            return $"{AccessDays} day access";
        }

        public override int GetHashCode()
        {
            return AccessDays;
        }
    }
}
