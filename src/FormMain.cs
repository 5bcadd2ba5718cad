/*
 * Runs one card purchase or refund for an order handed in by the caller and reports the outcome in
 * a JSON result file that the point-of-sale side picks up. The constructor stores order, amount,
 * unique id and pay type and enables only the matching action button, and Load builds the device
 * client and fills the detail box. Purchase and Refund call the device and then record the result
 * through SaveLogs or UpdateTransaction, which share the resultFinalized flag, so the closing
 * handlers that also call SaveLogs cannot overwrite an earlier result. The form then ends by
 * killing the process, by Application.Exit, or through timer1.
 */
using GraphQL;
using GraphQL.Client.Http;
using GraphQL.Client.Serializer.Newtonsoft;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using SambaPasyment;
using SmartPayCreditFee;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SambaPOSExt
{
    public partial class FormMain : Form
    {
        #region Windows 11 dwmapi bits

        /// <summary>
        /// Attribute id that DwmSetWindowAttribute uses for the window corner preference;
        /// OnHandleCreated passes it together with DWMWCP_ROUND.
        /// </summary>
        private const int DWMWA_WINDOW_CORNER_PREFERENCE = 33;

        [DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern long DwmSetWindowAttribute(IntPtr hwnd, System.Int32 attribute, ref System.Int32 pvAttribute, System.Int32 cbAttribute);

        /// <summary>
        /// Values accepted for the corner preference attribute; only DWMWCP_ROUND is used here.
        /// </summary>
        public enum DWM_WINDOW_CORNER_PREFERENCE : int
        {
            DWMWCP_DEFAULT = 0,
            DWMWCP_DONOTROUND = 1,
            DWMWCP_ROUND = 2,
            DWMWCP_ROUNDSMALL = 3,
        };

        #endregion

        /// <summary>
        /// Outcome of the last device Purchase or Refund call; UpdateTransaction and FormClosing
        /// read it to fill the status field.
        /// </summary>
        bool result;
        /// <summary>
        /// Mirrors textBoxAdjust.Text through textBoxAdjust_TextChanged, and is passed by ref to
        /// device.Purchase, which can change it.
        /// </summary>
        string txtBoxAmount = "";
        string txtBoxDetail = "";
        /// <summary>
        /// Seeded with the purchase amount and passed by ref to device.Purchase; the purchase fee
        /// is computed from the difference between the two amounts.
        /// </summary>
        string realAmount = "";

        public FormMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting textBoxAdjust.Text below fires textBoxAdjust_TextChanged, which was wired in
        /// InitializeComponent, so txtBoxAmount already holds the box text before Load runs.
        /// </summary>
        public FormMain(string unique, string orderID, string amount, string paytype, bool debugging)
        {
            InitializeComponent();
            OrderID = orderID;
            Amount = amount;
            Unique = unique;
            PayType = paytype;

            // When the amount is empty, the box shows the pay type text instead of a number.
            textBoxAdjust.Text = Amount == "" ? paytype : amount;

            Text = "BELVOZA Payment";

            // Any pay type other than "purchase", including an empty or unknown one, leaves only
            // Refund enabled.
            if (paytype == "purchase")
            {
                buttonPurchase.Enabled = true;
                buttonRefund.Enabled = false;
            }
            else
            {
                buttonPurchase.Enabled = false;
                buttonRefund.Enabled = true;
            }

        }

        private string _host = "";
        private string _port = "";
        private string _user = "";
        private string _pass = "";
        private string _dept = "";
        private string _terminal = "";
        private string _client = "";
        private string _type = "";
        public string totalOrder = "";
        /// <summary>
        /// Set to true once a device call or a result write has happened; FormClosing checks it.
        /// </summary>
        private bool boolDone = false;

        private RoundButton buttonSetting;
        private RoundButton buttonRefund;

        private RoundButton buttonPurchase;

        private TextBox textBoxDetail;
        private System.Windows.Forms.Timer timer1;
        private Label label1;
        private TextBox textBoxAdjust;
        private System.Windows.Forms.Timer timer2;

        /// <summary>
        /// Null until FormMain_Load runs, so the Purchase, Refund and Setting paths depend on Load
        /// having created it.
        /// </summary>
        private DeviceClass device;
        public string OrderID { get; set; }
        public string Amount { get; set; }
        public string Unique { get; set; }
        public string PayType { get; set; }

        /// <summary>
        /// Writes the result file the till reads. The finalization flag is set before any write, so
        /// a failed or timed-out write still makes every later call return early, including those
        /// from FormClosing and FormClosed. The recorded fee is the one the caller passes.
        /// </summary>
        public void SaveLogs(string amount, bool status, bool refund, double fee, double real, bool scroll = false)
        {
            // Only the first finalization may write the transaction JSON.
            if (resultFinalized)
                return;
            // The flag is set before the write loop, so even if every write attempt fails, later
            // calls still return early.
            resultFinalized = true;
            boolDone = true;
            var data = new PaymentClass();
            data.order = OrderID;
            data.amount = amount;
            data.fee = fee;
            data.status = status ? "true" : "false";
            data.unique = Unique;
            data.refund = refund;
            data.scroll = scroll;
            data.real = real;

            var json = JsonConvert.SerializeObject(data);
            // Fixed absolute path; UpdateTransaction and FormClosing write under
            // Application.StartupPath instead.
            var path = @"C:\SmartPay App\transaction-smartpay.json";
            var dateTime = DateTime.Now;
            while (true)
            {

                // A missing file is written straight away, without the lock check, because
                // IsFileLocked reports a missing file as locked.
                if (!File.Exists(path))
                {
                    File.WriteAllText(path, json);
                    break;


                }

                var file = new FileInfo(path);
                // When another process holds the file open, the loop keeps retrying and pumps UI
                // messages so the window stays responsive.
                if (!IsFileLocked(file))
                {
                    try
                    {
                        File.WriteAllText(path, json);
                        file = null;
                        break;

                    }
                    catch { }
                }
                file = null;

                // Gives up after about ten seconds of retries, and the result is then not written.
                if (Math.Abs(dateTime.Subtract(DateTime.Now).Seconds) >= 10)
                    break;


                Application.DoEvents();

            }
        }

        /// <summary>
        /// Keeps a running fee per ticket in recorded-fees.json next to the executable. It starts
        /// from an empty array when the file is absent and rewrites the whole file each time;
        /// payfee is passed by ref and returns the updated total.
        /// </summary>
        private void UpdateFee(string id, ref double payfee)
        {
            var path = Application.StartupPath + "\\recorded-fees.json";
            var str = "[]";
            if (File.Exists(path))
            {
                str = File.ReadAllText(path);
            }

            var exists = false;
            var arr = JArray.Parse(str);
            foreach (var s in arr)
            {
                // For a matching ticket, the value of the entry's last token is added to payfee,
                // and the sum is stored back as the entry's amount.
                if (s["ticket"].ToString() == id)
                {
                    exists = true;
                    payfee += (double)s.Last;

                    s["amount"] = payfee;
                }
            }

            if (!exists)
            {
                // The ticket is written as a bare JSON literal, so the id must be numeric text for
                // JObject.Parse to accept it.
                var newData = "{\"ticket\": " + id + ", \"amount\": " + payfee.ToString() + "}";
                var json = JObject.Parse(newData);

                arr.Add(json);


            }



            if ((payfee - 0.2) < 0)
            {
            }

            File.WriteAllText(path, JsonConvert.SerializeObject(arr));


        }

        /// <summary>
        /// Tries an exclusive read open. Any IOException, including FileNotFoundException for a
        /// missing file, is reported as locked.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {

            try
            {
                using (FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    stream.Close();
                }
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }

            //file is not locked
            return false;
        }

        /// <summary>
        /// Posts the order and unique id as a form-encoded body. Assigning the process-wide
        /// ServicePointManager callback affects every later HTTPS request in the process.
        /// </summary>
        private void CleanLog(string orderid, string unique)
        {

            var url = "";
            using (var client = new WebClient())
            {
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate);


                var payload = "order=" + orderid + "&unique=" + unique;


                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                client.UploadString(url, payload);
            }
        }


        public string TxtBoxAmount
        {
            get { return txtBoxAmount; }
            set { txtBoxAmount = value; }
        }

        public string TxtBoxDetail
        {
            get { return txtBoxDetail; }
            set { txtBoxDetail = value; }
        }

        public string RealAmount
        {
            get { return realAmount; }
            set { realAmount = value; }
        }

        private void buttonPurchase_Click(object sender, EventArgs e)
        {
            // A second click while the first card/payment request is still executing is ignored.
            if (purchaseInFlight)
                return;

            purchaseInFlight = true;
            buttonCancel.Enabled = false;

            // Mark this exact order+unique as already attempted immediately before
            // the card/payment request starts.
            PurchaseStartPolicy.MarkPurchaseStarted(OrderID, Unique);
            buttonPurchase.Text = "Processing...";
            buttonPurchase.BackColor = System.Drawing.Color.FromArgb(217, 119, 6);
            buttonPurchase.Enabled = false;
            device.LoadSettings();


            // ".00" is added only when there is no dot, so "12" becomes "12.00" and "12.5" stays
            // "12.5". The device call below gets this padded amount through txtBoxAmount.
            txtBoxAmount = Amount = txtBoxAmount.Contains(".") ? txtBoxAmount : txtBoxAmount + ".00";

            double fee = 0;

            realAmount = txtBoxAmount;
            // device.Purchase can rewrite txtBoxAmount, fee and realAmount through ref, and the
            // values it returns are the ones logged.
            result = device.Purchase(ref txtBoxAmount, "PURCH01", ref fee, ref realAmount);
            boolDone = true;
            Application.DoEvents();
            if (result)
            {

                // UpdateFee accumulates the fee reported by the device. The fee stored in the
                // result file is then recomputed as charged minus real amount, for example 10.30 -
                // 10.00 = 0.30.
                UpdateFee(OrderID, ref fee);
                fee = Convert.ToDouble(txtBoxAmount) - Convert.ToDouble(realAmount);
                SaveLogs(txtBoxAmount, result, false, fee, Convert.ToDouble(realAmount), true);
            }
            else
            {
                fee = 0;
                // On failure the result file gets amount "0.00" and fee 0, but still carries the
                // real amount the device returned.
                SaveLogs("0.00", result, false, fee, Convert.ToDouble(realAmount), true);
            }



            if (result)
            {
                textBoxDetail.Text += "Transaction SUCCESS\r\n";

            }
            else
            {
                textBoxDetail.Text += "Transaction FAILED\r\n";

            }

            // The repaint happens before the three-second pause so the SUCCESS or FAILED line is
            // visible while the thread sleeps.
            Application.DoEvents();
            Thread.Sleep(3000);


            // Killing the process skips FormClosing and FormClosed, so the SaveLogs call above is
            // the only result written on this path.
            Process.GetCurrentProcess().Kill();

        }
        private void ProcessPurchase(string ticketid)
        {
        }

        private void buttonRefund_Click(object sender, EventArgs e)
        {
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // Build 22000 is the first Windows 11 build; older systems keep their default square
            // corners.
            if (Environment.OSVersion.Version.Build < 22000)
                return;

            try
            {
                int attribute = (int)DWM_WINDOW_CORNER_PREFERENCE.DWMWCP_ROUND;
                // The last argument, 4, is the size in bytes of the int attribute. Any failure,
                // such as dwmapi.dll being unavailable, is swallowed.
                DwmSetWindowAttribute(this.Handle, DWMWA_WINDOW_CORNER_PREFERENCE, ref attribute, 4);
            }
            catch { }
        }

        private void FormMain_Load(object sender, EventArgs e)
        {


            buttonPurchase.BackColor = System.Drawing.ColorTranslator.FromHtml("#4C1D95");
            buttonRefund.BackColor = System.Drawing.ColorTranslator.FromHtml("#F5B700");
            timer1.Enabled = false;

            // Application.Exit raises FormClosing, whose SaveLogs call records a failed "0.00"
            // result for a form opened without an order id.
            if (OrderID == "" || OrderID == null)
            {
                Application.Exit();
                return;
            }
            else
            {
                device = new DeviceClass("https://api-dev.smart-connect.cloud/");

                // Only "refund" and "purchase" are printed, upper-cased; any other pay type shows
                // an empty type.
                textBoxDetail.Text = (PayType == "refund" || PayType == "purchase") ? $"Type: {PayType.ToUpper()}" : "Type: ";
                textBoxDetail.Text += "" + "";
                textBoxDetail.Text += "\r\nTotal Amount: " + Amount;
                textBoxDetail.Text += "\r\nStatus: Unpaid\r\n";
                // Re-syncs the working amount with the box, which the constructor has already
                // filled.
                txtBoxAmount = textBoxAdjust.Text;

            }


        }

        /// <summary>
        /// Sends one GraphQL document to the local server with a bearer token and blocks the UI
        /// thread until the reply arrives. It logs the command to command.txt and any errors to
        /// errors.txt, and returns the first property under data. An empty token or any exception,
        /// including a null data object, returns null.
        /// </summary>
        private JToken PostRequest(string token, string command)
        {
            try
            {
                if (token == "")
                    return null;

                var endpointUri = new Uri("http://localhost:9000/api/graphql");

                var options = new GraphQLHttpClientOptions
                {
                    EndPoint = endpointUri,

                };


                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                var graphQLClient = new GraphQLHttpClient(options, new NewtonsoftJsonSerializer(), httpClient);

                var request = new GraphQLRequest
                {

                    Query = command

                };

                var task = Task.Run(() => graphQLClient.SendMutationAsync<dynamic>(request));
                task.ConfigureAwait(false);
                task.Wait();




                File.WriteAllText(Application.StartupPath + "\\command.txt", command);

                var responseContent = (JObject)task.Result.Data;


                File.WriteAllText(Application.StartupPath + "\\errors.txt", task.Result.Errors == null ? "" : task.Result.Errors.ToString());
                System.Threading.Thread.Sleep(100);
                try
                {
                    httpClient = null;
                    task.Dispose();
                    task = null;

                    options = null;
                    graphQLClient.Dispose();
                    graphQLClient = null;
                }
                catch
                {

                }
                return responseContent.First;
            }
            catch
            {
                return null;
            }


        }

        /// <summary>
        /// Same as the token overload, but it has no empty-token check, and it writes both the
        /// command and the response JSON to the named log file in the startup folder.
        /// </summary>
        private JToken PostRequest(string token, string command, string logfile)
        {
            try
            {


                var endpointUri = new Uri("http://localhost:9000/api/graphql");

                var options = new GraphQLHttpClientOptions
                {
                    EndPoint = endpointUri,

                };


                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                var graphQLClient = new GraphQLHttpClient(options, new NewtonsoftJsonSerializer(), httpClient);

                var request = new GraphQLRequest
                {

                    Query = command

                };

                var task = Task.Run(() => graphQLClient.SendMutationAsync<dynamic>(request));
                task.ConfigureAwait(false);
                task.Wait();




                File.WriteAllText(Application.StartupPath + "\\" + logfile, command);

                var responseContent = (JObject)task.Result.Data;


                var text = responseContent.ToString();
                File.AppendAllText(Application.StartupPath + "\\" + logfile, "\r\n" + text);

                File.WriteAllText(Application.StartupPath + "\\errors.txt", task.Result.Errors == null ? "" : task.Result.Errors.ToString());
                System.Threading.Thread.Sleep(100);
                try
                {
                    httpClient = null;
                    task.Dispose();
                    task = null;

                    options = null;
                    graphQLClient.Dispose();
                    graphQLClient = null;
                }
                catch
                {

                }
                return responseContent.First;
            }
            catch
            {
                return null;
            }


        }

        private static string EscapeGraphQL(string value)
        {
            // Backslashes are escaped before quotes so the quote escapes are not doubled; for
            // example a"b becomes a\"b. Null becomes an empty value.
            return value == null ? "" : value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Builds the GraphQL text for one named operation. A missing parameter key throws
        /// KeyNotFoundException, and an unrecognised command type returns the command unchanged
        /// from its initial value.
        /// </summary>
        private string GenerateCommand(string commandType, Dictionary<string, string> param)
        {
            // param (ticketType, terminalName, department, user)
            var command = "";
            switch (commandType)
            {
                case "RegisterTerminal":
                    command = "mutation m{registerTerminal( ticketType:\"" + EscapeGraphQL(param["ticketType"]) + "\", terminal: \"" + EscapeGraphQL(param["terminalName"]) + "\", department: \"" + EscapeGraphQL(param["department"]) + "\", user: \"" + EscapeGraphQL(param["user"]) + "\")}";
                    break;
                case "LoadTerminalTicket":
                    command = "mutation m{loadTerminalTicket(terminalId: \"" + EscapeGraphQL(param["terminalId"]) + "\", ticketId: \"" + EscapeGraphQL(param["ticketId"]) + "\") { id, orders {id, name} } }";
                    break;
                case "UpdateTerminal":
                    command = "mutation {updateTerminalTicket(terminalId:\"" + EscapeGraphQL(param["terminalId"]) + "\", states:[{stateName: \"Status\",state:\"Paid\"}]){id}}";
                    break;
                case "CloseTerminal":
                    command = "mutation m{closeTerminalTicket(terminalId: \"" + EscapeGraphQL(param["terminalId"]) + "\")}";
                    break;
                case "UnregisterTerminal":
                    command = "mutation m {unregisterTerminal(terminalId:\"" + EscapeGraphQL(param["terminalId"]) + "\")}";
                    break;
                case "PayTerminal":
                    // The amount goes in unquoted and unescaped as a numeric literal, and the
                    // payment type is fixed to EFTPOS.
                    command = $"mutation pay" + " {" + $"payTerminalTicket(terminalId:\"" + EscapeGraphQL(param["terminalId"]) + "\", paymentTypeName:\"EFTPOS\", amount: " + param["amount"] + "){ ticketId}" + " }";
                    break;
                case "GetTicket":
                    // ticketId is inserted unquoted, so it must be numeric text to form a valid
                    // query.
                    command = "query { getTicket (id: " + param["ticketId"] + ") {id, uid, type, number, note, totalAmount, remainingAmount, tags {tagName, tag}, states {stateName, state}}}";
                    break;
            }
            return command;
        }


        /// <summary>
        /// Requests a password-grant token from host:port/Token and returns its access_token. An
        /// empty host or port, a non-200 status or any exception returns "".
        /// </summary>
        private string GetToken(string host, string port, string client_id, string username, string password)
        {
            var _url = host + ":" + port + "/";
            if (host == "" || port == "")
                return "";
            try
            {
                var client = new RestClient(_url);

                var request = new RestRequest("Token", Method.Post);

                request.AddParameter("grant_type", "password");
                request.AddParameter("client_id", client_id);
                request.AddParameter("username", username);
                request.AddParameter("password", password);

                request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

                RestResponse response = client.Execute(request);


                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {

                    return "";

                }

                dynamic json = JObject.Parse(response.Content);

                return json.access_token;
            }
            catch
            {
                return "";
            }







        }

        /// <summary>
        /// Reads a value from HKLM\Software\appName\version. The keys are opened writable, so
        /// missing rights, like a missing subkey, end in "".
        /// </summary>
        private string LoadRegitry(string appName, string version, string key_)
        {
            try
            {
                var key = Registry.LocalMachine.OpenSubKey("Software", true);
                key = key.OpenSubKey(appName, true);
                if (key == null) return "";
                key = key.OpenSubKey(version, true);
                if (key == null) return "";
                return Convert.ToString(key.GetValue(key_, ""));
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        public bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Accepts a server certificate only when the TLS check found no policy errors.
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }
        private void buttonSetting_Click(object sender, EventArgs e)
        {
            // Nothing happens unless ActivationPolicy.EnsureActivated succeeds.
            if (!ActivationPolicy.EnsureActivated()) 
                return;
            // TopMost is dropped so the password prompt and the settings dialog can appear above
            // this form.
            TopMost = false;

            var pass = Microsoft.VisualBasic.Interaction.InputBox("Password?", "SambaPOS Payment", "");
            // Any answer other than the fixed password, including a cancelled prompt, leaves the
            // settings closed.
            if (pass != "<settings-password>") return;

            timer2.Enabled = false;
            using (var form = new FormSetting())
            {

                form.ShowDialog();
            }
            TopMost = true;
            // Enabling timer2 after the dialog closes starts its 30-second countdown, after which
            // timer2_Tick exits the application.
            timer2.Enabled = true;
        }

        /// <summary>
        /// Refund counterpart of SaveLogs. It writes under the startup folder, always records fee 0
        /// and refund true, and takes its status from result.
        /// </summary>
        private void UpdateTransaction(string amount)
        {
            if (resultFinalized)
                return;
            resultFinalized = true;
            boolDone = true;

            var data = new PaymentClass();
            data.order = OrderID;
            data.amount = amount;
            data.fee = 0;
            data.status = result ? "true" : "false";
            data.unique = Unique;
            data.refund = true;

            var json = JsonConvert.SerializeObject(data);
            var path = Application.StartupPath + "\\transaction-smartpay.json";
            // This first write runs unconditionally, so an exception here leaves the result
            // unwritten while resultFinalized is already set.
            File.WriteAllText(path, json);
            var dateTime = DateTime.Now;
            while (true)
            {
                var file = new FileInfo(path);
                if (!IsFileLocked(file))
                {
                    try
                    {
                        File.WriteAllText(path, json);
                        file = null;
                        break;
                    }
                    catch { }
                    file = null;
                }
                file = null;

                // The retry loop does not pump messages, so the UI is frozen for up to about
                // fifteen seconds.
                if (Math.Abs(dateTime.Subtract(DateTime.Now).Seconds) >= 15)
                    break;
            }
        }

        private void buttonRefund_Click_1(object sender, EventArgs e)
        {

            buttonRefund.Enabled = false;
            timer2.Enabled = false;
            buttonRefund.Enabled = false;
            device.LoadSettings();
            Cursor = Cursors.WaitCursor;

            // Normalises the box text in the same way as Purchase, so "5" becomes "5.00".
            Amount = textBoxAdjust.Text.Contains(".") ? textBoxAdjust.Text : textBoxAdjust.Text + ".00";

            // On a zero or non-numeric amount the button comes back, but timer2 stays off.
            double refundAmount;
            // On a zero or non-numeric amount, Refund is enabled again but timer2 stays off.
            if (!double.TryParse(Amount, out refundAmount) || refundAmount == 0.00)
            {
                MessageBox.Show("The amount of refund is 0.00. Please, check and adjust the amount of refund");
                buttonRefund.Enabled = true;
                Cursor = Cursors.Default;
                return;

            }

            // Pads a single decimal digit, so "5.5" becomes "5.50". The dot is then removed, and
            // the device receives "550".
            var n = Amount.Substring(Amount.IndexOf(".") + 1);
            if (n.Length < 2) Amount += "0";



            result = device.Refund(Amount.Replace(".", ""), "PURCH01");
            boolDone = true;
            if (result)
            {
                // The result file records the box text as typed, not the padded Amount.
                UpdateTransaction(textBoxAdjust.Text);
                Application.Exit();
            }
            else
            {
                // A failed refund still finalises the result; timer1, enabled below, then closes
                // the form after 2.5 seconds.
                UpdateTransaction("0.00");
            }

            if (result)
                textBoxDetail.Text += "Transaction SUCCESS\r\n";
            else
                textBoxDetail.Text += "Transaction FAILED\r\n";
            Cursor = Cursors.Default;
            timer1.Enabled = true;

        }

        /// <summary>
        /// Also used as the delayed close after a refund, once the result has been shown.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            Cursor = Cursors.Default;
            timer1.Enabled = false;
            Application.Exit();
        }

        private void FormMain_Resize(object sender, EventArgs e)
        {

        }

        private void FormMain_Validated(object sender, EventArgs e)
        {

        }

        private void FormMain_Shown(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Fires only after timer2 has been enabled by buttonSetting_Click.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void FormMain_FormClosed(object sender, FormClosedEventArgs e)
        {

            // A second call after FormClosing returns early, because resultFinalized is already
            // set.
            SaveLogs("0.00", false, false, 0, 0, true);
            try
            {
            }
            catch { }
        }

        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Writes a failed "0.00" result only if nothing has been recorded yet; otherwise
            // SaveLogs returns at once.
            SaveLogs("0.00", false, false, 0, 0, true);
            try
            {
            }
            catch { }
            if (boolDone == false)
            {
                PaymentClass data = new PaymentClass();
                data.order = OrderID;
                data.amount = "0";
                data.status = result ? "true" : "false";
                data.unique = Unique;
                data.refund = true;

                var json = JsonConvert.SerializeObject(data);
                var path = Application.StartupPath + "\\transaction-smartpay.json";
                var dt = DateTime.Now;
                while (true)
                {
                    var file = new FileInfo(path);
                    if (!IsFileLocked(file))
                    {
                        File.WriteAllText(path, json);

                        break;
                    }





                    if (Math.Abs(dt.Subtract(DateTime.Now).Seconds) >= 10)
                        break;
                    Application.DoEvents();
                }
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Records a cancelled payment as a failed "0.00" result before the process is killed.
            SaveLogs("0.00", false, false, 0, 0, true);

            // Ends the process immediately, without raising FormClosing or FormClosed.
            Process.GetCurrentProcess().Kill();

            timer1.Enabled = false;
            timer2.Enabled = false;
            Application.Exit();
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {

        }

        private void textBoxAdjust_TextChanged(object sender, EventArgs e)
        {
            // Keeps txtBoxAmount in step with every edit, so Purchase always charges the current
            // box value.
            txtBoxAmount = textBoxAdjust.Text;

        }
    }
}
