using System;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using Xunit;
using static SmartPay.Tests.Harness;

namespace SmartPay.Tests
{
    /// <summary>
    /// The window's jobs, each through the built program in its own process under Xvfb, against
    /// the payment stand-in.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void NoArgument_WritesFailedRecordAndOpensNoWindow()
        {
            using (var program = StartProgram(""))
            {
                // The message box's OK button is an X window of its own; once it is up, the
                // failure record is read.
                Window("OK");
                var record = Read("transaction-smartpay.json");
                Assert.Equal("0.00", (string)record["amount"]);
                Assert.Equal("false", (string)record["status"]);
                // An empty result, with check off, shows that no payment window opened.
                Assert.Equal("", Run("xdotool", "search --name BELVOZA", false));
                // The open message box keeps the process alive, so the test ends it.
                program.Kill();
            }
        }

        [Fact]
        public void StartWithArgument_OpensWindow_AndClosingItWritesFailedRecord()
        {
            Configure(Approving);
            using (var program = StartProgram("12-345-20-purchase"))
            {
                // The amount control shows the argument's 20 as 20.00; once it exists, the fee
                // file is read.
                Window("20.00");
                Assert.Equal(0.03, (double)Read("recorded-fees.json")[0]["amount"]);
                // A close from outside the form must end the program with a failure record, just
                // as Cancel does.
                SendClose(Window("BELVOZA Payment"));
                Assert.True(program.WaitForExit(20000));
                var record = Read("transaction-smartpay.json");
                Assert.Equal("0.00", (string)record["amount"]);
                Assert.Equal("false", (string)record["status"]);
            }
        }

        static JToken Purchase(string url)
        {
            Configure(url);
            using (var program = StartProgram("12-345-20-purchase"))
            {
                // A typed "20" is padded to 20.00 before it is sent.
                Click("20.00");
                // The click on the amount box gives it focus; select-all and BackSpace clear 20.00
                // before 20 is typed.
                Run("xdotool", "key ctrl+a BackSpace type 20");
                Click("Purchase");
                Assert.True(program.WaitForExit(30000));
            }
            return Read("transaction-smartpay.json");
        }

        [Fact]
        public void Purchase_Approved_RecordsChargedTotalAndFee()
        {
            var record = Purchase(Approving);
            // 20.30 is the asked 20.00 plus the 0.30 fee, while real keeps the asked amount.
            Assert.Equal("20.30", (string)record["amount"]);
            Assert.Equal(0.30, (double)record["fee"], 6);
            Assert.Equal(20.0, (double)record["real"]);
            Assert.Equal("true", (string)record["status"]);
            Assert.False((bool)record["refund"]);
            Assert.Equal(0.33, (double)Read("recorded-fees.json")[0]["amount"], 6);
            // unique is the argument's first dash-separated part, 12.
            Assert.Equal("12", (string)Read("purchase-started.json")[0]["unique"]);
            Assert.Contains("\"TransactionType\": \"Card.Purchase\", \"AmountTotal\": \"2000\"", StandInLog.ToString());
        }

        [Fact]
        public void Purchase_Approved_WhenItsLogFilesCannotBeWritten()
        {
            // A folder in the place of each log file makes its write fail.
            var logs = new[] { App + "smartpay-respnse.txt", App + "pool.txt" };
            // File.Delete ignores a missing file. A folder then takes each log's path, and finally
            // removes it so later tests can write their logs.
            foreach (var log in logs) { File.Delete(log); Directory.CreateDirectory(log); }
            try { Assert.Equal("true", (string)Purchase(Approving)["status"]); }
            finally { foreach (var log in logs) Directory.Delete(log); }
        }

        [Fact]
        public void Purchase_Declined_RecordsFailureWithoutFee()
        {
            var record = Purchase(Declining);
            // A declined purchase charges nothing and records a zero fee.
            Assert.Equal("0.00", (string)record["amount"]);
            Assert.Equal(0.0, (double)record["fee"]);
            Assert.Equal("false", (string)record["status"]);
        }

        [Fact]
        public void Refund_SendsCentsAndRecordsRefund()
        {
            Configure(Approving);
            // The argument holds -20, yet the record expects a positive 20.00 and the request 2000
            // cents.
            using (var program = StartProgram("12-345--20-card"))
            {
                // Nothing is typed first; Refund is clicked on the amount as started.
                Click("Refund");
                Assert.True(program.WaitForExit(30000));
            }
            var record = Read("transaction-smartpay.json");
            Assert.Equal("20.00", (string)record["amount"]);
            Assert.Equal("true", (string)record["status"]);
            Assert.True((bool)record["refund"]);
            Assert.Contains("\"TransactionType\": \"Card.Refund\", \"AmountTotal\": \"2000\"", StandInLog.ToString());
        }

        [Fact]
        public void Cancel_WritesFailedRecordAndEnds()
        {
            Configure(Approving);
            using (var program = StartProgram("12-345-20-purchase"))
            {
                Click("Cancel");
                Assert.True(program.WaitForExit(20000));
            }
            Assert.Equal("false", (string)Read("transaction-smartpay.json")["status"]);
        }

        /// <summary>
        /// Xlib bindings just wide enough to send one ClientMessage event.
        /// </summary>
        [DllImport("libX11.so.6")]
        static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11.so.6")]
        static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);

        [DllImport("libX11.so.6")]
        static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref ClientMessage message);

        [DllImport("libX11.so.6")]
        static extern int XCloseDisplay(IntPtr display);

        /// <summary>
        /// 192 bytes is the size of Xlib's XEvent union on 64-bit systems, so XSendEvent can read a
        /// whole event. Fields follow XClientMessageEvent in order, with IntPtr for each long,
        /// pointer, Window and Atom, which keeps their offsets right there.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 192)]
        struct ClientMessage
        {
            public int Type;
            public IntPtr Serial;
            public int SendEvent;
            public IntPtr Display, Window, MessageType;
            public int Format;
            /// <summary>
            /// The first long of the event's data, where WM_DELETE_WINDOW goes.
            /// </summary>
            public IntPtr Protocol;
        }

        /// <summary>Asks the window to close, as a window manager's close button does.</summary>
        static void SendClose(string window)
        {
            // IntPtr.Zero opens the display named by the DISPLAY variable.
            var display = XOpenDisplay(IntPtr.Zero);
            var message = new ClientMessage
            {
                Type = 33, Window = (IntPtr)long.Parse(window), Format = 32,
                MessageType = XInternAtom(display, "WM_PROTOCOLS", false),
                Protocol = XInternAtom(display, "WM_DELETE_WINDOW", false)
            };
            // With an empty event mask, the event goes to the client that created the window, here
            // the program.
            XSendEvent(display, message.Window, false, IntPtr.Zero, ref message);
            // Closing the display flushes the queued event to the server.
            XCloseDisplay(display);
        }
    }
}
