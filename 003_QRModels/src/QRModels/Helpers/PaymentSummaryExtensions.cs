/*
 * Turns either of two payment records into an ordered list of named amounts for display, starting
 * with Amount and ending with Total.
 */
using System.Collections.Generic;
using System.Linq;
using QRModels.ViewModels;
using Taltevo.CommonTypes;

namespace QRModels.Helpers
{
    /// <summary>The lines of a bill as the cart and order pages list them.</summary>
    public static class PaymentSummaryExtensions
    {
        public static IList<PaySummary> ToSummary(this PaymentAmountInfo info)
        {
            var lines = new List<PaySummary> { new PaySummary { Name = "Amount", Value = info.Amount } };
            if (info.Shipping != 0) lines.Add(new PaySummary { Name = "Shipping", Value = info.Shipping });
            if (info.PackingAndForwarding != 0) lines.Add(new PaySummary { Name = "Packing & Forwarding", Value = info.PackingAndForwarding });
            // Every tax, charge and discount gets a line even when it is zero, unlike Shipping and
            // Round off. A tax or discount without a name shows as "Tax" or "Discount". Taxes,
            // AdditionalCharges and Discounts must not be null, or Select throws.
            lines.AddRange(info.Taxes.Select(t => new PaySummary { Name = t.TaxName ?? "Tax", Value = t.TotalTaxAmount }));
            lines.AddRange(info.AdditionalCharges.Select(c => new PaySummary { Name = c.Name, Value = c.Amount }));
            lines.AddRange(info.Discounts.Select(d => new PaySummary { Name = d.Name ?? "Discount", Value = d.Amount }));
            if (info.RoundoffAmount != 0) lines.Add(new PaySummary { Name = "Round off", Value = info.RoundoffAmount });
            lines.Add(new PaySummary { Name = "Total", Value = info.TotalAmount });
            return lines;
        }

        /// <summary>
        /// This simpler form has no round-off line. For example, Amount 100, no shipping, TotalTax
        /// 18, no discount and Total 118 give the three lines Amount, Tax and Total.
        /// </summary>
        public static IList<PaySummary> ToSummary(this QRModels.Services.PaymentInfo info)
        {
            var lines = new List<PaySummary> { new PaySummary { Name = "Amount", Value = info.Amount } };
            if (info.ShippingCharges != 0) lines.Add(new PaySummary { Name = "Shipping", Value = info.ShippingCharges });
            if (info.TotalTax != 0) lines.Add(new PaySummary { Name = "Tax", Value = info.TotalTax });
            if (info.TotalDiscount != 0) lines.Add(new PaySummary { Name = "Discount", Value = info.TotalDiscount });
            lines.Add(new PaySummary { Name = "Total", Value = info.TotalAmount });
            return lines;
        }
    }
}
