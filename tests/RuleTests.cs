/*
 * Unlike JobTests, these call DeviceClass, the policies and FormSetting directly, with the shared
 * registry set through Configure. Where a call shows a message box and blocks until it closes,
 * another task clicks its OK.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using SambaPOSExt;
using SmartPayCreditFee;
using Xunit;
using static SmartPay.Tests.Harness;

namespace SmartPay.Tests
{
    /// <summary>
    /// The rules and branches the jobs rest on, in the test runner's own process.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void Purchase_TimesOutAfterTransactionTimeout()
        {
            // Transaction Timeout 0: the stand-in's first poll is still pending, and no second
            // poll is made, so the purchase that it would approve on the next poll is not taken.
            Configure(Approving, "0");
            var device = new DeviceClass(Approving, "POS-09", "Front", "Test Cafe", "Test Vendor");
            var amount = "20.00";
            var real = "20.00";
            double fee = 0;
            // false means no approval was taken; fee and real go by reference and are not checked
            // here.
            Assert.False(device.Purchase(ref amount, "PURCH01", ref fee, ref real));
        }

        [Fact]
        public void ApprovedPurchaseResult_AddsReportedSurcharge()
        {
            // 30 cents adds 0.30; a data object without AmountSurcharge adds nothing.
            Assert.Equal("20.30", Policy.ApplyApprovedPurchaseResult("20.00", "{\"data\":{\"AmountSurcharge\":30}}"));
            Assert.Equal("20.00", Policy.ApplyApprovedPurchaseResult("20.00", "{\"data\":{}}"));
        }

        [Fact]
        public void TransactionTimeout_IsTwoPollsASecond_Or45()
        {
            Configure(Approving, "10");
            // 10 seconds gives 20 polls; text that is not a whole number and a missing value both
            // give 45.
            Assert.Equal(20, Policy.LoadTransactionTimeoutIterations());
            Configure(Approving, "ten");
            Assert.Equal(45, Policy.LoadTransactionTimeoutIterations());
            Configure(Approving);
            Assert.Equal(45, Policy.LoadTransactionTimeoutIterations());
        }

        [Fact]
        public void FailedPollingDownload_IsNotCompleted()
        {
            // Nothing is expected to listen on this local port, so the download fails and the
            // fallback answer is checked.
            var answer = PollingPolicy.SafeDownloadPollingResponse(new WebClient(), "http://127.0.0.1:9/POS/Poll/1");
            Assert.NotEqual("COMPLETED", (string)JObject.Parse(answer)["transactionStatus"]);
        }

        [Fact]
        public void Activation_RefusesWithoutAValidLicence()
        {
            // false keeps the delete from throwing when the key is absent, so no licence is
            // present.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\CloudSync", false);
            // EnsureActivated blocks in its message box, so another task waits for OK and clicks
            // it; Wait passes on that task's failure.
            var dismiss = Task.Run(() => Click("OK"));
            Assert.False(ActivationPolicy.EnsureActivated());
            dismiss.Wait();

            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\CloudSync\1.0"))
            {
                key.SetValue("License Key", "key");
                // A pass encrypted under another key, whose text is not this machine's id, must be
                // refused too, whether decrypting throws or gives other text.
                key.SetValue("License Pass", StringCipher.Encrypt("processor", "another key"));
            }
            dismiss = Task.Run(() => Click("OK"));
            Assert.False(ActivationPolicy.EnsureActivated());
            dismiss.Wait();
            // Removed again so later tests start without a licence.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\CloudSync", false);
        }

        static Control Field(Form form, string name)
        {
            // Find searches nested controls too, and Single throws unless exactly one control has
            // that name.
            return form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void FormSetting_SaveIsReadBackByLoadSettings()
        {
            Configure(Approving);
            using (var form = new FormSetting())
            {
                // Show raises Load, which fills the boxes from the registry before the edits.
                form.Show();
                Field(form, "textBoxRegistryID").Text = "POS-42";
                Field(form, "textBoxSmartPayUrl").Text = "http://127.0.0.1:8800/";
                ((CheckBox)Field(form, "checkBoxLiveMode")).Checked = true;
                ((Button)Field(form, "buttonSave")).PerformClick();
            }

            using (var form = new FormSetting())
            {
                form.Show();
                // Business Name comes from Configure and survives the save, which writes every box
                // back as shown.
                Assert.Equal("Test Cafe", Field(form, "textBoxBusinessName").Text);
                // Closing without Save must leave POS-42 in the registry.
                Field(form, "textBoxRegistryID").Text = "not saved";
                form.Close();
            }

            // LoadSettings reads the same key that Save wrote.
            var device = new DeviceClass();
            device.LoadSettings();
            Assert.Equal("POS-42", device.RegistryID);
            Assert.Equal("http://127.0.0.1:8800/", device.BaseUrl);
            // Live Mode is stored as lowercase text, not as a boolean.
            Assert.Equal("true", Registry.LocalMachine.OpenSubKey(@"Software\SmartPay App\Configuration").GetValue("Live Mode"));
        }
    }
}
