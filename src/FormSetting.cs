/*
 * Reads one HKLM registry key into the dialog's boxes when it loads, and writes them back to that
 * key when Save is clicked. Fields() pairs each stored value name with its text box, so load and
 * save walk the same list in the same way. Live Mode is kept apart because it maps to a check box
 * and is stored as the text "true" or "false".
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SambaPOSExt
{
    /// <summary>
    /// The settings that DeviceClass.LoadSettings and Policy read, under
    /// HKLM\Software\SmartPay App\Configuration. Save writes them back; closing without it
    /// changes nothing.
    /// </summary>
    public partial class FormSetting : Form
    {
        private const string ConfigurationKey = "Software\\SmartPay App\\Configuration";

        public FormSetting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A new setting needs one entry here, and both load and save then handle it; the key
        /// string is the registry value name exactly as stored.
        /// </summary>
        private Dictionary<string, TextBox> Fields()
        {
            return new Dictionary<string, TextBox>
            {
                { "Registry ID", textBoxRegistryID },
                { "Registry Name", textBoxRegistryName },
                { "Business Name", textBoxBusinessName },
                { "Vendor Name", textBoxVendorName },
                { "Pairing Code", textBoxPairingCode },
                { "SmartPay URL", textBoxSmartPayUrl },
                { "Transaction Timeout", textBoxTransactionTimeout },
            };
        }

        private void FormSetting_Load(object sender, EventArgs e)
        {
            // OpenSubKey opens the key read-only and gives null when it is absent, so a first run
            // leaves every box empty.
            using (var key = Registry.LocalMachine.OpenSubKey(ConfigurationKey))
            {
                if (key == null) return;
                // A missing value reads as the "" default, and Convert.ToString turns a value
                // stored as another type into text.
                foreach (var field in Fields())
                    field.Value.Text = Convert.ToString(key.GetValue(field.Key, ""));
                // "true" in any case checks the box; anything else, a missing value included,
                // leaves it unchecked.
                checkBoxLiveMode.Checked = Convert.ToString(key.GetValue("Live Mode", "")).ToLower() == "true";
            }
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            // CreateSubKey opens the key for writing and creates it when it does not exist yet.
            using (var key = Registry.LocalMachine.CreateSubKey(ConfigurationKey))
            {
                // Every value is written as a string, Transaction Timeout included, which
                // Policy.LoadTransactionTimeoutIterations later parses as a whole number.
                foreach (var field in Fields())
                    key.SetValue(field.Key, field.Value.Text);
                key.SetValue("Live Mode", checkBoxLiveMode.Checked ? "true" : "false");
            }
            // OK lets a caller of ShowDialog tell a save from a plain close.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
