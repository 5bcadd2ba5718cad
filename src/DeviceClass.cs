/*
 * Drives card payments against a remote terminal service over HTTP form posts. Connection details
 * live in DeviceClass properties, which come either from constructor arguments or from the local
 * machine registry. Purchase and Refund each post a transaction request to BaseUrl and read a JSON
 * reply. A purchase reply may carry its result at once; otherwise both methods follow a polling
 * URL from the reply until the transaction completes or an iteration cap runs out. The register,
 * business and vendor values must be set before any transaction call, since every request sends
 * them. PaymentClass is a separate property bag with no behaviour.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using System.Windows.Forms;
using System.IO;
using SmartPayCreditFee;

using Newtonsoft.Json.Linq;
using Microsoft.Win32;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace SambaPOSExt
{
    /// <summary>
    /// Holds no connection between calls: each request builds its own WebClient and reads the
    /// public properties at the moment it sends.
    /// </summary>
    public class DeviceClass
    {
         public string RegistryID { get;  set;}

         public string RegistryName{get; set;}

         public string BusinessName{get; set;}
        
         public string VendorName{get; set;}

         public string PairingCode{get; set;}

         public string BaseUrl{get; set;}

         /// <summary>
         /// Backing field for TxtBoxAmount. Purchase's ref parameter of the same name hides it, so
         /// Purchase never writes this field.
         /// </summary>
         string txtBoxAmount; 

        public DeviceClass()
        {
            // Only this constructor sets a fixed default target. The registry and name values stay
            // null until they are set or loaded with LoadSettings.
            BaseUrl = "http://terminals-dev.smart-connect.cloud/";
        }

        public DeviceClass(string url)
        {
            BaseUrl = url;
        }

        public DeviceClass(string url, bool preload)
        {
            BaseUrl = url;

            // When preload is true, only the four identity values are read from the registry; the
            // pairing code is not, and BaseUrl stays the passed url. Each ternary yields the
            // stored text, or an empty string when LoadRegistry finds nothing.
            if (preload)
            {
                RegistryID = (LoadRegistry("SmartPay App", "Configuration", "Registry ID") != "") ? LoadRegistry("SmartPay App", "Configuration", "Registry ID") : "";
                RegistryName = (LoadRegistry("SmartPay App", "Configuration", "Registry Name") != "") ? LoadRegistry("SmartPay App", "Configuration", "Registry Name") : "";
                BusinessName = (LoadRegistry("SmartPay App", "Configuration", "Business Name") != "") ? LoadRegistry("SmartPay App", "Configuration", "Business Name") : "";
                VendorName = (LoadRegistry("SmartPay App", "Configuration", "Vendor Name") != "") ? LoadRegistry("SmartPay App", "Configuration", "Vendor Name") : "";
            }
        }

        public DeviceClass(string url, string registryID, string registryName, string businessName, string vendorName)
        {
            BaseUrl = url;
            RegistryID = registryID;
            RegistryName= registryName;
            BusinessName = businessName;
            VendorName = vendorName;
        }

        /// <summary>
        /// Overwrites all identity values and BaseUrl from the registry, replacing anything passed
        /// to a constructor. A missing value becomes an empty string, and that includes BaseUrl
        /// itself.
        /// </summary>
        public void LoadSettings()
        {
            RegistryID = (LoadRegistry("SmartPay App", "Configuration", "Registry ID") != "") ? LoadRegistry("SmartPay App", "Configuration", "Registry ID") : "";
            RegistryName = (LoadRegistry("SmartPay App", "Configuration", "Registry Name") != "") ? LoadRegistry("SmartPay App", "Configuration", "Registry Name") : "";
            BusinessName = (LoadRegistry("SmartPay App", "Configuration", "Business Name") != "") ? LoadRegistry("SmartPay App", "Configuration", "Business Name") : "";
            VendorName = (LoadRegistry("SmartPay App", "Configuration", "Vendor Name") != "") ? LoadRegistry("SmartPay App", "Configuration", "Vendor Name") : "";
            PairingCode = (LoadRegistry("SmartPay App", "Configuration", "Pairing Code") != "") ? LoadRegistry("SmartPay App", "Configuration", "Pairing Code") : "";
	        // The Live Mode value must be text Convert.ToBoolean accepts, such as "True" or
	        // "false". A missing value falls back to "false", but any other text throws out of
	        // LoadSettings.
	        bool isLiveMode = Convert.ToBoolean((LoadRegistry("SmartPay App", "Configuration", "Live Mode") != "") ? LoadRegistry("SmartPay App", "Configuration", "Live Mode") : "false");

            // In either branch, BaseUrl is read from the same URL value under the Configuration
            // subkey.
            if (!isLiveMode)  BaseUrl = LoadRegistry("SmartPay App", "Configuration", "SmartPay URL"); 
            else BaseUrl = LoadRegistry("SmartPay App", "Configuration", "SmartPay URL");
 		}

        /// <summary>
        /// Reads HKLM\Software\appName\version\key_ read-only, with version naming the subkey below
        /// the app key. A missing subkey, a missing value or any exception gives an empty string,
        /// so callers cannot tell an absent value from an empty one.
        /// </summary>
        private string LoadRegistry(string appName, string version, string key_)
        {
            try
            {
                RegistryKey customRegKey;
                customRegKey = Registry.LocalMachine.OpenSubKey("Software", false);
                customRegKey = customRegKey.OpenSubKey(appName, false);
                if (customRegKey == null) return "";
                customRegKey = customRegKey.OpenSubKey(version, false);
                if (customRegKey == null) return "";
                // GetValue's default of "" covers an absent value, and Convert.ToString turns a
                // non-string value such as a DWORD into text.
                return Convert.ToString(customRegKey.GetValue(key_, ""));
            }
            catch (Exception)
            {
                return "";
            }
        }

        private void UpdateLog(string message)
        {
        }

        /// <summary>
        /// Asks the service for terminal status: posts a Terminal.GetStatus request, waits two
        /// seconds, then reads the polling URL. Returns true only when that poll reports COMPLETED.
        /// Any other status, an empty reply or any exception leads to a half-second pause and
        /// false.
        /// </summary>
        private bool GetTerminal()
        {
            NameValueCollection _request = new NameValueCollection();
            _request.Add("POSRegisterID", RegistryID);
            _request.Add("POSBusinessName", BusinessName);
            _request.Add("POSVendorName", VendorName);
	    _request.Add("TransactionMode", "ASYNC");
            _request.Add("TransactionType", "Terminal.GetStatus");

            string _url = BaseUrl + "POS/Transaction";

            string _response ="";
            try
            {
                using (WebClient _webClient = new WebClient())
                {
                    _webClient.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    byte[] responseBytes = _webClient.UploadValues(_url, _request);
                    Thread.Sleep(100);
                    // The reply bytes are decoded as ASCII, so any non-ASCII characters in the
                    // JSON come out as '?'.
                    _response = System.Text.Encoding.ASCII.GetString(responseBytes);
                }

                if (_response == "") return false;

                JObject o = JObject.Parse(_response);
                // A reply without data or PollingUrl throws a NullReferenceException here, which
                // the catch turns into false.
                string _pollingUrl = o.SelectToken("data").SelectToken("PollingUrl").ToString();

                Thread.Sleep(2000);

                // The loop body runs at most once: it returns on COMPLETED and breaks on any other
                // status.
                while (true)
                {
                    using (WebClient webClient2 = new WebClient())
                        _response = webClient2.DownloadString(_pollingUrl);

                    o = JObject.Parse(_response);
                    string stsPooling = o.SelectToken("transactionStatus").ToString();

                    
                    if (stsPooling.ToUpper() == "COMPLETED")
                    {

                        
                        return true;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
                
            }

            Thread.Sleep(500);

            return false;

        }

        /// <summary>
        /// Exposes the backing field to other callers; Purchase does not update it.
        /// </summary>
        public string TxtBoxAmount
        {
            get {  return txtBoxAmount; }
            set { txtBoxAmount=value; }
        }
        
        /// <summary>
        /// Sends a card purchase and returns true only on an accepted result. txtBoxAmount is read
        /// as the requested amount and, on success, replaced by the text
        /// ApplyApprovedPurchaseResult returns. fee receives the surcharge in currency units, and
        /// realAmount is only passed on to that call. The method blocks its caller, pumping Windows
        /// messages while it waits.
        /// </summary>
        public bool Purchase(ref string txtBoxAmount, string txnReference, ref double fee, ref string realAmount)
        {
            // Converts the amount text to whole cents by padding to two decimals and dropping the
            // point: "12" becomes "12.00" then "1200", and "12.5" becomes "12.50" then "1250". A
            // null amount throws here, before any try block.
            string amount= txtBoxAmount;
            if (!amount.Contains(".")) amount += ".00";

            string decimalValue = amount.Substring(amount.IndexOf(".") + 1);
            if (decimalValue.Length < 2) amount += "0";
            amount = amount.Replace(".", "");
            Thread.Sleep(500);
            
            NameValueCollection _request = new NameValueCollection();
            _request.Add("POSRegisterID", RegistryID);
            _request.Add("POSBusinessName", BusinessName);
            _request.Add("POSVendorName", VendorName);
            _request.Add("TransactionType", "Card.Purchase");
            _request.Add("AmountTotal", amount);

            string _url = BaseUrl + "/POS/Transaction";

            string _response = "";
            try
            {
                // ServicePointManager is process-wide, so forcing TLS 1.2 here also applies to
                // other HTTP calls made later in the process.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    Uri uri = new Uri(_url);
                    bool exit_ = false; 

                    // Runs when the upload ends. On success it keeps the UTF-8 reply in _response
                    // and writes it to a text file under C:, ignoring write failures. In every
                    // case it sets exit_ so the wait loop below can stop. On error or cancellation
                    // _response stays empty.
                    webClient.UploadValuesCompleted += new UploadValuesCompletedEventHandler((sender, e) =>
                    {
                        if (e.Error != null)
                        {
                            Console.WriteLine($"Error: {e.Error.Message}");
                        }
                        else if (!e.Cancelled)
                        {
                            byte[] result = e.Result;
                            string responseString = Encoding.UTF8.GetString(result);
                            try { File.WriteAllText("C:\\SmartPay App\\smartpay-respnse.txt", responseString); } catch (Exception) { }
                            _response = responseString;
                            Console.WriteLine(responseString);
                        }
                        exit_ = true;
                    });
                    // UploadValuesAsync only starts the upload, so Wait returns once the upload
                    // has begun. The loop then pumps the message queue with DoEvents until the
                    // handler sets exit_, and Volatile.Read makes the handler's write visible to
                    // this thread.
                    Task task = Task.Run(() => webClient.UploadValuesAsync(uri, _request));
                    task.ConfigureAwait(false);
                    task.Wait();
                    while (!Volatile.Read(ref exit_))
                    {
                        Application.DoEvents();
                    }

                }
            }
            catch (Exception)
            {
            }

            // An empty reply here means the upload failed, was cancelled or threw.
            if (_response == "") return false;
            JObject o;
            string stsPooling="";
            int _wait = 0;

            o = JObject.Parse(_response);

            _wait = 0;

            double resultAmount;
            try {
                JToken data = o.SelectToken("data");
                // A reply whose data already holds TransactionResult is final. Only OK, ACCEPTED
                // or OK-ACCEPTED, in any case, count as success; any other value returns false
                // without polling.
                if (data["TransactionResult"] != null)
                {
                    string _tr = (string)data["TransactionResult"];
                    _tr = _tr.ToUpper();
                    if (_tr == "OK" || _tr == "ACCEPTED" || _tr == "OK-ACCEPTED") {

                        // AmountTotal is in cents, so 1250 becomes 12.50 and is formatted as
                        // "12.50". Values of 1000 or more gain the culture's group separator, so
                        // 125000 becomes "1,250.00".
                        resultAmount = Convert.ToDouble(o.SelectToken("data").SelectToken("AmountTotal").ToString()) / 100;

                        txtBoxAmount = resultAmount.ToString("#,##0.00");

                        try
                        {
                            // A present AmountSurcharge is also in cents, so 150 gives a fee of
                            // 1.50. When it is absent or cannot be converted, fee is 0.
                            JToken surcharge = o.SelectToken("data").SelectToken("AmountSurcharge");
                            if (surcharge != null)
                            {
                                fee = Convert.ToDouble(o.SelectToken("data").SelectToken("AmountSurcharge").ToString()) / 100;
                            }
                            else
                            {
                                fee = 0;
                                resultAmount += fee;
                            }
                        }
                        catch (Exception) { 
                            fee = 0;
                            resultAmount += fee;
                        }

                        // belt and braces -- in case wrong propery is given
                        if (Math.Abs(Convert.ToDouble(txtBoxAmount) - resultAmount) > 0.00)
                        {
                            fee = Math.Abs(Convert.ToDouble(txtBoxAmount) - resultAmount);
                        }
                        
                        txtBoxAmount = resultAmount.ToString("#,##0.00");


                        Application.DoEvents();
                        Thread.Sleep(10);

                        // The amount the caller gets back through ref is this return value, which
                        // replaces the formatted amounts assigned above.
                        txtBoxAmount = SmartPayCreditFee.Policy.ApplyApprovedPurchaseResult(realAmount, _response);
                        return true;
                    }

                    else return false;
                }
                // Without TransactionResult, the reply must carry data.PollingUrl. If either is
                // missing, the exception lands in the outer catch and Purchase returns false.
                string _pollingUrl = o.SelectToken("data").SelectToken("PollingUrl").ToString();
                // Each poll reply overwrites pool.txt in the application's startup folder, so only
                // the latest reply is kept; write failures are ignored.
                var pollingLogPath = Application.StartupPath + "\\pool.txt";
                do
                {
                    using (WebClient webClient = new WebClient())
                    {
                        _response = SmartPayCreditFee.PollingPolicy.SafeDownloadPollingResponse(webClient, _pollingUrl);
                        try { File.WriteAllText(pollingLogPath, _response); } catch (Exception) { }
                    }

                    o = JObject.Parse(_response);
                    stsPooling = o.SelectToken("transactionStatus").ToString();
                    // fee is reset on every poll, so a false return leaves it at 0 once a poll
                    // reply has been parsed.
                    fee = 0;
                    if (stsPooling.ToUpper() == "COMPLETED")
                    {
                        // Once the status is COMPLETED, the result is matched by substring.
                        // ACCEPTED or SUCCESS approves, CANCELLED or DECLINED stops with false,
                        // and any other completed result keeps polling until the cap.
                        stsPooling = o.SelectToken("data").SelectToken("TransactionResult").ToString().ToUpper();
                        if (stsPooling.Contains("ACCEPTED") || stsPooling.Contains("SUCCESS"))
                        {
                            resultAmount = Convert.ToDouble(o.SelectToken("data").SelectToken("AmountTotal").ToString()) / 100;

                            txtBoxAmount = resultAmount.ToString("#,##0.00");

                            try
                            {
                                JToken surcharge = o.SelectToken("data").SelectToken("AmountSurcharge");
                                if (surcharge != null)
                                {
                                    fee = Convert.ToDouble(o.SelectToken("data").SelectToken("AmountSurcharge").ToString()) / 100;
                                }
                                else
                                {
                                    fee = 0;
                                    resultAmount += fee;
                                }
                            }
                            catch (Exception) { 
                                fee = 0;
                                resultAmount += fee;
                            }

                            txtBoxAmount = resultAmount.ToString("#,##0.00");


                            Application.DoEvents();
                            Thread.Sleep(10);

                            txtBoxAmount = SmartPayCreditFee.Policy.ApplyApprovedPurchaseResult(realAmount, _response);
                            return true;
                        }
                        if (stsPooling.Contains("CANCELLED")) return false;
                        if (stsPooling.Contains("DECLINED")) return false;
                    }

                    Application.DoEvents();
                    Thread.Sleep(500);
                    _wait += 1;
                    // The cap comes from LoadTransactionTimeoutIterations. With a cap of 60, for
                    // example, polling stops after 60 rounds of at least half a second each: about
                    // 30 seconds plus request time.
                    if (!(_wait < SmartPayCreditFee.Policy.LoadTransactionTimeoutIterations()))
                    {
                        return false;
                    }
                }
                while (true);
            }

            catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Sends a card refund and waits for its result. Unlike Purchase, amount is sent exactly as
        /// given, with no cent conversion. The post is synchronous, so a network or HTTP error
        /// returns false at once.
        /// </summary>
        public bool Refund(string amount, string txnReference)
        {

            Thread.Sleep(500);
            NameValueCollection _request = new NameValueCollection();
            _request.Add("POSRegisterID", RegistryID);
            _request.Add("POSBusinessName", BusinessName);
            _request.Add("POSVendorName", VendorName);
	    _request.Add("TransactionMode", "ASYNC");
            _request.Add("TransactionType", "Card.Refund");
            _request.Add("AmountTotal", amount);
            
            string _url = BaseUrl + "/POS/Transaction";

            string _response="";
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                using (WebClient _webClient = new WebClient())
                {
                    _webClient.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    byte[] responseBytes = _webClient.UploadValues(_url, _request);
                    _response = Encoding.ASCII.GetString(responseBytes);
                }
            }
            catch
            {
                return false;
            }

            if (_response == "") return false;
            // Parsing happens outside any try block, so a reply that is not valid JSON throws out
            // of Refund instead of returning false.
            JObject o = JObject.Parse(_response);
            string stsPooling;
            int _wait=0;



            try
            {
                string _pollingUrl = o.SelectToken("data").SelectToken("PollingUrl").ToString();
                
                // Polls every half second and gives up after 45 rounds, at least about 22.5
                // seconds plus request time. A COMPLETED status whose result matches none of the
                // substrings keeps polling.
                do
                {
                    using (WebClient webClient = new WebClient())
                        _response = webClient.DownloadString(_pollingUrl);

                    o = JObject.Parse(_response);
                    stsPooling = o.SelectToken("transactionStatus").ToString();
                    if (stsPooling.ToUpper() == "COMPLETED")
                    {
                        stsPooling = o.SelectToken("data").SelectToken("TransactionResult").ToString().ToUpper();
                        if (stsPooling.Contains("ACCEPTED") || stsPooling.Contains("SUCCESS")) return true;
                        if (stsPooling.Contains("CANCELLED")) return false;
                        if (stsPooling.Contains("DECLINED")) return false;
                    }
                    Thread.Sleep(500);
                    _wait += 1;
                    if (!(_wait < 45))
                    {
                        return false;
                    }
                }
                while (true);
            }
            catch (Exception)
            {
                return false;
            }
        }

       /// <summary>
       /// Matches the RemoteCertificateValidationCallback shape and accepts a server certificate
       /// only when sslPolicyErrors reports no errors.
       /// </summary>
       public bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
         return sslPolicyErrors == SslPolicyErrors.None;
        }
    }



    /// <summary>
    /// Holds one payment's values as plain settable properties, with no logic of its own.
    /// </summary>
    public class PaymentClass
    {
        public string order { get; set; }
        public string amount { get; set; }
        public string status { get; set; }
        public string unique { get; set; }
        public bool refund { get; set; }
        public bool scroll { get; set; }
        public double fee { get; set; }
        public double real { get; set; }
    }
}
