/*
 * Drives the account pages one command at a time through HostTest's AppRun, and checks both the
 * returned screen and the lines the server printed on its console. Each test gets a new server and
 * app from the HostTest constructor. Register always types the shared Email and the password
 * secret123, so a test registers first and then signs in with that password or a changed one.
 * "answer" replies to the alert the previous command raised; the next command only reaches the
 * page once that alert is answered.
 */
namespace QRMobile.Tests
{
    /// <summary>The account jobs, typed into the app's own pages against the replacement server.</summary>
    public class AccountJobTests : HostTest
    {
        [Fact]
        public void Register_reports_an_empty_field_stores_the_user_and_refuses_the_same_email()
        {
            using var app = OpenApp();
            // With name null, Register skips the Name field, so sending must be refused on the
            // client before the server prints any registration line.
            Assert.Contains("Full Name is required", Register(app, name: null));
            Assert.Equal(0, ServerLines("[account] registered"));
            // The other fields are still filled in from Register, so typing only the Name and
            // sending again completes the sign-up; both screens are joined so the message may
            // appear on either.
            Assert.Contains("Thank you for signing up", app.Do("type Name Ravi Kumar") + app.Do("tap Send Confirmation Email"));
            // ServerLines counts matching console lines, so this proves the user was stored
            // exactly once.
            Assert.Equal(1, ServerLines("[account] registered " + Email));
            app.Do("answer OK");
            // Register types the same email again, which the server must refuse as already stored.
            Assert.Contains("This email is already registered", Register(app));
        }

        [Fact]
        public void Log_in_refuses_a_wrong_password_opens_the_account_and_signs_out()
        {
            using var app = OpenApp();
            Register(app);
            app.Do("answer OK");
            // wrongpass1 is not Register's password, so this is a refused sign-in, not an unknown
            // user.
            Assert.Contains("Invalid email or password", LogIn(app, "wrongpass1"));
            app.Do("answer OK");
            // A correct sign-in goes on to the mobile OTP page; btnCancel then leaves that check
            // for later, as SignedIn does.
            Assert.Contains("(OTPEntryPage)", LogIn(app, "secret123"));
            app.Do("tap btnCancel");
            Assert.Contains("(AccountPage)", app.Do("tap btnAccount"));
            Assert.Contains("(HomePage)", app.Do("tap Sign Out"));
            Assert.Contains("(LoginPage)", app.Do("tap btnAccount")); // the account is for a signed-in user
        }

        [Fact]
        public void Forgot_password_resets_it_with_the_mailed_code()
        {
            using var app = OpenApp();
            Register(app);
            app.Do("answer OK");
            app.Do("tap Forgot Password ?");
            // Nothing may be mailed for an empty address, so the server console must hold no
            // "[mail]" line yet.
            Assert.Contains("Email address is required", app.Do("tap Request Reset"));
            Assert.Equal(0, ServerLines("[mail]"));
            app.Do("answer OK");
            app.Do("type Email Address " + Email);
            Assert.Contains("Kindly check your email", app.Do("tap Request Reset"));
            app.Do("type NewPassword newpass99");
            app.Do("type ConfirmPassword newpass99");
            // ServerCode returns the last code printed after this phrase, which is the one mailed
            // for this request.
            app.Do("type ResetCode " + ServerCode("your password reset code is"));
            Assert.Contains("Password changed successfully", app.Do("tap Update Password"));
            app.Do("answer Ok");
            // After the reset, the old password must fail and only the new one lead to the OTP
            // page.
            Assert.Contains("Invalid email or password", LogIn(app, "secret123"));
            app.Do("answer OK");
            Assert.Contains("(OTPEntryPage)", LogIn(app, "newpass99"));
        }

        [Fact]
        public void Change_password_checks_the_old_one_and_the_new_one_signs_in()
        {
            using var app = SignedIn(OpenApp());
            app.Do("tap btnAccount");
            app.Do("tap Change Password");
            // The old password is wrong while the two new ones match, so only the old-password
            // check can refuse this.
            app.Do("type Type Old Password wrongpass1");
            app.Do("type Type New password another77");
            app.Do("type Confirm New password another77");
            Assert.Contains("The current password is incorrect", app.Do("tap Update"));
            app.Do("answer Ok");
            // Only the old password is typed again; the new-password fields keep another77 from
            // before.
            app.Do("type Type Old Password secret123");
            Assert.Contains("Password changed successfully", app.Do("tap Update"));
            app.Do("answer Ok");
            app.Do("tap btnAccount");
            app.Do("tap Sign Out");
            app.Do("tap btnAccount");
            Assert.Contains("(OTPEntryPage)", LogIn(app, "another77"));
        }

        [Fact]
        public void Mobile_is_verified_by_the_texted_otp_and_not_by_another()
        {
            using var app = OpenApp();
            Register(app);
            app.Do("answer OK");
            LogIn(app, "secret123");
            app.Do("type mobileNumber 9876543210");
            app.Do("tap Generate OTP");
            var otp = ServerCode("your verification code is");
            // Picks a code that cannot match the real one: if the printed OTP is 111111 it types
            // 222222, otherwise 111111. The result appears on the screen for the typing itself,
            // with no separate submit.
            Assert.Contains("Invalid or expired OTP", app.Do("type otpEditor " + (otp == "111111" ? "222222" : "111111")));
            app.Do("answer OK");
            // A fresh OTP is generated after the failure, and the latest printed code is the one
            // typed.
            app.Do("tap Generate OTP");
            Assert.Contains("Successfully Authenticated", app.Do("type otpEditor " + ServerCode("your verification code is")));
        }

        [Fact]
        public void Account_shows_the_servers_details_and_licences()
        {
            using var app = SignedIn(OpenApp());
            var account = app.Do("tap btnAccount");
            // These values are the server's record for the user SignedIn registered; only the
            // prefix of the customer code is checked.
            Assert.Contains("Name - Ravi Kumar", account);
            Assert.Contains("Customer Code - SP", account);
            Assert.Contains("Subscription | Trial", account);
            Assert.Contains("You do not have any Mellelix Suite licences", app.Do("tap Mellelix Suite Licences"));
        }
    }
}
