using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SambaPOSExt;

namespace SmartPayCreditFee
{
    public static class Policy
    {
        /// <summary>
        /// The charged total of an approved purchase: the amount asked plus the surcharge the
        /// response reports in data.AmountSurcharge (cents; absent means 0), e.g. "20.00" and 30
        /// give "20.30".
        /// </summary>
        public static string ApplyApprovedPurchaseResult(string realAmount, string response)
        {
            var surcharge = (double?)JObject.Parse(response).SelectToken("data.AmountSurcharge") ?? 0;
            return (Convert.ToDouble(realAmount) + surcharge / 100).ToString("#,##0.00");
        }

        /// <summary>
        /// How many 500 ms polls a purchase waits: two for each second of the "Transaction Timeout"
        /// setting, or 45, as Refund waits, when it is missing or not a number.
        /// </summary>
        public static int LoadTransactionTimeoutIterations()
        {
            int seconds;
            return int.TryParse(Program.LoadRegitry("SmartPay App", "Configuration", "Transaction Timeout"), out seconds) ? seconds * 2 : 45;
        }
    }

    public static class PollingPolicy
    {
        /// <summary>
        /// A failed download does not end the purchase: its answer is not COMPLETED, so the
        /// caller polls again until its timeout.
        /// </summary>
        public static string SafeDownloadPollingResponse(WebClient webClient, string url)
        {
            try
            {
                return webClient.DownloadString(url);
            }
            catch (WebException)
            {
                return "{\"transactionStatus\": \"UNREACHABLE\"}";
            }
        }
    }

    public static class PurchaseStartPolicy
    {
        /// <summary>
        /// Appends this order and unique to purchase-started.json beside the executable.
        /// </summary>
        public static void MarkPurchaseStarted(string orderId, string unique)
        {
            var path = Application.StartupPath + "\\purchase-started.json";
            var arr = JArray.Parse(File.Exists(path) ? File.ReadAllText(path) : "[]");
            arr.Add(new JObject { ["order"] = orderId, ["unique"] = unique });
            File.WriteAllText(path, JsonConvert.SerializeObject(arr));
        }
    }

    public static class ActivationPolicy
    {
        /// <summary>
        /// This copy is activated only when its License Pass, decrypted under its License Key,
        /// is this machine's processor id. Otherwise it says so and returns false.
        /// </summary>
        public static bool EnsureActivated()
        {
            var key = Program.LoadRegitry("CloudSync", "1.0", "License Key");
            var pass = Program.LoadRegitry("CloudSync", "1.0", "License Pass");
            try
            {
                var processor = StringCipher.GetProcessor();
                if (key != "" && pass != "" && processor != "" && StringCipher.Decrypt(pass, key) == processor)
                    return true;
            }
            catch (Exception)
            {
            }

            MessageBox.Show("This copy is not activated. Please contact your supplier to activate it.");
            return false;
        }
    }
}
