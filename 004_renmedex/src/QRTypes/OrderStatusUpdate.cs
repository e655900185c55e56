using Taltevo.CommonTypes;
using System;
using System.Runtime.Serialization;

namespace QRTypes {

    /// <summary>
    /// Has DataMember marks but no DataContract attribute, so DataContractSerializer treats it as a
    /// plain type and serializes every public read-write property.
    /// </summary>
    public class OrderStatusUpdate2
    {
        /// <summary>
        /// A ref for the order status updated
        /// </summary>
        [DataMember]
        public string Code { get; set; }
        /// <summary>
        /// The new status being set
        /// </summary>
        [DataMember]
        public OrderStatus2 NewStatus2 { get; set; }
        /// <summary>
        /// Barcode of the dispatched article
        /// </summary>
        [DataMember]
        public string Barcode { get; set; }
        /// <summary>
        /// Any remarks for the operation
        /// </summary>
        [DataMember]
        public string Remarks { get; set; }
        [DataMember]
        public DateTime? DispatchedDueDate { get; set; } // for reschedule dispatch
        [DataMember]
        public bool UpdateTrackingIDOnly { get; set; }
        [DataMember]
        public bool CanGeneratePackingSlip { get; set; } // used for AsyncTaskProcesser
    }
}
