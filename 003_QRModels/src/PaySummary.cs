/*
 * One named amount in a payment summary, as listed by OrderInfoViewModel.PaymentSummary.
 */
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;

namespace QRModels.ViewModels
{
    public class PaySummary : BaseViewModel
    {
        public string Name { get; set; }
        public decimal Value { get; set; }
    }
}
