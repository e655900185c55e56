/*
 * These tests drive the store, cart, coupon, delivery address, order and subscription pages
 * through app.Do and assert on the page text each command returns. OpenCartWithBook and AddAddress
 * are shared helpers that return the page after their last tap. AddAddress expects the cart page
 * to be showing already. Money amounts are checked on the page, and side effects are checked by
 * counting server output lines with ServerLines.
 */
using System.Text.RegularExpressions;

namespace QRMobile.Tests
{
    /// <summary>The store, cart, order and subscription jobs, typed into the app's pages against the replacement server.</summary>
    public class StoreJobTests : HostTest
    {
        /// <summary>
        /// Goes to Books, adds the GPF Rules Handbook at 300 to the cart and returns the cart page,
        /// so callers can assert on its totals.
        /// </summary>
        static string OpenCartWithBook(AppRun app)
        {
            app.Do("go Books");
            app.Do("tap GPF Rules Handbook");
            app.Do("tap Add to Cart");
            return app.Do("tap cartIconView");
        }

        /// <summary>
        /// Opens the address form from the cart and submits a filled-in address; its six-digit
        /// pincode passes the form check that rejects the empty form in the coupon test.
        /// </summary>
        static string AddAddress(AppRun app)
        {
            app.Do("tap Change address");
            app.Do("tap Add a new address");
            app.Do("type Address1 12 Anna Salai");
            app.Do("type City Chennai");
            app.Do("type Pincode 600002");
            return app.Do("tap Submit");
        }

        [Fact]
        public void The_store_lists_and_searches_the_servers_books_and_adds_one_to_the_cart()
        {
            using var app = SignedIn(OpenApp());
            Assert.Contains("(4 items)", app.Do("go Books"));
            app.Do("type Search by Title/Code/keyword GPF");
            Assert.Contains("(1 items)", app.Do("tap GPF"));
            Assert.Contains("RadButton [Add to Cart - ₹ 300.00]", app.Do("tap GPF Rules Handbook"));
            // The pattern accepts either line ending between the badge view and its label, and the
            // label "1" counts the one item added.
            Assert.Matches(@"cartBadgeView ContentView\r?\n\s*Label ""1""", app.Do("tap Add to Cart"));
        }

        [Fact]
        public void The_cart_totals_take_a_known_coupon_refuse_an_unknown_one_and_deliver_to_a_new_address()
        {
            using var app = SignedIn(OpenApp());
            Assert.Contains("To pay: ₹ 340.00", OpenCartWithBook(app)); // 300 and 40 for registered post
            app.Do("type couponCode NOSUCH");
            Assert.Contains("Invalid Coupon Code", app.Do("tap Apply"));
            app.Do("type couponCode WELCOME10");
            // 340 minus 30 gives 310, so WELCOME10 takes 10% of the book price only and leaves the
            // postage alone.
            Assert.Contains("To pay: ₹ 310.00", app.Do("tap Apply"));
            app.Do("tap Change address");
            app.Do("tap Add a new address");
            // The empty form fails the local pincode check before anything reaches the server.
            Assert.Contains("Pincode must be a number having 6 digits", app.Do("tap Submit"));
            Assert.Contains("(no alert)", app.Do("answer OK")); // the empty address is not sent, so the server refuses nothing
            Assert.Contains("12 Anna Salai", AddAddress(app));
        }

        [Fact]
        public void An_order_handed_to_the_gateway_stays_unpaid_and_is_listed_with_its_status()
        {
            using var app = SignedIn(OpenApp());
            app.Do("go Books");
            app.Do("tap Compilation of FR SR Part I");
            app.Do("tap Add to Cart");
            // The helper adds the handbook as a second item, so the cart holds both books.
            OpenCartWithBook(app);
            app.Do("type couponCode WELCOME10");
            // 585 + 300 = 885; 10% of that is 88.50; 885 + 55 − 88.50 = 851.50. The postage rises
            // from 40 for one book to 55 for two.
            Assert.Contains("To pay: ₹ 851.50", app.Do("tap Apply")); // 585 and 300, 55 for post, 88.50 off
            AddAddress(app);
            app.Do("tap Proceed to payment"); // the mobile number is verified first
            app.Do("type mobileNumber 9876543210");
            app.Do("tap Generate OTP");
            // The one-time code is read through ServerCode rather than from the app; once the
            // number is verified, checkout goes on to the gateway, which leaves the payment
            // unfinished.
            Assert.Contains("Order could not be completed", app.Do("type otpEditor " + ServerCode("your verification code is")));
            // A single matching line shows the order reached the server once, carrying the
            // discounted total.
            Assert.Equal(1, ServerLines(" for Rs 851.5")); // "[order] ... placed SO... for Rs 851.5"
            Assert.Equal(1, ServerLines("not made; the order stays unpaid"));
            // The capture takes the order number from the Orders row that shows this order's
            // delivery mode, status and amount, so the next tap can open that order.
            var order = Regex.Match(app.Do("go Orders"), @"(SO\d+) \| .* \| Registered Post / Order Received \| ₹ 851.50").Groups[1].Value;
            Assert.Contains("Status: Order Received", app.Do("tap " + order));
            Assert.Contains("Tracking information not available", app.Do("tap View Dispatch Details"));
        }

        [Fact]
        public void An_upgrade_bought_in_the_app_ends_unpaid_and_the_trial_plan_stays()
        {
            using var app = SignedIn(OpenApp());
            Assert.Contains("Label \"Trial\"", app.Do("go Subscription"));
            Assert.Contains("Premium", app.Do("tap View Upgrade Plans"));
            Assert.Contains("The purchase was not completed.", app.Do("tap ₹ 499.00"));
            app.Do("answer OK");
            Assert.Contains("Label \"Trial\"", app.Do("go Subscription"));
            // Zero "[purchase]" lines show that the failed upgrade recorded nothing on the server.
            Assert.Equal(0, ServerLines("[purchase]"));
            // The policy page is a WebView aimed at the local server's Content path, on whatever
            // port is in use.
            Assert.Matches(@"termsContent WebView http://127\.0\.0\.1:\d+/Content/", app.Do("tap View Cancellation and Refund Policy"));
        }
    }
}
