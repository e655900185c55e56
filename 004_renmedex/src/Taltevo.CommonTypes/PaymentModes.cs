namespace Taltevo.CommonTypes
{
    public static class PaymentModes
    {
        /// <summary>Modes paid through a bank, whose instrument is checked against a deposit bank.</summary>
        public static readonly PaymentMode[] BankModes =
        {
            PaymentMode.Cheque, PaymentMode.DemandDraft, PaymentMode.NEFT,
            PaymentMode.OnlineChallanBased, PaymentMode.ThroughBank, PaymentMode.CashDeposit
        };
    }
}
