/*
 * Runs the main window that downloads GPS tracks and uploads flights. The lists of servers, glider
 * types, brands, certifications, categories, devices and languages come from the shared XML
 * document Program.doc, and RegistryAccess keeps the last values used. The download button builds
 * a command line and starts an external process from FlightsFolder. That process sends status text
 * back through WM_COPYDATA, which is shown in Tmessages, and when it exits the list of .igc files
 * is refreshed. The send button checks the form, resolves the server URL, posts the selected IGC
 * file as multipart form data and opens the server's reply as a local HTML page.
 */
namespace GalviTec
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.IO.Ports;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;

    public class MainForm : Form
    {
        /// <summary>
        /// Windows message id for copy-data messages. WndProc compares incoming messages with it to
        /// receive status text from the download process.
        /// </summary>
        public const int WM_COPYDATA = 0x4a;
        private LinkLabel _022;
        private Label _023;
        private Label _024;
        private Label _025;
        private CheckBox _026;
        private Button _027;
        private Button _028;
        private LinkLabel _029;
        private GroupBox _030;
        private Label _031;
        private Label _032;
        private Label _033;
        private Label _034;
        private Label _035;
        private Label _036;
        private LinkLabel _037;
        private Label _038;
        private Label _039;
        private Button _040;
        private LinkLabel _041;
        private LinkLabel _042;
        private Label _044;
        private Label _045;
        private LinkLabel _046;
        private LinkLabel _047;
        /// <summary>
        /// Node lists read once from Program.doc in the constructor. fill_combo walks them to fill
        /// the combo boxes, so a change to the document after start is not seen here.
        /// </summary>
        private XmlNodeList brands;
        private ComboBox c_brands;
        private ComboBox c_category;
        private ComboBox c_certification;
        private ComboBox c_gliders;
        private ComboBox c_lang;
        private ComboBox c_servers;
        private ComboBox CboCom;
        private ComboBox CboGPS;
        private XmlNodeList certs;
        private string civlid = string.Empty;
        /// <summary>
        /// Window class name of this form, filled by GetCn. StartDlTrk passes it as /notify, so the
        /// downloader can address its messages to this window.
        /// </summary>
        private string ClName = string.Empty;
        /// <summary>
        /// Port fragment of the command line, set by CboCom_SelectedIndexChanged, such as " /usb"
        /// or " /com=3". It stays empty until a port is picked, and BtDown_Click refuses to start
        /// while it is empty.
        /// </summary>
        private string comport = string.Empty;
        private IContainer components;
        private XmlNodeList GpsS;
        /// <summary>
        /// Device fragment " /gps=" plus the dlog attribute of the chosen device node. When empty,
        /// it blocks the download the same way comport does.
        /// </summary>
        private string gps = string.Empty;
        /// <summary>
        /// Argument string that BtDown_Click assembles. StartDlTrk then receives it and adds the
        /// fixed options.
        /// </summary>
        private string GpsArgs = string.Empty;
        /// <summary>
        /// Node of the current language in Program.doc. charge_lang replaces it, and the translated
        /// messages and the link urls are read from its id children.
        /// </summary>
        private XmlNode L;
        private XmlNodeList Languages;
        private ListBox ListFlights;
        private string klasse = string.Empty;
        private DirectoryInfo m_dir;
        public static int MyId = 0;
        /// <summary>
        /// Downloader process of the latest run. StartDlTrk replaces it and _027_Click kills it.
        /// </summary>
        private Process p;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private string pilot = string.Empty;
        /// <summary>
        /// Snapshot of checkbox _026, taken each time the download button is pressed and read by
        /// StartDlTrk.
        /// </summary>
        private bool Poff = false;
        private XmlNodeList servers;
        /// <summary>
        /// URL of the chosen server, resolved in b_send_Click and used as the post target by
        /// send_flight.
        /// </summary>
        private string server = string.Empty;
        /// <summary>
        /// Random number chosen once per form. It is passed unchanged as /session to every download
        /// started from this window.
        /// </summary>
        private string session = string.Empty;
        private TextBox t_glider;
        private TextBox t_pass;
        private TextBox t_user;
        private TextBox tFlCountry;
        private TextBox tFlplace;
        private TextBox Tmessages;
        private TextBox tPilot;

        /// <summary>
        /// The order matters here. InitializeComponent must create the controls, and the node lists
        /// and L must be set, before charge_lang and fill_combo read them. The server combo is
        /// filled later, in MainForm_Load.
        /// </summary>
        public MainForm()
        {
            this.InitializeComponent();
            this.servers = Program.doc.SelectNodes("leonardo/server");
            this.brands = Program.doc.SelectNodes("leonardo/brand");
            this.certs = Program.doc.SelectNodes("leonardo/certification");
            this.GpsS = Program.doc.SelectNodes("leonardo/device");
            this.Languages = Program.doc.SelectNodes("leonardo/language");
            this.L = Program.doc.SelectSingleNode("leonardo/language[@name='" + Program.Language + "']");
            // Besides setting the captions, charge_lang writes the language back to the registry
            // and sets Program.Language when every text was found.
            this.charge_lang(Program.Language);
            this.pilot = RegistryAccess.GetStringRegistryValue("pilot", "");
            this.tPilot.Text = this.pilot;
            this.tFlCountry.Text = RegistryAccess.GetStringRegistryValue("FlyingGountry", "");
            this.tFlplace.Text = RegistryAccess.GetStringRegistryValue("FlyingPlace", "");
            this.t_user.Text = RegistryAccess.GetStringRegistryValue("user", "");
            this.t_glider.Text = RegistryAccess.GetStringRegistryValue("glider", "");
            // Shows the .igc files already in FlightsFolder before any download has run.
            this.ListAllFiles();
            SetPortNameValues(this.CboCom);
            this.fill_combo(this.CboGPS, "gps");
            this.fill_combo(this.c_lang, "language");
            // Reading base.Handle inside GetCn forces the window handle to exist now, so ClName is
            // known before any download passes it on.
            this.GetCn();
            // Random.Next excludes its upper bound, so 1000 and 9999 give a session from 1000 to
            // 9998.
            this.session = this.RandomNumber(0x3e8, 0x270f).ToString();
            // The checkbox starts checked, so only a stored "False" clears it, and a missing value
            // keeps it on. Clearing it fires _026_CheckedChanged, which writes the same "False"
            // back.
            if (RegistryAccess.GetStringRegistryValue("poff", "True") == "False")
            {
                this._026.Checked = false;
            }
        }

        /// <summary>
        /// Stores the state as the text of a bool, "True" or "False", which the constructor
        /// compares on the next start.
        /// </summary>
        private void _026_CheckedChanged(object sender, EventArgs e)
        {
            RegistryAccess.SetStringRegistryValue("poff", this._026.Checked.ToString());
        }

        /// <summary>
        /// Kills the running downloader. Its Exited event then runs EndDlTrk, which restores the
        /// button states. The button stays disabled until StartDlTrk has set p.
        /// </summary>
        private void _027_Click(object sender, EventArgs e)
        {
            if (!this.p.HasExited)
            {
                this.p.Kill();
            }
        }

        /// <summary>
        /// This handler and the next three open the url attribute of the id node with the same key
        /// in the current language, so the target page follows the chosen language.
        /// </summary>
        private void _029_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(this.L.SelectSingleNode("id[@k='029']").Attributes["url"].Value);
        }

        private void _037_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(this.L.SelectSingleNode("id[@k='037']").Attributes["url"].Value);
        }

        private void _046_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(this.L.SelectSingleNode("id[@k='046']").Attributes["url"].Value);
        }

        private void _047_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(this.L.SelectSingleNode("id[@k='047']").Attributes["url"].Value);
        }

        /// <summary>
        /// Checks the fields in a fixed order and keeps only the first failing message, because
        /// each test runs only while s is still empty. Then it resolves the server URL, checks that
        /// the host name resolves, saves the choices to the registry and posts the flight.
        /// Certification and category are required only for the Paramotor and Paraglider types.
        /// </summary>
        private void b_send_Click(object sender, EventArgs e)
        {
            string s = string.Empty;
            if ((s == string.Empty) && (this.c_servers.Text == string.Empty))
            {
                s = Program.ServerRequiredMessage;
            }
            if (s == string.Empty && this.c_gliders.Text == string.Empty)
            {
                s = Program.GliderTypeRequiredMessage;
            }
            if ((s == string.Empty) && (this.c_brands.Text.Trim() == string.Empty))
            {
                s = Program.BrandRequiredMessage;
            }
            if ((s == string.Empty) && (this.t_glider.Text.Trim() == string.Empty))
            {
                s = Program.GliderModelRequiredMessage;
            }
            // fill_combo fills certifications only for these two types, so asking for one with any
            // other type could never pass.
            if ((this.c_gliders.Text == "Paramotor") || (this.c_gliders.Text == "Paraglider"))
            {
                if ((s == string.Empty) && (this.c_certification.Text == string.Empty))
                {
                    s = Program.CertificationRequiredMessage;
                }
                if ((s == string.Empty) && (this.c_category.Text == string.Empty))
                {
                    s = Program.CategoryRequiredMessage;
                }
            }
            if ((s == string.Empty) && (this.t_user.Text.Trim() == string.Empty))
            {
                s = Program.UserRequiredMessage;
            }
            if ((s == string.Empty) && (this.t_pass.Text.Trim() == string.Empty))
            {
                s = Program.PasswordRequiredMessage;
            }
            // host stays empty when an earlier check failed, and the DNS test below is then
            // skipped.
            string host = string.Empty;
            if ((s == string.Empty) && (this.ListFlights.SelectedIndices.Count == 0))
            {
                s = Program.FlightRequiredMessage;
            }
            if (s == string.Empty)
            {
                try
                {
                    // Throws if no server node has that name or it has no url attribute, or if the
                    // value is not an absolute URI. The exception message becomes the text shown
                    // to the user.
                    this.server = Program.doc.SelectSingleNode("leonardo/server[@name='" + this.c_servers.Text + "']").Attributes["url"].Value;
                    host = new Uri(this.server).Host;
                }
                catch (Exception exception)
                {
                    s = exception.Message;
                }
            }
            // The test is only a DNS lookup of the host, so a name that resolves passes even if
            // the server itself does not answer.
            if ((s == string.Empty) && !internet_connection(host))
            {
                s = Program.ServerConnectionErrorMessage + this.server;
            }
            if (s == string.Empty)
            {
                // The password and the chosen flight are not stored. On the next start, fill_combo
                // restores server, type, certification, brand and category, and the constructor
                // restores glider and user.
                RegistryAccess.SetStringRegistryValue("server", this.c_servers.Text);
                RegistryAccess.SetStringRegistryValue("tglider", this.c_gliders.Text);
                RegistryAccess.SetStringRegistryValue("certification", this.c_certification.Text);
                RegistryAccess.SetStringRegistryValue("brand", this.c_brands.Text);
                RegistryAccess.SetStringRegistryValue("category", this.c_category.Text);
                RegistryAccess.SetStringRegistryValue("glider", this.t_glider.Text);
                RegistryAccess.SetStringRegistryValue("user", this.t_user.Text);
                // The send button is disabled and turned red here. send_flight re-enables it when
                // the post has ended, with the response read or the error shown.
                this._040.BackColor = Color.Tomato;
                this._040.Enabled = false;
                this.send_flight();
            }
            else
            {
                MessageBox.Show(s);
            }
        }

        /// <summary>
        /// Colours the buttons, then checks port, device and pilot. It builds GpsArgs from them,
        /// adds the extra arguments listed in the gpsdump node's newstrings attribute, and starts
        /// the download only if no message was set.
        /// </summary>
        private void BtDown_Click(object sender, EventArgs e)
        {
            this._028.BackColor = Color.Honeydew;
            this._027.BackColor = Color.RosyBrown;
            string s = string.Empty;
            this.pilot = this.tPilot.Text.Trim();
            // Poff is captured here so StartDlTrk uses the box as it was at this press, even if it
            // is toggled while the download runs.
            this.Poff = this._026.Checked;
            if (s == string.Empty && this.comport == string.Empty)
            {
                s = Program.PortRequiredMessage;
                this.CboCom.Focus();
            }
            if (s == string.Empty && this.gps == string.Empty)
            {
                s = Program.GpsModelRequiredMessage;
                this.CboGPS.Focus();
            }
            if (s == string.Empty && this.pilot == string.Empty)
            {
                s = Program.PilotRequiredMessage;
            }
            if (s == string.Empty)
            {
                // Example: comport " /com=3", gps " /gps=x" and pilot P give " /com=3  /gps=x
                // /pilot="P"". The doubled spaces come from the leading spaces in the fragments.
                this.GpsArgs = this.comport + " " + this.gps + " /pilot=\"" + this.pilot + "\"";
                try
                {
                    // newstrings is split on '/'. An entry with '=' names an argument and one or
                    // two control names. "a=tFlplace" appends " /a=" plus that box's text.
                    // "b=tFlplace=tFlCountry" appends both texts joined by a space inside quotes.
                    // Controls[name] searches only the form's own Controls collection. An
                    // exception, for example a missing node or control, ends the loop without
                    // setting s, and GpsArgs is kept as built so far.
                    foreach (string entry in Program.doc.SelectSingleNode("leonardo/gpsdump").Attributes["newstrings"].Value.Split('/'))
                    {
                        string[] parts;
                        if (entry.Contains("="))
                        {
                            parts = entry.Split('=');
                            if (parts.Length == 2)
                            {
                                // For an empty control, the message is the translated text stored
                                // in L under that control's name, used as the id key.
                                if (this.Controls[parts[1]].Text == string.Empty)
                                {
                                    s = this.L.SelectSingleNode("id[@k='" + parts[1] + "']").Attributes["v"].Value;
                                }
                                else
                                {
                                    this.GpsArgs = this.GpsArgs + " /" + parts[0] + "=" + this.Controls[parts[1]].Text;
                                }
                            }
                            if (parts.Length == 3)
                            {
                                if (this.Controls[parts[1]].Text == string.Empty)
                                {
                                    s = this.L.SelectSingleNode("id[@k='" + parts[1] + "']").Attributes["v"].Value;
                                }
                                // The second control is checked only when the first was filled, so
                                // the message always names the first empty box.
                                if ((s == string.Empty) && (this.Controls[parts[2]].Text == string.Empty))
                                {
                                    s = this.L.SelectSingleNode("id[@k='" + parts[2] + "']").Attributes["v"].Value;
                                }
                                if (s == string.Empty)
                                {
                                    this.GpsArgs = this.GpsArgs + " /" + parts[0] + "=\"" + this.Controls[parts[1]].Text + " " + this.Controls[parts[2]].Text + "\"";
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            // The download choices are saved only when a download is actually started, so a
            // rejected attempt leaves the stored values as they were.
            if (s == string.Empty)
            {
                RegistryAccess.SetStringRegistryValue("pilot", this.pilot);
                RegistryAccess.SetStringRegistryValue("com", this.CboCom.Text);
                RegistryAccess.SetStringRegistryValue("gps", this.CboGPS.Text);
                RegistryAccess.SetStringRegistryValue("FlyingGountry", this.tFlCountry.Text);
                RegistryAccess.SetStringRegistryValue("FlyingPlace", this.tFlplace.Text);
                this.StartDlTrk(this.GpsArgs);
            }
            else
            {
                MessageBox.Show(s);
            }
        }

        /// <summary>
        /// The category choices depend on the certification, so the list is rebuilt from the cat
        /// attribute of the newly chosen certification.
        /// </summary>
        private void c_certification_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.c_category.Items.Clear();
            this.fill_combo(this.c_category, "category");
        }

        /// <summary>
        /// A new glider type makes brand, certification and category stale, so all three are
        /// cleared. Text is reset too, because c_brands is editable. Brands and certifications are
        /// refilled for the type, and category waits for a certification to be chosen.
        /// </summary>
        private void c_gliders_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.c_brands.Items.Clear();
            this.c_brands.Text = string.Empty;
            this.c_certification.Items.Clear();
            this.c_category.Items.Clear();
            this.fill_combo(this.c_brands, "brands");
            this.fill_combo(this.c_certification, "certification");
        }

        /// <summary>
        /// Skips the reload when the language did not change, as when fill_combo selects the
        /// language the constructor has just loaded.
        /// </summary>
        private void c_lang_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (Program.Language != this.c_lang.Text)
            {
                this.charge_lang(this.c_lang.Text);
            }
        }

        /// <summary>
        /// Each server has its own list of plane ids, so every dependent list is cleared and the
        /// glider types are refilled. A stored type that gets selected then continues the chain
        /// through c_gliders_SelectedIndexChanged.
        /// </summary>
        private void c_servers_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.c_gliders.Items.Clear();
            this.c_brands.Items.Clear();
            this.c_category.Items.Clear();
            this.c_certification.Items.Clear();
            this.fill_combo(this.c_gliders, "gliders");
        }

        private void CboCom_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Example: "USB" gives " /usb", and "COM3" becomes " /com=3" by replacing the COM
            // prefix.
            if (this.CboCom.SelectedItem.ToString() == "USB")
            {
                this.comport = " /usb";
            }
            else
            {
                this.comport = this.CboCom.SelectedItem.ToString().Replace("COM", " /com=");
            }
        }

        private void CboGPS_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Throws if no device node has that name or the node lacks a dlog attribute.
            this.gps = " /gps=" + Program.doc.SelectSingleNode("leonardo/device[@name='" + this.CboGPS.Text + "']").Attributes["dlog"].Value;
        }

        /// <summary>
        /// Loads every translated text of one language into Program's static strings and the
        /// matching control captions. Ids 001 to 003A are also stored in the registry. The
        /// requested language is written to the registry first, even if loading fails. A missing id
        /// stops the copy at that point: texts set so far stay, and Program.Language changes only
        /// when all were found.
        /// </summary>
        private void charge_lang(string lang)
        {
            RegistryAccess.SetStringRegistryValue("Language", lang);
            try
            {
                this.L = Program.doc.SelectSingleNode("leonardo/language[@name='" + lang + "']");
                Program.UpgradeRequiredMessage = this.L.SelectSingleNode("id[@k='001']").Attributes["v"].Value;
                RegistryAccess.SetStringRegistryValue("001", Program.UpgradeRequiredMessage);
                Program.GpsDumpNeededMessage = this.L.SelectSingleNode("id[@k='002']").Attributes["v"].Value;
                RegistryAccess.SetStringRegistryValue("002", Program.GpsDumpNeededMessage);
                Program.InternetRequiredMessage = this.L.SelectSingleNode("id[@k='003']").Attributes["v"].Value;
                RegistryAccess.SetStringRegistryValue("003", Program.InternetRequiredMessage);
                Program.ServerConnectionErrorMessage = this.L.SelectSingleNode("id[@k='003A']").Attributes["v"].Value;
                RegistryAccess.SetStringRegistryValue("003A", Program.ServerConnectionErrorMessage);
                Program.ServerRequiredMessage = this.L.SelectSingleNode("id[@k='004']").Attributes["v"].Value;
                Program.GliderTypeRequiredMessage = this.L.SelectSingleNode("id[@k='005']").Attributes["v"].Value;
                Program.BrandRequiredMessage = this.L.SelectSingleNode("id[@k='006']").Attributes["v"].Value;
                Program.GliderModelRequiredMessage = this.L.SelectSingleNode("id[@k='007']").Attributes["v"].Value;
                Program.CertificationRequiredMessage = this.L.SelectSingleNode("id[@k='008']").Attributes["v"].Value;
                Program.CategoryRequiredMessage = this.L.SelectSingleNode("id[@k='009']").Attributes["v"].Value;
                Program.UserRequiredMessage = this.L.SelectSingleNode("id[@k='010']").Attributes["v"].Value;
                Program.PasswordRequiredMessage = this.L.SelectSingleNode("id[@k='011']").Attributes["v"].Value;
                Program.FlightRequiredMessage = this.L.SelectSingleNode("id[@k='012']").Attributes["v"].Value;
                Program.PortRequiredMessage = this.L.SelectSingleNode("id[@k='013']").Attributes["v"].Value;
                Program.GpsModelRequiredMessage = this.L.SelectSingleNode("id[@k='014']").Attributes["v"].Value;
                Program.PilotRequiredMessage = this.L.SelectSingleNode("id[@k='015']").Attributes["v"].Value;
                Program.AboutPageErrorMessage = this.L.SelectSingleNode("id[@k='016']").Attributes["v"].Value;
                Program.HelpPageErrorMessage = this.L.SelectSingleNode("id[@k='017']").Attributes["v"].Value;
                Program.DownloadingMessage = this.L.SelectSingleNode("id[@k='018']").Attributes["v"].Value;
                Program.Text019 = this.L.SelectSingleNode("id[@k='019']").Attributes["v"].Value;
                Program.Text020 = this.L.SelectSingleNode("id[@k='020']").Attributes["v"].Value;
                Program.Text021 = this.L.SelectSingleNode("id[@k='021']").Attributes["v"].Value;
                Program.Text022 = this.L.SelectSingleNode("id[@k='022']").Attributes["v"].Value;
                this.set_lang_text(this._022, Program.Text022);
                Program.Text023 = this.L.SelectSingleNode("id[@k='023']").Attributes["v"].Value;
                this.set_lang_text(this._023, Program.Text023);
                Program.Text024 = this.L.SelectSingleNode("id[@k='024']").Attributes["v"].Value;
                this.set_lang_text(this._024, Program.Text024);
                Program.Text025 = this.L.SelectSingleNode("id[@k='025']").Attributes["v"].Value;
                this.set_lang_text(this._025, Program.Text025);
                Program.Text026 = this.L.SelectSingleNode("id[@k='026']").Attributes["v"].Value;
                this.set_lang_text(this._026, Program.Text026);
                Program.Text027 = this.L.SelectSingleNode("id[@k='027']").Attributes["v"].Value;
                this.set_lang_text(this._027, Program.Text027);
                Program.Text028 = this.L.SelectSingleNode("id[@k='028']").Attributes["v"].Value;
                this.set_lang_text(this._028, Program.Text028);
                Program.Text029 = this.L.SelectSingleNode("id[@k='029']").Attributes["v"].Value;
                this.set_lang_text(this._029, Program.Text029);
                Program.Text030 = this.L.SelectSingleNode("id[@k='030']").Attributes["v"].Value;
                this.set_lang_text(this._030, Program.Text030);
                Program.Text031 = this.L.SelectSingleNode("id[@k='031']").Attributes["v"].Value;
                this.set_lang_text(this._031, Program.Text031);
                Program.Text032 = this.L.SelectSingleNode("id[@k='032']").Attributes["v"].Value;
                this.set_lang_text(this._032, Program.Text032);
                Program.Text033 = this.L.SelectSingleNode("id[@k='033']").Attributes["v"].Value;
                this.set_lang_text(this._033, Program.Text033);
                Program.Text034 = this.L.SelectSingleNode("id[@k='034']").Attributes["v"].Value;
                this.set_lang_text(this._034, Program.Text034);
                Program.Text035 = this.L.SelectSingleNode("id[@k='035']").Attributes["v"].Value;
                this.set_lang_text(this._035, Program.Text035);
                Program.Text036 = this.L.SelectSingleNode("id[@k='036']").Attributes["v"].Value;
                this.set_lang_text(this._036, Program.Text036);
                Program.Text037 = this.L.SelectSingleNode("id[@k='037']").Attributes["v"].Value;
                this.set_lang_text(this._037, Program.Text037);
                Program.Text038 = this.L.SelectSingleNode("id[@k='038']").Attributes["v"].Value;
                this.set_lang_text(this._038, Program.Text038);
                Program.Text039 = this.L.SelectSingleNode("id[@k='039']").Attributes["v"].Value;
                this.set_lang_text(this._039, Program.Text039);
                Program.Text040 = this.L.SelectSingleNode("id[@k='040']").Attributes["v"].Value;
                this.set_lang_text(this._040, Program.Text040);
                Program.Text041 = this.L.SelectSingleNode("id[@k='041']").Attributes["v"].Value;
                this.set_lang_text(this._041, Program.Text041);
                Program.Text042 = this.L.SelectSingleNode("id[@k='042']").Attributes["v"].Value;
                this.set_lang_text(this._042, Program.Text042);
                Program.Text043 = this.L.SelectSingleNode("id[@k='043']").Attributes["v"].Value;
                Program.Text044 = this.L.SelectSingleNode("id[@k='044']").Attributes["v"].Value;
                this.set_lang_text(this._044, Program.Text044);
                Program.Text045 = this.L.SelectSingleNode("id[@k='045']").Attributes["v"].Value;
                this.set_lang_text(this._045, Program.Text045);
                Program.Text046 = this.L.SelectSingleNode("id[@k='046']").Attributes["v"].Value;
                this.set_lang_text(this._046, Program.Text046);
                Program.Text047 = this.L.SelectSingleNode("id[@k='047']").Attributes["v"].Value;
                this.set_lang_text(this._047, Program.Text047);
                Program.Language = lang;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Disposes the designer component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs on the UI thread when the downloader exits, because StartDlTrk sets
        /// SynchronizingObject to this form. It reloads the flight list to pick up new IGC files,
        /// then returns both buttons to their idle state and colour.
        /// </summary>
        private void EndDlTrk(object sender, EventArgs e)
        {
            this.ListAllFiles();
            this._027.Enabled = false;
            this._028.Enabled = true;
            this._027.BackColor = this.BackColor;
            this._028.BackColor = this.BackColor;
        }

        /// <summary>
        /// Adds the items of one list, chosen by type, then selects the value last stored in the
        /// registry under that list's key. Selecting an item raises SelectedIndexChanged, which can
        /// fill the next list in the server, type, brand/certification, category chain.
        /// </summary>
        private void fill_combo(ComboBox cbo, string type)
        {
            switch (type)
            {
                case "language":
                    foreach (XmlNode node in this.Languages)
                    {
                        cbo.Items.Add(node.Attributes["name"].Value);
                        // A missing stored language counts as "english" when choosing which item
                        // to select.
                        if (node.Attributes["name"].Value == RegistryAccess.GetStringRegistryValue("Language", "english"))
                        {
                            cbo.SelectedItem = node.Attributes["name"].Value;
                        }
                    }
                    break;

                case "servers":
                    foreach (XmlNode node in this.servers)
                    {
                        cbo.Items.Add(node.Attributes["name"].Value);
                    }
                    cbo.SelectedItem = RegistryAccess.GetStringRegistryValue("server", "");
                    return;
                case "gliders":
                    // The server node lists plane ids separated by commas, and each id is looked
                    // up to get its plane name. Example: planes "1,2" adds the names of plane 1
                    // and plane 2, in that order.
                    string[] planeIds = Program.doc.SelectSingleNode("leonardo/server[@name='" + this.c_servers.Text + "']").Attributes["planes"].Value.Split(',');
                    foreach (string planeId in planeIds)
                    {
                        cbo.Items.Add(Program.doc.SelectSingleNode("leonardo/plane[@id='" + planeId + "']").Attributes["name"].Value);
                    }
                    cbo.SelectedItem = RegistryAccess.GetStringRegistryValue("tglider", "");
                    return;

                case "brands":
                    foreach (XmlNode node in this.brands)
                    {
                        string brandName = node.Attributes["name"].Value;
                        foreach (string planeId in node.Attributes["type"].Value.Split(','))
                        {
                            // A brand is added for each id in its comma-separated type list that
                            // equals the chosen glider type's id, so a repeated id adds the brand
                            // twice.
                            if (planeId == Program.doc.SelectSingleNode("leonardo/plane[@name='" + this.c_gliders.Text + "']").Attributes["id"].Value)
                            {
                                cbo.Items.Add(brandName);
                            }
                        }
                    }
                    cbo.SelectedItem = RegistryAccess.GetStringRegistryValue("brand", "");
                    return;

                case "certification":
                    // Any other glider type leaves the certification list empty, and with it the
                    // category list.
                    if ((this.c_gliders.Text == "Paraglider") || (this.c_gliders.Text == "Paramotor"))
                    {
                        foreach (XmlNode node in this.certs)
                        {
                            cbo.Items.Add(node.Attributes["name"].Value);
                        }
                        cbo.SelectedItem = RegistryAccess.GetStringRegistryValue("certification", "");
                    }
                    return;

                case "category":
                    // Example: cat "1,3" on the chosen certification adds the names of categories
                    // 1 and 3, in that order.
                    foreach (string categoryId in Program.doc.SelectSingleNode("leonardo/certification[@name='" + this.c_certification.Text + "']").Attributes["cat"].Value.Split(','))
                    {
                        cbo.Items.Add(Program.doc.SelectSingleNode("leonardo/category[@id='" + categoryId + "']").Attributes["name"].Value);
                    }
                    cbo.SelectedItem = RegistryAccess.GetStringRegistryValue("category", "");
                    return;

                case "gps":
                    foreach (XmlNode node in this.GpsS)
                    {
                        cbo.Items.Add(node.Attributes["name"].Value);
                    }
                    cbo.SelectedItem = RegistryAccess.GetStringRegistryValue("gps", "");
                    break;
            }
        }

        /// <summary>
        /// Asks User32 for the class name of this window, with a buffer of 100 characters, and
        /// keeps the result in ClName.
        /// </summary>
        public void GetCn()
        {
            StringBuilder lpClassName = new StringBuilder(100);
            GetClassName(base.Handle, lpClassName, lpClassName.Capacity);
            this.ClName = lpClassName.ToString();
        }

        /// <summary>
        /// Unicode P/Invoke of GetClassName. It fills the builder and returns the number of
        /// characters copied.
        /// </summary>
        [DllImport("User32", CharSet=CharSet.Unicode, SetLastError=true)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
        /// <summary>
        /// Creates and lays out the controls and wires their events. The captions set here are
        /// replaced by charge_lang, which the constructor calls.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            this.ListFlights = new ListBox();
            this.Tmessages = new TextBox();
            this._024 = new Label();
            this.tPilot = new TextBox();
            this._027 = new Button();
            this._028 = new Button();
            this._022 = new LinkLabel();
            this._023 = new Label();
            this.CboGPS = new ComboBox();
            this.CboCom = new ComboBox();
            this._026 = new CheckBox();
            this._030 = new GroupBox();
            this._031 = new Label();
            this._036 = new Label();
            this.c_servers = new ComboBox();
            this._035 = new Label();
            this.c_gliders = new ComboBox();
            this._034 = new Label();
            this.c_brands = new ComboBox();
            this._033 = new Label();
            this.c_certification = new ComboBox();
            this._032 = new Label();
            this.c_category = new ComboBox();
            this.t_glider = new TextBox();
            this._039 = new Label();
            this._038 = new Label();
            this.t_user = new TextBox();
            this.t_pass = new TextBox();
            this._040 = new Button();
            this._042 = new LinkLabel();
            this._041 = new LinkLabel();
            this.pictureBox2 = new PictureBox();
            this.pictureBox1 = new PictureBox();
            this.c_lang = new ComboBox();
            this._025 = new Label();
            this._029 = new LinkLabel();
            this._037 = new LinkLabel();
            this._045 = new Label();
            this.tFlplace = new TextBox();
            this._044 = new Label();
            this.tFlCountry = new TextBox();
            this._046 = new LinkLabel();
            this._047 = new LinkLabel();
            this._030.SuspendLayout();
            ((ISupportInitialize) this.pictureBox2).BeginInit();
            ((ISupportInitialize) this.pictureBox1).BeginInit();
            base.SuspendLayout();
            this.ListFlights.FormattingEnabled = true;
            this.ListFlights.Location = new Point(7, 0x4a);
            this.ListFlights.Name = "ListFlights";
            this.ListFlights.Size = new Size(0x10d, 0x86);
            this.ListFlights.TabIndex = 7;
            this.Tmessages.BackColor = Color.FromArgb(0xe0, 0xe0, 0xe0);
            this.Tmessages.Enabled = false;
            this.Tmessages.Location = new Point(7, 0x30);
            this.Tmessages.MaxLength = 6;
            this.Tmessages.Name = "Tmessages";
            this.Tmessages.Size = new Size(0x10d, 20);
            this.Tmessages.TabIndex = 0x15;
            this.Tmessages.TabStop = false;
            this._024.AutoSize = true;
            this._024.Location = new Point(0x123, 5);
            this._024.Name = "_024";
            this._024.Size = new Size(0x3a, 13);
            this._024.TabIndex = 0x4a;
            this._024.Text = "Pilot Name";
            this.tPilot.Location = new Point(0x11d, 0x15);
            this.tPilot.MaxLength = 60;
            this.tPilot.Name = "tPilot";
            this.tPilot.Size = new Size(0xa7, 20);
            this.tPilot.TabIndex = 3;
            this._027.Enabled = false;
            this._027.Font = new Font("Microsoft Sans Serif", 6.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this._027.Location = new Point(0x129, 0x13b);
            this._027.Name = "_027";
            this._027.Size = new Size(0x40, 0x15);
            this._027.TabIndex = 5;
            this._027.Text = "ABORT";
            this._027.UseVisualStyleBackColor = true;
            this._027.Click += new EventHandler(this._027_Click);
            this._028.Font = new Font("Microsoft Sans Serif", 6.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this._028.Location = new Point(0x176, 0x13b);
            this._028.Name = "_028";
            this._028.Size = new Size(0x40, 0x15);
            this._028.TabIndex = 6;
            this._028.Text = "DLD";
            this._028.UseVisualStyleBackColor = true;
            this._028.Click += new EventHandler(this.BtDown_Click);
            this._022.AutoSize = true;
            this._022.Location = new Point(4, 5);
            this._022.Name = "_022";
            this._022.Size = new Size(0x47, 13);
            this._022.TabIndex = 0x11;
            this._022.TabStop = true;
            this._022.Text = "Refresh COM";
            this._022.LinkClicked += new LinkLabelLinkClickedEventHandler(this.LinkRefreshCOM_LinkClicked);
            this._023.AutoSize = true;
            this._023.Location = new Point(0x73, 5);
            this._023.Name = "_023";
            this._023.Size = new Size(0x5b, 13);
            this._023.TabIndex = 0x45;
            this._023.Text = "Select Gps Model";
            this.CboGPS.DropDownStyle = ComboBoxStyle.DropDownList;
            this.CboGPS.FormattingEnabled = true;
            this.CboGPS.Location = new Point(0x51, 0x15);
            this.CboGPS.Name = "CboGPS";
            this.CboGPS.Size = new Size(0xc3, 0x15);
            this.CboGPS.TabIndex = 2;
            this.CboGPS.SelectedIndexChanged += new EventHandler(this.CboGPS_SelectedIndexChanged);
            this.CboCom.DropDownStyle = ComboBoxStyle.DropDownList;
            this.CboCom.FormattingEnabled = true;
            this.CboCom.Location = new Point(7, 0x15);
            this.CboCom.Name = "CboCom";
            this.CboCom.Size = new Size(0x44, 0x15);
            this.CboCom.TabIndex = 1;
            this.CboCom.SelectedIndexChanged += new EventHandler(this.CboCom_SelectedIndexChanged);
            this._026.Checked = true;
            this._026.CheckState = CheckState.Checked;
            this._026.Location = new Point(0x11d, 0x117);
            this._026.Name = "_026";
            this._026.Size = new Size(0xf2, 30);
            this._026.TabIndex = 4;
            this._026.Text = "Shutdown Garmin and Flymaster after finishing download";
            this._026.TextAlign = ContentAlignment.TopLeft;
            this._026.UseVisualStyleBackColor = true;
            this._026.CheckedChanged += new EventHandler(this._026_CheckedChanged);
            this._030.Controls.Add(this._031);
            this._030.Controls.Add(this._036);
            this._030.Controls.Add(this.c_servers);
            this._030.Controls.Add(this._035);
            this._030.Controls.Add(this.c_gliders);
            this._030.Controls.Add(this._034);
            this._030.Controls.Add(this.c_brands);
            this._030.Controls.Add(this._033);
            this._030.Controls.Add(this.c_certification);
            this._030.Controls.Add(this._032);
            this._030.Controls.Add(this.c_category);
            this._030.Controls.Add(this.t_glider);
            this._030.Controls.Add(this._039);
            this._030.Controls.Add(this._038);
            this._030.Controls.Add(this.t_user);
            this._030.Controls.Add(this.t_pass);
            this._030.Location = new Point(0x11d, 0x57);
            this._030.Name = "_030";
            this._030.Size = new Size(0xf2, 0xb8);
            this._030.TabIndex = 0x57;
            this._030.TabStop = false;
            this._030.Text = "Send Flight to Server";
            this._031.AutoSize = true;
            this._031.Location = new Point(0x10, 0x10);
            this._031.Name = "_031";
            this._031.Size = new Size(0x26, 13);
            this._031.TabIndex = 0x51;
            this._031.Text = "Server";
            this._036.AutoSize = true;
            this._036.Location = new Point(0x73, 0x60);
            this._036.Name = "_036";
            this._036.Size = new Size(0x52, 13);
            this._036.TabIndex = 0x56;
            this._036.Text = "Paraglider Class";
            this.c_servers.DropDownStyle = ComboBoxStyle.DropDownList;
            this.c_servers.FormattingEnabled = true;
            this.c_servers.Location = new Point(12, 0x20);
            this.c_servers.Name = "c_servers";
            this.c_servers.Size = new Size(0x69, 0x15);
            this.c_servers.TabIndex = 8;
            this.c_servers.SelectedIndexChanged += new EventHandler(this.c_servers_SelectedIndexChanged);
            this._035.AutoSize = true;
            this._035.Location = new Point(15, 0x60);
            this._035.Name = "_035";
            this._035.Size = new Size(0x3e, 13);
            this._035.TabIndex = 0x55;
            this._035.Text = "Certification";
            this.c_gliders.DropDownStyle = ComboBoxStyle.DropDownList;
            this.c_gliders.FormattingEnabled = true;
            this.c_gliders.Location = new Point(0x7b, 0x20);
            this.c_gliders.Name = "c_gliders";
            this.c_gliders.Size = new Size(0x6d, 0x15);
            this.c_gliders.TabIndex = 9;
            this.c_gliders.SelectedIndexChanged += new EventHandler(this.c_gliders_SelectedIndexChanged);
            this._034.AutoSize = true;
            this._034.Location = new Point(0x73, 0x38);
            this._034.Name = "_034";
            this._034.Size = new Size(0x61, 13);
            this._034.TabIndex = 0x54;
            this._034.Text = "Glider Model Name";
            this.c_brands.AutoCompleteMode = AutoCompleteMode.Suggest;
            this.c_brands.AutoCompleteSource = AutoCompleteSource.ListItems;
            this.c_brands.FormattingEnabled = true;
            this.c_brands.Location = new Point(12, 0x48);
            this.c_brands.Name = "c_brands";
            this.c_brands.Size = new Size(0x5d, 0x15);
            this.c_brands.TabIndex = 10;
            this._033.AutoSize = true;
            this._033.Location = new Point(14, 0x38);
            this._033.Name = "_033";
            this._033.Size = new Size(0x42, 13);
            this._033.TabIndex = 0x53;
            this._033.Text = "Brand Name";
            this.c_certification.DropDownStyle = ComboBoxStyle.DropDownList;
            this.c_certification.FormattingEnabled = true;
            this.c_certification.Location = new Point(12, 0x70);
            this.c_certification.Name = "c_certification";
            this.c_certification.Size = new Size(0x5d, 0x15);
            this.c_certification.TabIndex = 12;
            this.c_certification.SelectedIndexChanged += new EventHandler(this.c_certification_SelectedIndexChanged);
            this._032.AutoSize = true;
            this._032.Location = new Point(0x7e, 0x10);
            this._032.Name = "_032";
            this._032.Size = new Size(0x49, 13);
            this._032.TabIndex = 0x52;
            this._032.Text = "Type of Glider";
            this.c_category.DropDownStyle = ComboBoxStyle.DropDownList;
            this.c_category.FormattingEnabled = true;
            this.c_category.Location = new Point(0x6f, 0x70);
            this.c_category.Name = "c_category";
            this.c_category.Size = new Size(0x79, 0x15);
            this.c_category.TabIndex = 13;
            this.t_glider.Location = new Point(0x6f, 0x48);
            this.t_glider.Name = "t_glider";
            this.t_glider.Size = new Size(0x79, 20);
            this.t_glider.TabIndex = 11;
            this._039.AutoSize = true;
            this._039.Location = new Point(160, 0x8b);
            this._039.Name = "_039";
            this._039.Size = new Size(30, 13);
            this._039.TabIndex = 80;
            this._039.Text = "Pass";
            this._038.AutoSize = true;
            this._038.Location = new Point(0x10, 0x8b);
            this._038.Name = "_038";
            this._038.Size = new Size(0x1d, 13);
            this._038.TabIndex = 0x4f;
            this._038.Text = "User";
            this.t_user.Location = new Point(12, 0x99);
            this.t_user.MaxLength = 60;
            this.t_user.Name = "t_user";
            this.t_user.Size = new Size(0x8d, 20);
            this.t_user.TabIndex = 14;
            this.t_user.Tag = "";
            this.t_pass.Location = new Point(0xa3, 0x99);
            this.t_pass.MaxLength = 12;
            this.t_pass.Name = "t_pass";
            this.t_pass.PasswordChar = '*';
            this.t_pass.Size = new Size(0x40, 20);
            this.t_pass.TabIndex = 15;
            this.t_pass.Tag = "";
            this._040.Location = new Point(0x1bc, 0x13b);
            this._040.Name = "_040";
            this._040.Size = new Size(0x4b, 0x15);
            this._040.TabIndex = 0x10;
            this._040.Text = "Send Flight";
            this._040.UseVisualStyleBackColor = true;
            this._040.Click += new EventHandler(this.b_send_Click);
            this._042.AutoSize = true;
            this._042.Location = new Point(0x91, 0xd8);
            this._042.Name = "_042";
            this._042.Size = new Size(0x5f, 13);
            this._042.TabIndex = 0x58;
            this._042.TabStop = true;
            this._042.Text = "About GalviTec";
            this._042.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            this._041.AutoSize = true;
            this._041.Location = new Point(0x93, 0xea);
            this._041.Name = "_041";
            this._041.RightToLeft = RightToLeft.Yes;
            this._041.Size = new Size(0x1d, 13);
            this._041.TabIndex = 0x59;
            this._041.TabStop = true;
            this._041.Text = "Help";
            this._041.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel2_LinkClicked);
            this.pictureBox2.BackgroundImageLayout = ImageLayout.Stretch;
            this.pictureBox2.Image = Properties.Resources.leonardo_logo;
            this.pictureBox2.Location = new Point(0x5e, 0xd6);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new Size(0x2d, 0x2b);
            this.pictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox2.TabIndex = 10;
            this.pictureBox2.TabStop = false;
            this.pictureBox1.Image = Properties.Resources.xcbrasil_logo;
            this.pictureBox1.Location = new Point(7, 0xd6);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(0x51, 0x2b);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            this.c_lang.DropDownStyle = ComboBoxStyle.DropDownList;
            this.c_lang.FormattingEnabled = true;
            this.c_lang.Location = new Point(0x1ca, 20);
            this.c_lang.Name = "c_lang";
            this.c_lang.Size = new Size(0x45, 0x15);
            this.c_lang.TabIndex = 90;
            this.c_lang.SelectedIndexChanged += new EventHandler(this.c_lang_SelectedIndexChanged);
            this._025.AutoSize = true;
            this._025.Location = new Point(0x1c7, 5);
            this._025.Name = "_025";
            this._025.Size = new Size(0x23, 13);
            this._025.TabIndex = 0x5b;
            this._025.Text = "label1";
            this._029.AutoSize = true;
            this._029.Location = new Point(7, 0x107);
            this._029.Name = "_029";
            this._029.Size = new Size(10, 13);
            this._029.TabIndex = 0x5c;
            this._029.TabStop = true;
            this._029.Text = " ";
            this._029.LinkClicked += new LinkLabelLinkClickedEventHandler(this._029_LinkClicked);
            this._037.AutoSize = true;
            this._037.Location = new Point(7, 0x11a);
            this._037.Name = "_037";
            this._037.Size = new Size(10, 13);
            this._037.TabIndex = 0x5d;
            this._037.TabStop = true;
            this._037.Text = " ";
            this._037.LinkClicked += new LinkLabelLinkClickedEventHandler(this._037_LinkClicked);
            this._045.AutoSize = true;
            this._045.Location = new Point(0x124, 0x2c);
            this._045.Name = "_045";
            this._045.Size = new Size(0x65, 13);
            this._045.TabIndex = 0x5f;
            this._045.Text = "Name of flight place";
            this.tFlplace.Location = new Point(0x11f, 0x3a);
            this.tFlplace.MaxLength = 60;
            this.tFlplace.Name = "tFlplace";
            this.tFlplace.Size = new Size(160, 20);
            this.tFlplace.TabIndex = 0x5e;
            this._044.AutoSize = true;
            this._044.Location = new Point(0x1c3, 0x2c);
            this._044.Name = "_044";
            this._044.Size = new Size(0x47, 13);
            this._044.TabIndex = 0x61;
            this._044.Text = "Flight Country";
            this.tFlCountry.Location = new Point(0x1c4, 0x3a);
            this.tFlCountry.MaxLength = 50;
            this.tFlCountry.Name = "tFlCountry";
            this.tFlCountry.Size = new Size(0x4a, 20);
            this.tFlCountry.TabIndex = 0x60;
            this.tFlCountry.Tag = "";
            this._046.AutoSize = true;
            this._046.Location = new Point(7, 0x12d);
            this._046.Name = "_046";
            this._046.Size = new Size(10, 13);
            this._046.TabIndex = 0x62;
            this._046.TabStop = true;
            this._046.Text = " ";
            this._046.LinkClicked += new LinkLabelLinkClickedEventHandler(this._046_LinkClicked);
            this._047.AutoSize = true;
            this._047.Location = new Point(7, 320);
            this._047.Name = "_047";
            this._047.Size = new Size(10, 13);
            this._047.TabIndex = 0x63;
            this._047.TabStop = true;
            this._047.Text = " ";
            this._047.LinkClicked += new LinkLabelLinkClickedEventHandler(this._047_LinkClicked);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Beige;
            base.ClientSize = new Size(0x215, 0x158);
            base.Controls.Add(this._047);
            base.Controls.Add(this._046);
            base.Controls.Add(this._044);
            base.Controls.Add(this.tFlCountry);
            base.Controls.Add(this._045);
            base.Controls.Add(this.tFlplace);
            base.Controls.Add(this._037);
            base.Controls.Add(this._029);
            base.Controls.Add(this._025);
            base.Controls.Add(this.c_lang);
            base.Controls.Add(this._041);
            base.Controls.Add(this._042);
            base.Controls.Add(this._030);
            base.Controls.Add(this._026);
            base.Controls.Add(this.Tmessages);
            base.Controls.Add(this._024);
            base.Controls.Add(this.tPilot);
            base.Controls.Add(this._027);
            base.Controls.Add(this._028);
            base.Controls.Add(this._040);
            base.Controls.Add(this._022);
            base.Controls.Add(this._023);
            base.Controls.Add(this.CboGPS);
            base.Controls.Add(this.CboCom);
            base.Controls.Add(this.pictureBox2);
            base.Controls.Add(this.pictureBox1);
            base.Controls.Add(this.ListFlights);
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "MainForm";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "GalviTec :: " + 10002 + " :: Sponsored by XcBrasil/Paragliding Forum/Xc DHV";
            base.Load += new EventHandler(this.MainForm_Load);
            this._030.ResumeLayout(false);
            this._030.PerformLayout();
            ((ISupportInitialize) this.pictureBox2).EndInit();
            ((ISupportInitialize) this.pictureBox1).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Counts a successful DNS lookup of the host as a working connection. Any exception from
        /// the lookup gives false.
        /// </summary>
        private static bool internet_connection(string server)
        {
            try
            {
                Dns.GetHostEntry(server);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the about page with the current language as a query, such as url?language=english.
        /// A missing node or a failed start shows the translated error.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Process.Start(Program.doc.SelectSingleNode("leonardo/about").Attributes["url"].Value + "?language=" + Program.Language);
            }
            catch
            {
                MessageBox.Show(Program.AboutPageErrorMessage);
            }
        }

        /// <summary>
        /// Same as the about link, using the help node and the help error text.
        /// </summary>
        private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Process.Start(Program.doc.SelectSingleNode("leonardo/help").Attributes["url"].Value + "?language=" + Program.Language);
            }
            catch
            {
                MessageBox.Show(Program.HelpPageErrorMessage);
            }
        }

        /// <summary>
        /// Rebuilds the port list, so ports that appeared after start can be chosen.
        /// </summary>
        private void LinkRefreshCOM_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SetPortNameValues(this.CboCom);
        }

        /// <summary>
        /// Sorting and then reversing lists the names in descending order. They are shown
        /// lower-cased, and send_flight opens the file by the lower-cased name shown here.
        /// </summary>
        private void ListAllFiles()
        {
            ArrayList list = this.ShowFiles(Program.FlightsFolder);
            list.Sort();
            list.Reverse();
            this.ListFlights.Items.Clear();
            foreach (string fileName in list)
            {
                this.ListFlights.Items.Add(fileName.ToLower());
            }
        }

        /// <summary>
        /// The server list is filled on Load, after the constructor has run. A stored server
        /// selection cascades into the glider, brand and certification lists.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            this.fill_combo(this.c_servers, "servers");
        }

        private int RandomNumber(int min, int max)
        {
            Random random = new Random();
            return random.Next(min, max);
        }

        /// <summary>
        /// Reads the selected IGC file as text and posts it, with the login and glider fields, to
        /// the server resolved by b_send_Click. A failed lookup for certification, category or
        /// brand adds the key with null instead of stopping, while the glider type lookup has no
        /// such guard. On success, the reply is written to temp.html in FlightsFolder and opened
        /// with its default program.
        /// </summary>
        private void send_flight()
        {
            // b_send_Click has already required a selection, so SelectedItem is set here.
            string fileName = this.ListFlights.SelectedItem.ToString();
            string igc = File.ReadAllText(Program.FlightsFolder + @"\" + fileName);
            Dictionary<string, object> postParameters = new Dictionary<string, object>();
            postParameters.Add("user", this.t_user.Text.Trim());
            postParameters.Add("pass", this.t_pass.Text.Trim());
            // Example: "a.igc" becomes "a". Replace removes every ".igc" in the name, not only the
            // one at the end.
            postParameters.Add("igcfn", fileName.Replace(".igc", ""));
            postParameters.Add("IGCigcIGC", igc);
            try
            {
                postParameters.Add("gliderCertCategory", Program.doc.SelectSingleNode("leonardo/certification[@name='" + this.c_certification.Text + "']").Attributes["id"].Value);
            }
            catch
            {
                postParameters.Add("gliderCertCategory", null);
            }
            postParameters.Add("glider", this.t_glider.Text.Trim());
            postParameters.Add("gliderCat", Program.doc.SelectSingleNode("leonardo/plane[@name='" + this.c_gliders.Text + "']").Attributes["id"].Value);
            try
            {
                postParameters.Add("Category", Program.doc.SelectSingleNode("leonardo/category[@name='" + this.c_category.Text + "']").Attributes["id"].Value);
            }
            catch
            {
                postParameters.Add("Category", null);
            }
            try
            {
                postParameters.Add("gliderBrandID", Program.doc.SelectSingleNode("leonardo/brand[@name='" + this.c_brands.Text + "']").Attributes["id"].Value);
            }
            catch
            {
                postParameters.Add("gliderBrandID", null);
            }
            string requestUrl = this.server;
            // 10002 is the same number the window title shows.
            string userAgent = "GalviTec Version:" + 10002;
            string s;
            try
            {
                using (HttpWebResponse response = WebHelpers.MultipartFormDataPost(requestUrl, userAgent, postParameters))
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    s = reader.ReadToEnd();
                }
            }
            catch (Exception exception)
            {
                // The return runs the finally block first, so the send button is re-enabled before
                // leaving.
                MessageBox.Show(Program.ServerConnectionErrorMessage + this.server + "\n" + exception.Message);
                return;
            }
            finally
            {
                this._040.BackColor = this.BackColor;
                this._040.Enabled = true;
            }
            // The old reply is deleted first, because the writer below opens the file in append
            // mode and would otherwise add to the previous content.
            if (File.Exists(Program.FlightsFolder + @"\temp.html"))
            {
                File.Delete(Program.FlightsFolder + @"\temp.html");
            }
            StreamWriter writer = new StreamWriter(Program.FlightsFolder + @"\temp.html", true, Encoding.UTF8);
            writer.Write(s);
            writer.Flush();
            writer.Close();
            Process.Start(Program.FlightsFolder + @"\temp.html");
        }

        /// <summary>
        /// Sets Text on the five control kinds used for captions. The match is on the exact runtime
        /// type name, so a subclass of these controls would be left unchanged.
        /// </summary>
        private void set_lang_text(object obj, string var)
        {
            Type type = obj.GetType();
            if (type.Name == "Label")
            {
                ((Label) obj).Text = var;
            }
            if (type.Name == "LinkLabel")
            {
                ((LinkLabel) obj).Text = var;
            }
            if (type.Name == "Button")
            {
                ((Button) obj).Text = var;
            }
            if (type.Name == "CheckBox")
            {
                ((CheckBox) obj).Text = var;
            }
            if (type.Name == "GroupBox")
            {
                ((GroupBox) obj).Text = var;
            }
        }

        /// <summary>
        /// Clears the list, puts USB first and then adds the serial ports Windows reports. It then
        /// reselects the stored port, which raises CboCom_SelectedIndexChanged and rebuilds
        /// comport.
        /// </summary>
        public static void SetPortNameValues(object obj)
        {
            ((ComboBox) obj).Items.Clear();
            ((ComboBox) obj).Items.Add("USB");
            foreach (string portName in SerialPort.GetPortNames())
            {
                ((ComboBox) obj).Items.Add(portName);
            }
            ((ComboBox) obj).SelectedItem = RegistryAccess.GetStringRegistryValue("com", "");
        }

        /// <summary>
        /// Collects the names, without paths, of *.igc files directly in the folder. m_dir is
        /// replaced on each call, and a missing folder makes GetFiles throw.
        /// </summary>
        public ArrayList ShowFiles(string sFolder)
        {
            this.m_dir = new DirectoryInfo(sFolder);
            ArrayList list = new ArrayList();
            foreach (FileInfo info in this.m_dir.GetFiles("*.igc"))
            {
                list.Add(info.Name);
            }
            return list;
        }

        /// <summary>
        /// Starts the downloader from FlightsFolder with the given arguments and swaps the button
        /// states. EnableRaisingEvents must be true for Exited to fire at all, and
        /// SynchronizingObject makes EndDlTrk run on the form's thread.
        /// </summary>
        private void StartDlTrk(string GpsArg)
        {
            this.p = new Process();
            this._028.Enabled = false;
            this._027.Enabled = true;
            // /pwroff is appended only when Poff is true. Poff is copied from checkbox _026 when
            // the download starts.
            if (this.Poff)
            {
                GpsArg = GpsArg + " /pwroff";
            }
            // The downloader writes IGC files into FlightsFolder. The trailing backslash is
            // doubled so that the closing quote is not escaped. /notify and /session tie its
            // WM_COPYDATA messages to this window and run.
            GpsArg = GpsArg + " /sendlog=\"1\" /igc_log=\"" + Program.FlightsFolder + "\\\\\" /notify=" + this.ClName + " /session=" + this.session + " /win=0 /exit";
            // The handler is attached before Start, so even a very quick exit still reaches
            // EndDlTrk.
            this.p.Exited += new EventHandler(this.EndDlTrk);
            this.p.EnableRaisingEvents = true;
            this.p.SynchronizingObject = this;
            this.p.StartInfo.FileName = Program.FlightsFolder + @"\" + Program.GpsDump;
            this.p.StartInfo.Arguments = GpsArg;
            this.p.Start();
            this.Tmessages.Text = Program.DownloadingMessage;
        }

        /// <summary>
        /// Handles copy-data messages itself: the payload is read as cbData bytes of ANSI text and
        /// shown in Tmessages. Setting Result to 1 tells the sender the message was handled, and
        /// every other message goes to the base form.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_COPYDATA)
            {
                CopyData data = (CopyData) m.GetLParam(typeof(CopyData));
                this.Tmessages.Text = Marshal.PtrToStringAnsi(data.lpData, data.cbData);
                m.Result = new IntPtr(1);
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Matches the Win32 copy-data structure: a sender-defined value, the byte count and a
        /// pointer to the data. The field order must stay as it is for GetLParam to map the memory
        /// correctly.
        /// </summary>
        public struct CopyData
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }
    }
}
