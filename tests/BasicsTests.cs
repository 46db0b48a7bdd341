/*
 * Checks four separate parts of the product: email delivery to a local SMTP sink, module checks on
 * a licence, rewriting of value groups inside formula text, and the texts that typed error classes
 * take from the error-message resources. Each test builds its own inputs and shares no state with
 * the others.
 */
using System;
using BelneVio;
using BelneVio.Configuration;
using CyviTo.Licence;
using LandaTra;
using ValriBex;
using Xunit;

namespace Tests
{
    public class BasicsTests
    {
        [Fact]
        public void EmailSenderDeliversThroughTheConfiguredSmtpServer()
        {
            using (var sink = new SmtpSink(ConfigurationProvider.Default.Email.SmtpPort))
            {
                Assert.True(EmailSender.SendSynchronized("owner@example.test", "Renewal due", "<p>Contract 17 renews</p>", "alerts@example.test"));
                // Recipients concatenates every RCPT address, so this equality shows exactly one
                // recipient was sent and the fourth argument was not.
                Assert.Equal("<owner@example.test>", sink.Recipients);
                // Data holds the raw lines between DATA and the lone dot, headers included, so
                // these checks pass only if the HTML body is sent unencoded.
                Assert.Contains("Subject: Renewal due", sink.Data);
                Assert.Contains("<p>Contract 17 renews</p>", sink.Data);
            }
        }

        [Fact]
        public void LicenceGrantsAModuleOnlyWhileItAndTheModuleAreInForce()
        {
            var licence = new AppLicence { ExpiryDate = DateTime.Now.AddDays(30) };
            licence.Modules.Add(new LicenceModule { ModuleType = enmLicenceModule.Alert });
            // Reports has the expiry flag set and a past date, so it is refused; Dashboard has the
            // same past date but HasExpiry false, so its date is ignored.
            licence.Modules.Add(new LicenceModule { ModuleType = enmLicenceModule.Reports, HasExpiry = true, Expiry = DateTime.Now.AddDays(-1) });
            licence.Modules.Add(new LicenceModule { ModuleType = enmLicenceModule.Dashboard, HasExpiry = false, Expiry = DateTime.Now.AddDays(-1) });

            Assert.True(licence.IsValidModule(enmLicenceModule.Alert));
            Assert.True(licence.IsValidModule(enmLicenceModule.Dashboard));
            Assert.False(licence.IsValidModule(enmLicenceModule.Designer));
            Assert.False(licence.IsValidModule(enmLicenceModule.Reports));
            // The second argument is the date to check; 31 days ahead is past the licence's 30-day
            // expiry, so even Alert, which has no module expiry, fails.
            Assert.False(licence.IsValidModule(enmLicenceModule.Alert, DateTime.Now.AddDays(31)));
            // A past licence date refuses Alert too, so the licence date bounds every module.
            licence.ExpiryDate = DateTime.Now.AddDays(-1);
            Assert.False(licence.IsValidModule(enmLicenceModule.Alert));
        }

        /// <summary>
        /// Groups between ├ and ┤ pair their values by position: 1+3 and 2+4 sum to 10; IF picks 5
        /// for 1 and 6 for 0, giving 11; SUMIF adds 2 and 4, whose partners 7 and 9 exceed 5,
        /// giving 6; COUNTIF counts 7 and 9 despite the spaces; groups of unequal length leave the
        /// text unchanged yet still return NoError.
        /// </summary>
        [Theory]
        [InlineData("SUM(├1,2┤+├3,4┤)*2", "10*2")]
        [InlineData("SUM(IF(├1,0┤,5,6))+1", "11+1")]
        [InlineData("SUMIF(├3,7,9┤,\">5\",├1,2,4┤)", "6")]
        [InlineData("COUNTIF(├3, 7, 9┤,\">5\")", "2")]
        [InlineData("SUM(├1,2┤+├3┤)", "SUM(├1,2┤+├3┤)")]
        public void FormulaGroupsAreEvaluatedValueByValue(string formula, string expected)
        {
            Assert.Equal(formulaParseError.NoError, Utilities.ReplaceValuesGroups(ref formula));
            Assert.Equal(expected, formula);
        }

        [Fact]
        public void AnErrorShowsTheTextsItsTypeNameSelects()
        {
            // The class name selects the type, module, action and cause texts, and the constructor
            // argument is formatted into the cause.
            var limit = new ExceptionSecurityAdminImportExceedsLicenseMaxItems("500");
            Assert.Equal(RscErrorMessages.ErrTypeSecurity, limit.ErrType);
            Assert.Equal(RscErrorMessages.ErrModuleAdmin, limit.ErrModule);
            Assert.Equal(RscErrorMessages.ErrActionImport, limit.ErrAction);
            Assert.Equal(string.Format(RscErrorMessages.ErrCauseImportExceedsLicenseMaxItems, "500"), limit.ErrCause);

            // Both the cause and the advice come from the LicenseExpired entries.
            var expired = new ExceptionDataContractReadLicenseExpired();
            Assert.Equal(RscErrorMessages.ErrCauseLicenseExpired, expired.ErrCause);
            Assert.Equal(RscErrorMessages.ErrAdviceLicenseExpired, expired.ErrAdvice);
        }
    }
}
