using System.Collections.Generic;
using QRTypes;
using Taltevo.CommonTypes.DataTypes;
using Taltevo.CommonTypes;

// Moved here from 003's SessionService.cs, so that the replacement server answers with the same contract.
namespace ObvoRio.Services
{
    public class SessionData
    {
        public AppSubscription Subscription { get; set; }
        public IList<SubjectwiseCount> SubjectwiseCount { get; set; }
        public IList<OMInfo> NewOMList { get; set; }
        public string[] Consumables { get; set; }
        public IList<LicenceInfo> Licences { get; set; }
        public UserDetail UserDetail { get; set; }
        public DeviceInfo DeviceInfo { get; set; }
    }
}
