/*
 * Launches a payment form from one command-line argument of dash-separated fields, writing a JSON
 * status record next to the executable when the argument is rejected. Main splits the argument
 * into order id, unique number, amount and pay type. It then adds a fixed value to that ticket in
 * a fee ledger through UpdateFee, reads two registry values through LoadRegitry, and runs
 * FormMain. SaveLogs builds a PaymentClass record from its own arguments plus the static OrderID
 * and Unique properties, and retries the write while IsFileLocked reports the file as held.
 * StringCipher does passphrase-based Rijndael encryption and looks up the processor id;
 * LicenseClass is a plain record of four strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace SambaPOSExt
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            bool debugging = false;

            // Each early exit writes a "0.00", not-successful, non-refund record with zero fee and
            // never opens the form; the five-argument SaveLogs overload also shows the reason in a
            // message box.
            if (args.Length == 0)
            {
                SaveLogs("0.00", false, false, 0, "No argument detected");
                return;
            }

            string arguments = args[0];

            if (!arguments.Contains("-"))
            {
                SaveLogs("0.00", false, false, 0, "No separator on arguments detected");
                return;
            }

            // A doubled dash marks a negative amount. "1001-55--12-card" becomes
            // "1001-55-x12-card", so the split still yields four fields and the amount field
            // carries an "x" marker instead of an empty field.
            arguments = arguments.Replace("--", "-x");
            string amount = ""; string orderid = ""; string uniqueNum = ""; string payType = "";

            // The argument must have at least four dash-separated fields.
            if (arguments.Split('-').Length < 4)
            {
                SaveLogs("0.00", false, false, 0, "Missing fields on arguments detected");
                return;
            }
            // Fields map by position: order id, unique number, amount, pay type. Any fields after
            // the fourth are ignored.
            payType = arguments.Split('-')[3];
            amount = arguments.Split('-')[2];
            uniqueNum = arguments.Split('-')[1];
            orderid = arguments.Split('-')[0];

            // Amounts without a decimal point get ".00" appended. For example, "x12" becomes
            // "x12.00"; the marker then forces payType to "refund" before it is stripped, leaving
            // "12.00". "12.5" passes through unchanged.
            amount = amount.Contains(".") ? amount : amount + ".00";
            if (amount.Contains("x")) payType = "refund";
            amount = amount.Replace("x", "");

            // uniqueNum must parse as an Int32, since Convert.ToInt32 throws otherwise; this runs
            // before the form opens, so the ledger is updated even if the payment is never
            // completed.
            UpdateFee(Convert.ToInt32(uniqueNum), 0.03);

            string licenseKey = ""; string licenseSecure = ""; string licenseDate = ""; string directMode = "true";
            // LoadRegitry returns an empty string when the key path or value is absent, so these
            // reads never throw.
            licenseKey = LoadRegitry("CloudSync", "1.0", "License Key");
            licenseSecure = LoadRegitry("CloudSync", "1.0", "License Pass");


            try
            {
                string cq = "";
            }
            catch (Exception)
            {
                SaveLogs("0.00", false, false, 0, "JSON String");
                return;
            }

            if (!debugging)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new FormMain(orderid, uniqueNum, amount, payType, debugging));
            }
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new FormMain(orderid, uniqueNum, amount, payType, debugging));
            }
        }

        /// <summary>
        /// SaveLogs copies OrderID and Unique into every record it writes.
        /// </summary>
        static string OrderID { get; set; }
        static string Amount { get; set; }
        static string Unique { get; set; }
        static string PayType { get; set; }


        /// <summary>
        /// Opening with FileShare.None fails with an IOException whenever any other handle has the
        /// file open, which is taken to mean it is locked.
        /// </summary>
        static bool IsFileLocked(System.IO.FileInfo file)
        {
            // A missing file is not locked: it can be written at once.
            if (!file.Exists) return false;
            try
            {
                using (System.IO.FileStream stream = file.Open(System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None))
                {
                    stream.Close();
                }
            }
            catch (System.IO.IOException)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The record is written as the whole file content, so each call replaces the previous
        /// record rather than appending to it.
        /// </summary>
        static void SaveLogs(string amount, bool status, bool refund, double fee)
        {
            PaymentClass pc = new PaymentClass();
            pc.order = OrderID;
            pc.amount = amount;
            pc.fee = fee;
            pc.status = status ? "true" : "false";
            pc.unique = Unique;
            pc.refund = refund;


            string sc = Newtonsoft.Json.JsonConvert.SerializeObject(pc);

            string path = System.Windows.Forms.Application.StartupPath + "\\transaction-smartpay.json";

            var beginTime = DateTime.Now;

            // The loop retries until a write succeeds. It gives up once the Seconds component of
            // the elapsed span reaches 10; a failed WriteAllText is swallowed and retried.
            while (true)
            {
                var file = new System.IO.FileInfo(path);
                var isLocked = IsFileLocked(file);
                if (!isLocked)
                {
                    try
                    {
                        System.IO.File.WriteAllText(path, sc);
                        file = null;
                        return;
                    }
                    catch
                    {
                    }
                }

                file = null;
                if (!(Math.Abs(beginTime.Subtract(DateTime.Now).Seconds) < 10))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Writes the same record as the four-argument overload, then always shows the state text
        /// in a message box, even when the write gave up.
        /// </summary>
        static void SaveLogs(string amount, bool status, bool refund, double fee,string state_)
        {
            PaymentClass pc = new PaymentClass();
            pc.order = OrderID;
            pc.amount = amount;
            pc.fee = fee;
            pc.status = status ? "true" : "false";
            pc.unique = Unique;
            pc.refund = refund;


            string sc = Newtonsoft.Json.JsonConvert.SerializeObject(pc);

            string path = System.Windows.Forms.Application.StartupPath + "\\transaction-smartpay.json";

            var beginTime = DateTime.Now;

            while (true)
            {
                var file = new System.IO.FileInfo(path);
                var isLocked = IsFileLocked(file);
                if (!isLocked)
                {
                    try
                    {
                        System.IO.File.WriteAllText(path, sc);
                        file = null;
                        break;
                    }
                    catch
                    {
                    }
                }

                file = null;
                if (!(Math.Abs(beginTime.Subtract(DateTime.Now).Seconds) < 10))
                {
                    break;
                }
            }

            System.Windows.Forms.MessageBox.Show("State: "+ state_);
        }

        static List<LicenseClass> GetLicensed()
        {
            return null;
        }

        /// <summary>
        /// Keeps a JSON array of {ticket, amount} objects at a fixed path and adds amount to the
        /// entry for id. A missing file starts as an empty array. For example,
        /// [{"ticket":55,"amount":0.03}] becomes [{"ticket":55,"amount":0.06}] after UpdateFee(55,
        /// 0.03).
        /// </summary>
        static void UpdateFee(long id, double amount)
        {
            string file = @"C:\SmartPay App\recorded-fees.json";

            string fileResp = "[]";

            if (System.IO.File.Exists(file))
            {
                fileResp = System.IO.File.ReadAllText(file);
            }

            var jsonObject = Newtonsoft.Json.Linq.JArray.Parse(fileResp);
            // The invariant culture keeps a dot as the decimal separator, so the hand-built JSON
            // parses on systems whose culture uses a comma.
            string added = "{\"ticket\": " + id.ToString() + ", \"amount\": " + amount.ToString(System.Globalization.CultureInfo.InvariantCulture) + "}";

            var found = false;
            // Every entry with a matching ticket is increased, so duplicate entries all receive
            // the amount. The ticket is compared as a double because the stored values are JSON
            // numbers.
            foreach (var item in jsonObject)
            {
                if ((double)item["ticket"] == id)
                {
                    found = true;
                    item["amount"] = (double)item["amount"] + amount;
                }
            }

            // An id with no existing entry is appended as a new object, so the first call for a
            // ticket records just this amount.
            if (!found)
            {
                Newtonsoft.Json.Linq.JToken json = Newtonsoft.Json.Linq.JObject.Parse(added);
                jsonObject.Add(json);
            }

            System.IO.File.WriteAllText(file, Newtonsoft.Json.JsonConvert.SerializeObject(jsonObject));
        }

        /// <summary>
        /// Reads HKLM\Software\appName\version\key_, opening each level with write access. Any
        /// exception, including denied access, yields an empty string, as does a missing key or
        /// value.
        /// </summary>
        internal static string LoadRegitry(string appName, string version, string key_)
        {
            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software", true);
                key = key.OpenSubKey(appName, true);
                if (key == null) return "";
                key = key.OpenSubKey(version, true);
                if (key == null) return "";
                return Convert.ToString(key.GetValue(key_, ""));
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Matches the RemoteCertificateValidationCallback signature and accepts a server
        /// certificate only when the TLS stack reported no policy errors.
        /// </summary>
        public static bool ValidateServerCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }
    }

    /// <summary>
    /// Keysize sets both the derived key length and the Rijndael block size, so blocks and IVs are
    /// 32 bytes rather than the 16 bytes AES uses. Output from this class therefore decrypts only
    /// with the same settings.
    /// </summary>
    public static class StringCipher
    {
        // This constant is used to determine the keysize of the encryption algorithm in bits.
        // We divide this by 8 within the code below to get the equivalent number of bytes.
        private const int Keysize = 256;

        // This constant determines the number of iterations for the password bytes generation function.
        private const int DerivationIterations = 1000;

        /// <summary>
        /// Returns Base64 of salt(32) + IV(32) + ciphertext. Even an empty plaintext pads to one
        /// 32-byte block, giving 96 bytes, or 128 Base64 characters.
        /// </summary>
        public static string Encrypt(string plainText, string passPhrase)
        {
            // Salt and IV is randomly generated each time, but is preprended to encrypted cipher text
            // so that the same Salt and IV values can be used when decrypting.  
            var saltStringBytes = Generate256BitsOfRandomEntropy();
            var ivStringBytes = Generate256BitsOfRandomEntropy();
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            using (var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations))
            {
                var keyBytes = password.GetBytes(Keysize / 8);
                using (var symmetricKey = new RijndaelManaged())
                {
                    // Setting the block size to 256 is what allows the 32-byte IV from
                    // Generate256BitsOfRandomEntropy to be accepted by CreateEncryptor.
                    symmetricKey.BlockSize = Keysize;
                    symmetricKey.Mode = CipherMode.CBC;
                    symmetricKey.Padding = PaddingMode.PKCS7;

                    using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, ivStringBytes))
                    {

                        using (var memoryStream = new System.IO.MemoryStream())
                        {
                            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                            {
                                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                                cryptoStream.FlushFinalBlock();

                                // The salt and IV go first so Decrypt can slice them off at fixed
                                // 32-byte offsets.
                                var cipherTextBytes = saltStringBytes;
                                cipherTextBytes = cipherTextBytes.Concat(ivStringBytes).ToArray();
                                cipherTextBytes = cipherTextBytes.Concat(memoryStream.ToArray()).ToArray();

                                memoryStream.Close();
                                cryptoStream.Close();

                                return Convert.ToBase64String(cipherTextBytes);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The key is re-derived from the passphrase and the stored salt with the same iteration
        /// count. A wrong passphrase or altered bytes usually surface as a CryptographicException
        /// from the padding check, and input that is not Base64 throws FormatException.
        /// </summary>
        public static string Decrypt(string cipherText, string passPhrase)
        {
            // Get the complete stream of bytes that represent:
            // [32 bytes of Salt] + [32 bytes of IV] + [n bytes of CipherText]
            var cipherTextBytesWithSaltAndIv = Convert.FromBase64String(cipherText);

            // Get the saltbytes by extracting the first 32 bytes from the supplied cipherText bytes.
            var saltStringBytes = cipherTextBytesWithSaltAndIv.Take(Keysize / 8).ToArray();

            // Get the IV bytes by extracting the next 32 bytes from the supplied cipherText bytes.
            var ivStringBytes = cipherTextBytesWithSaltAndIv.Skip(Keysize / 8).Take(Keysize / 8).ToArray();
            // Get the actual cipher text bytes by removing the first 64 bytes from the cipherText string.
            var cipherTextBytes = cipherTextBytesWithSaltAndIv.Skip((Keysize / 8) * 2).Take(cipherTextBytesWithSaltAndIv.Length - ((Keysize / 8) * 2)).ToArray();

            using (var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations))
            {
                var keyBytes = password.GetBytes(Keysize / 8);
                using (var symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.BlockSize = Keysize;
                    symmetricKey.Mode = CipherMode.CBC;
                    symmetricKey.Padding = PaddingMode.PKCS7;
                    using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivStringBytes))
                    {
                        using (var memoryStream = new System.IO.MemoryStream(cipherTextBytes))
                        {
                            using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                            {
                                using (var streamReader = new System.IO.StreamReader(cryptoStream, Encoding.UTF8))
                                {
                                    return streamReader.ReadToEnd();
                                }
                            }
                        }
                    }
                }
            }
        }

        private static byte[] Generate256BitsOfRandomEntropy()
        {
            var randomBytes = new byte[32]; // 32 Bytes will give us 256 bits.
            using (var rngCsp = new RNGCryptoServiceProvider())
            {
                // Fill the array with cryptographically secure random bytes.
                rngCsp.GetBytes(randomBytes);
            }
            return randomBytes;
        }

        /// <summary>
        /// Queries WMI for Win32_Processor and returns the ProcessorId of the first result, or an
        /// empty string when the query returns nothing.
        /// </summary>
        public static string GetProcessor()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select ProcessorId From Win32_processor");
            ManagementObjectCollection info = searcher.Get();
            string toret = "";
            foreach (ManagementObject obj in info)
            {
                toret = obj["ProcessorId"].ToString();
                return toret;
            }

            return "";
        }

    }

    /// <summary>
    /// Holds four string properties with public setters and a parameterless constructor, so
    /// instances can be filled one property at a time or by a serializer.
    /// </summary>
    public class LicenseClass
    {
        public string key { get; set; }
        public string code { get; set; }
        public string activate { get; set; }
        public string enable { get; set; }

        public LicenseClass()
        {
        }
    }
}
