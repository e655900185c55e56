/*
 * Summarizes a sale order with its receipt id and coupon result, and turns it into a payment bill
 * that holds one pending payment for the amount still needed.
 */
using System;
using System.Runtime.Serialization;
using Taltevo.CommonTypes;

namespace QRTypes
{
    [Serializable]
    [DataContract(Namespace = "http://www.bookhouse.example")]
    public class SaleOrderSummary : SalesSummaryBase
    {
        public SaleOrderSummary()
        {
        }

        [DataMember]
        public OrderInfo SaleOrder { get; set; }

        [DataMember]
        public long? ReceiptID { get; set; }

        [DataMember]
        public CouponResult Coupon { get; set; }

        /// <summary>
        /// It throws NullReferenceException if order is null. The bill reuses this summary's
        /// AmountInfo for both its totals and the payment amount.
        /// </summary>
        public PaymentBill PaymentBillFor(OrderInfo order, string paymentRefNo = null)
        {
            // Agents pay from credit unless the order ships Electronic or VPP. Otherwise the
            // order's own mode is used, or the enum default when it is unset. A null StkInfo never
            // matches Agent. For example, an agent order by Courier gets FromCredit, while one by
            // VPP gets its ModeOfPayment.
            var modeOfPayment = order.StkInfo?.CustType == CustomerType.Agent &&
                order.DispatchMode != DispatchMode.Electronic &&
                order.DispatchMode != DispatchMode.VPP ?
                PaymentMode.FromCredit : order.ModeOfPayment ?? default(PaymentMode);

            return new PaymentBill()
            {
                AmountInfo = AmountInfo,
                Payments = new PaymentTransaction[]
                {
                    new PaymentTransaction()
                    {
                        Amount = AmountInfo.AmountNeeded,
                        Mode = modeOfPayment,
                        Status = PaymentStatus.Pending,
                        CustomerCode = order.CustomerCode,
                        InstrumentNumber=paymentRefNo,
                        InstrumentDate = !String.IsNullOrEmpty(paymentRefNo)?(DateTime?)DateTime.UtcNow:null,
                    },
                }
            };

        }
    }
}
