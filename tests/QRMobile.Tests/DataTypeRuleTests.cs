/*
 * Checks helper rules directly, with no app or server: date parsing and date ranges, payment
 * totals, and the shopping cart's counts.
 */
using System;
using System.Linq;
using QRModels.Services;
using Taltevo.CommonTypes;
using Utilities;

namespace QRMobile.Tests
{
    public class DataTypeRuleTests
    {
        [Theory]
        [InlineData("20100904")]
        [InlineData("04-09-2010")]
        [InlineData("4/9/2010")]
        public void ParseDate_reads_the_accepted_formats(string text)
        {
            // The two separated forms are read day first, so all three strings mean 4 September
            // 2010.
            Assert.Equal(new DateTime(2010, 9, 4), text.ParseDate());
        }

        [Fact]
        public void ParseDate_empty_is_null_and_range_includes_the_whole_end_day()
        {
            Assert.Null("".ParseDate());
            // The range end counts as its whole day: 23:00 on 31 March is inside, while midnight
            // on 1 April is outside.
            Assert.True(new DateTime(2024, 3, 31, 23, 0, 0).IsWithinRange(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31)));
            Assert.False(new DateTime(2024, 4, 1).IsWithinRange(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31)));
            // 31 March 2024 still belongs to the financial year numbered 2023.
            Assert.Equal(2023, new DateTime(2024, 3, 31).GetFinancialYear());
        }

        [Fact]
        public void Payment_total_adds_charges_taxes_and_discounts()
        {
            var amount = new PaymentAmountInfo { Amount = 500m, Postage = 40m, Freight = 10m, RoundoffAmount = 0.5m };
            amount.Taxes.Add(new TaxTransInfo { TotalTaxAmount = 25.255m });
            amount.AdditionalCharges.Add(new AdditionalCharge { Amount = 5m });
            amount.Discounts.Add(new Discount { DiscountType = DiscountType.CouponDiscount, Amount = -50m });

            // Shipping adds Postage and Freight: 40 + 10 = 50.
            Assert.Equal(50m, amount.Shipping);
            // TaxAmount rounds the summed tax 25.255 to two places.
            Assert.Equal(25.26m, amount.TaxAmount);
            Assert.Equal(-50m, amount.DiscountAmount);
            // The total uses the unrounded tax and the negative discount: 500 + 50 + 25.255 + 5 −
            // 50 + 0.5 = 530.755.
            Assert.Equal(530.755m, amount.TotalAmount);
        }

        [Fact]
        public void Cart_counts_quantities_per_item_and_removes_at_zero()
        {
            var cart = new ShoppingCart();
            var changes = 0;
            cart.CartChanged += c => changes++;
            var book = new ItemInfoSlim { ID = 7, Price = 120m };

            cart.AddItem(book);
            // A second instance with the same ID and price joins the existing line instead of
            // adding a new one.
            cart.AddItem(new ItemInfoSlim { ID = 7, Price = 120m });
            Assert.Equal(2, cart.CartItems.Single().Quantity);

            cart.RemoveItem(book);
            Assert.Equal(1, cart.CartItems.Single().Quantity);
            cart.RemoveItem(book);
            Assert.Empty(cart.CartItems);
            // Each add and each remove raises CartChanged: two adds plus two removes make four.
            Assert.Equal(4, changes);
            Assert.Equal(DispatchMode.RegisteredPost, new ShoppingCart().DispatchMode);
        }
    }
}
