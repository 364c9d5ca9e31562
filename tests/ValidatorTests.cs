/*
 * Tests the keyboard validators that AppContext exposes; each theory row gives input text and
 * whether it should pass. All rows share one AppContext through the ValidatorContext class
 * fixture, which adds two users in memory. Some validators are steered by keys set on the context
 * (EditUser, LoginUser, EditField) before Check calls Validate. Check requires the result and the
 * error out value to agree: passing means no error, failing means one.
 */
using System;
using GardeMex;
using MobileUI;
using Xunit;
using AppContext = GardeMex.AppContext;

namespace Tests
{
    /// <summary>
    /// One AppContext for the validators, which read its users, protocols and keys.
    /// </summary>
    public class ValidatorContext : IDisposable
    {
        /// <summary>
        /// Created on first use of Shared and kept for the life of the test process.
        /// </summary>
        private static AppContext shared;

        /// <summary>
        /// The test process's one AppContext (it keeps UDP 9050 and TCP 7998), made by the first test
        /// of the AppContext collection that asks, once the started program has ended.
        /// </summary>
        public static AppContext Shared
        {
            get { return shared ?? (shared = new AppContext(null, null)); }
        }

        /// <summary>
        /// Every fixture instance gets the same object as Shared.
        /// </summary>
        public readonly AppContext Context = Shared;

        public ValidatorContext()
        {
            User alice = new User(UserType.Normal);
            alice.Name = "alice";
            alice.Password = "secret";
            User bob = new User(UserType.Normal);
            bob.Name = "bob";
            // In memory only: the users file is left alone.
            Context.UserManager.Users.Add(alice);
            Context.UserManager.Users.Add(bob);
        }

        public User Find(string name)
        {
            return Context.UserManager.Users.Find(u => u.Name == name);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, so these don't overlap others that
    /// use the shared context.
    /// </summary>
    [Collection("AppContext")]
    public class ValidatorTests : IClassFixture<ValidatorContext>
    {
        private readonly ValidatorContext fixture;

        public ValidatorTests(ValidatorContext fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Validate reports through two out strings; warning is ignored and only whether error is
        /// null must match ok.
        /// </summary>
        private static void Check(IKeyboardValidator validator, string text, bool ok)
        {
            string error, warning;
            Assert.Equal(ok, validator.Validate(text, out error, out warning));
            Assert.Equal(ok, error == null);
        }

        /// <summary>
        /// The editing user is set as EditUser. UserValidator then accepts that user's own name in
        /// any case, where NewUserValidator refuses "ALICE" as taken. Dots and spaces pass, an
        /// underscore or empty text fails, and " Bob " fails too.
        /// </summary>
        [Theory]
        [InlineData(false, "", false)]
        [InlineData(false, "carol.b 2", true)]
        [InlineData(false, "carol_b", false)]
        [InlineData(false, "ALICE", false)]
        [InlineData(true, "ALICE", true)]
        [InlineData(true, " Bob ", false)]
        public void UserNames(bool editingAlice, string text, bool ok)
        {
            AppContext context = fixture.Context;
            context["EditUser"] = fixture.Find("alice");
            Check(editingAlice ? (IKeyboardValidator)context.UserValidator : context.NewUserValidator, text, ok);
        }

        /// <summary>
        /// Rows with "new" check PasswordValidator: empty and "abcd" pass, " abc " fails. Other
        /// rows set LoginUser and check LoginValidator: case matters, a trailing space after the
        /// right password still passes, and the passwordless user passes with anything.
        /// </summary>
        [Theory]
        [InlineData("new", "", true)]
        [InlineData("new", " abc ", false)]
        [InlineData("new", "abcd", true)]
        [InlineData("alice", "secret", true)]
        [InlineData("alice", "Secret", false)]
        [InlineData("alice", "secret ", true)]
        [InlineData("bob", "anything", true)]
        public void Passwords(string loginUser, string text, bool ok)
        {
            AppContext context = fixture.Context;
            if (loginUser == "new")
            {
                Check(context.PasswordValidator, text, ok);
                return;
            }
            context["LoginUser"] = fixture.Find(loginUser);
            Check(context.LoginValidator, text, ok);
        }

        [Theory]
        [InlineData("", false)]
        [InlineData("PCR fast_2-b", true)]
        [InlineData("PCR/fast", false)]
        public void ProtocolNames(string text, bool ok)
        {
            Check(fixture.Context.ProtocolNameValidator, text, ok);
        }

        [Theory]
        [InlineData("Port", "25", true)]
        [InlineData("Port", "0", false)]
        [InlineData("Port", "65536", false)]
        [InlineData("Port", "smtp", false)]
        [InlineData("IPAddress", "192.168.1.20", true)]
        [InlineData("IPAddress", "192.168.1", false)]
        [InlineData("IPAddress", "192.168.1.256", false)]
        [InlineData("MaskAddress", "255.255.255.0", true)]
        [InlineData("MaskAddress", "255.255.254.0", true)]
        [InlineData("MaskAddress", "255.0.255.0", false)]
        [InlineData("MailServerAddress", "smtp.example-1.com", true)]
        [InlineData("MailServerAddress", "smtp_host", false)]
        [InlineData("NetworkName", "tc-1", true)]
        [InlineData("NetworkName", "instrument", false)]
        [InlineData("NetworkName", "", false)]
        public void NetworkSettings(string field, string text, bool ok)
        {
            AppContext context = fixture.Context;
            context["EditField"] = field;
            Check(field == "Port" ? (IKeyboardValidator)context.IPPortValidator : context.IPAddressValidator, text, ok);
        }

        /// <summary>
        /// Surrounding spaces are tolerated; nine digits or any letters fail.
        /// </summary>
        [Theory]
        [InlineData(" 0123456789 ", true)]
        [InlineData("012345678", false)]
        [InlineData("01234567AB", false)]
        public void Barcodes(string text, bool ok)
        {
            Check(fixture.Context.BarcodeValidator, text, ok);
        }

        /// <summary>
        /// With DefaultTemp 95 and UseDefaultTemp off, 99 passes while empty text, "hot", 1.9 and
        /// 99.5 fail. With it on, 97 passes and 92.5 fails.
        /// </summary>
        [Theory]
        [InlineData(false, "", false)]
        [InlineData(false, "hot", false)]
        [InlineData(false, "1.9", false)]
        [InlineData(false, "99", true)]
        [InlineData(false, "99.5", false)]
        [InlineData(true, "97", true)]
        [InlineData(true, "92.5", false)]
        public void Temperatures(bool nearDefault, string text, bool ok)
        {
            TemperatureValidator validator = new TemperatureValidator();
            validator.DefaultTemp = 95;
            validator.UseDefaultTemp = nearDefault;
            Check(validator, text, ok);
        }
    }
}
