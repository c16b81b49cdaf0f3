/*
 * Starts the application by preparing the flights folder under the user's Personal (Documents)
 * folder, then deciding whether to go on from a configuration XML fetched from a server or cached
 * as config.xml. When the server's host name resolves, the config is downloaded and cached. A
 * higher server version stops startup and opens an upgrade page, and the GpsDump file named in the
 * config is fetched through DownloadingGpsdump if it is missing or its size differs. Offline, the
 * cached config and the named file must both exist, or a message is shown and the program exits.
 * Main sets the shared static state (doc, GpsDump, UserPath, Language) before New_get_conf ends by
 * running MainForm.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Net.NetworkInformation;
using System.Net;
using Microsoft.Win32;

namespace GalviTec
{
    static class Program
    {
        /// <summary>
        /// Built-in English texts; before being shown, several are replaced with the result of a
        /// registry lookup that takes the built-in text as its fallback argument.
        /// </summary>
        public static String UpgradeRequiredMessage = "You Need to Upgrade GalviTec In order to continue";
        public static String GpsDumpNeededMessage = "GPSDUMP is Needed, Please connect to Internet in order to download it";
        public static String InternetRequiredMessage = "You must be connected to Internet in order to download essential files";
        public static String ServerConnectionErrorMessage = "Could not connect to the server:";
        public static String ServerRequiredMessage;
        public static String GliderTypeRequiredMessage;
        public static String BrandRequiredMessage;
        public static String GliderModelRequiredMessage;
        public static String CertificationRequiredMessage;
        public static String CategoryRequiredMessage;
        public static String UserRequiredMessage;
        public static String PasswordRequiredMessage;
        public static String FlightRequiredMessage;
        public static String PortRequiredMessage;
        public static String GpsModelRequiredMessage;
        public static String PilotRequiredMessage;
        public static String AboutPageErrorMessage;
        public static String HelpPageErrorMessage;
        public static String DownloadingMessage;
        public static String Text019;
        public static String Text020;
        public static String Text021;
        public static String Text022;
        public static String Text023;
        public static String Text024;
        public static String Text025;
        public static String Text026;
        public static String Text027;
        public static String Text028;
        public static String Text029;
        public static String Text030;
        public static String Text031;
        public static String Text032;
        public static String Text033;
        public static String Text034;
        public static String Text035;
        public static String Text036;
        public static String Text037;
        public static String Text038;
        public static String Text039;
        public static String Text040;
        public static String Text041;
        public static String Text042;
        public static String Text043;
        public static String Text044;
        public static String Text045;
        public static String Text046;
        public static String Text047;

        public static String Language;
        public static String UserPath;

        /// <summary>
        /// Shared document that New_get_conf fills either from the server or from the cached
        /// config.xml in UserPath.
        /// </summary>
        public static XmlDocument doc = new XmlDocument();
        public static String FlightsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\My Flights";
        /// <summary>
        /// Misspelled legacy folder path, only used so Main can move an existing folder to
        /// FlightsFolder.
        /// </summary>
        private static String OldFlights = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\My Fligts";
        /// <summary>
        /// Holds only a file name, since Path.GetFileName strips any directory part from the
        /// config's version attribute; the file is always looked for directly inside FlightsFolder.
        /// </summary>
        public static String GpsDump = String.Empty;

        /// <summary>
        /// Compared with the server config's leonardo/galvitec version attribute; a larger server
        /// value forces an upgrade.
        /// </summary>
        public const int MYVERSION = 10005;

        /// <summary>
        /// Treats a successful DNS resolution of the host as being online; no connection is opened,
        /// and any exception, including a name that does not resolve, yields false.
        /// </summary>
        static Boolean internet_connection(String server)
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
        /// Windows Forms requires the UI thread to be single-threaded apartment for COM-based
        /// controls and dialogs.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Both calls must run before any window is created, so they come before any MessageBox
            // or form.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Sets your flight data folder
            if ((Directory.Exists(OldFlights)) && (!Directory.Exists(FlightsFolder)))
            {
                // Moves only when the new folder does not exist yet, because Directory.Move throws
                // if the destination is already there.
                Directory.Move(OldFlights, FlightsFolder);
            }
            if (!Directory.Exists(FlightsFolder))
            {
                Directory.CreateDirectory(FlightsFolder);
            }

            Language = RegistryAccess.GetStringRegistryValue("Language", "english");
            // Trailing separator lets "config.xml" be appended directly.
            UserPath = FlightsFolder + "\\";

            // New_get_conf runs the message loop itself, so Main returns only after MainForm
            // closes or startup is abandoned.
            New_get_conf();
        }

        /// <summary>
        /// Decides between the offline path (cached config only) and the online path (download,
        /// version check, file refresh), then starts MainForm unless a branch has returned.
        /// </summary>
        static void New_get_conf()
        {
            if (!internet_connection("www.flightserver.example"))
            {
                //em caso de nao ter acesso à internet
                if (File.Exists(UserPath + "config.xml"))
                {
                    try
                    {
                        doc.Load(UserPath + "config.xml");
                        // A missing node or attribute, or a size that double.Parse cannot read in
                        // the current culture, throws into the catch below, which exits.
                        GpsDump = Path.GetFileName(doc.SelectSingleNode("leonardo/gpsdump").Attributes["version"].Value);
                        double GpsDumpSize = double.Parse(doc.SelectSingleNode("leonardo/gpsdump").Attributes["size"].Value);
                        FileInfo directory = new FileInfo(FlightsFolder + "\\" + GpsDump);
                        if (directory.Attributes == FileAttributes.Directory)
                        {
                            GpsDumpNeededMessage = RegistryAccess.GetStringRegistryValue("002", GpsDumpNeededMessage);
                            MessageBox.Show(GpsDumpNeededMessage);
                            // No message loop is running yet, so the return is what actually stops
                            // startup by skipping Application.Run.
                            Application.Exit();
                            return;
                        }
                        else
                        {
                            if (File.Exists(FlightsFolder + "\\" + GpsDump))
                            {
                                FileInfo DumpFile = new FileInfo(FlightsFolder + "\\" + GpsDump);
                                // On a size mismatch offline the message is only shown; since the
                                // file still exists, startup continues.
                                if (DumpFile.Length != GpsDumpSize)
                                {
                                    GpsDumpNeededMessage = RegistryAccess.GetStringRegistryValue("002", GpsDumpNeededMessage);
                                    MessageBox.Show(GpsDumpNeededMessage);
                                }
                            }
                        }
                        // Offline there is no way to fetch a missing file, so startup ends here.
                        if (!File.Exists(FlightsFolder + "\\" + GpsDump))
                        {
                            GpsDumpNeededMessage = RegistryAccess.GetStringRegistryValue("002", GpsDumpNeededMessage);
                            MessageBox.Show(GpsDumpNeededMessage);
                            Application.Exit();
                            return;
                        }
                    }
                    catch (Exception e1)
                    {
                        // Any failure reading the cached config is reported with the exception
                        // text appended.
                        InternetRequiredMessage = RegistryAccess.GetStringRegistryValue("003", InternetRequiredMessage);
                        MessageBox.Show(InternetRequiredMessage + "\n" + e1.Message);
                        Application.Exit();
                        return;
                    }
                }
                else
                {
                    InternetRequiredMessage = RegistryAccess.GetStringRegistryValue("003", InternetRequiredMessage);
                    MessageBox.Show(InternetRequiredMessage);
                    Application.Exit();
                    return;
                }
            }
            else
            {
                Language = RegistryAccess.GetStringRegistryValue("Language", "english");
                try
                {
                    doc.Load("http://www.flightserver.example/GalviTec/galvitec");
                    // Saved before the version check so later offline starts use the latest
                    // config.
                    doc.Save(UserPath + "config.xml");
                    // A version text that is not a number or exceeds the Int16 range throws, and
                    // the catch below then falls back to the cached config.xml.
                    if (Convert.ToInt16(doc.SelectSingleNode("leonardo/galvitec").Attributes["version"].Value) > MYVERSION)
                    {
                        UpgradeRequiredMessage = RegistryAccess.GetStringRegistryValue("001", UpgradeRequiredMessage);
                        MessageBox.Show(UpgradeRequiredMessage + " \n");
                        try
                        {
                            // Opens the upgrade page in the default handler; a Win32Exception is
                            // ignored so the exit still happens.
                            System.Diagnostics.Process.Start("http://www.flightserver.example/GalviTec/galvitec.php?l=" + Language);
                        }
                        catch (System.ComponentModel.Win32Exception)
                        {
                        }
                        Application.Exit();
                        return;
                    }
                }
                catch
                {
                    // Because the download already saved over config.xml, this reloads whatever
                    // was written, or the older copy if the download failed.
                    if (File.Exists(UserPath + "config.xml"))
                    {
                        doc.Load(UserPath + "config.xml");
                    }
                    else
                    {
                        // With no cached config the program exits without showing any message.
                        Application.Exit();
                        return;
                    }
                }

                // Outside any try block, so a missing gpsdump node or attribute here throws out of
                // New_get_conf and Main.
                GpsDump = Path.GetFileName(doc.SelectSingleNode("leonardo/gpsdump").Attributes["version"].Value);
                double GpsdumpSize = double.Parse(doc.SelectSingleNode("leonardo/gpsdump").Attributes["size"].Value);
                FileInfo dir = new FileInfo(FlightsFolder + "\\" + GpsDump);
                // A directory with the expected file name blocks startup (the else branch);
                // otherwise the file is refreshed when absent or of the wrong size.
                if (dir.Attributes != FileAttributes.Directory)
                {
                    if (File.Exists(FlightsFolder + "\\" + GpsDump))
                    {
                        if (File.Exists(FlightsFolder + "\\" + GpsDump))
                        {
                            FileInfo DumpFile = new FileInfo(FlightsFolder + "\\" + GpsDump);
                            if (DumpFile.Length != GpsdumpSize)
                            {
                                // Deleted first so the download dialog writes a fresh copy; if the
                                // download host is unreachable the file stays missing and startup
                                // still continues.
                                File.Delete(FlightsFolder + "\\" + GpsDump);
                                if (internet_connection("www.gethome.no"))
                                {
                                    // ShowDialog blocks until the download dialog closes; its
                                    // result is not checked before MainForm starts.
                                    new DownloadingGpsdump().ShowDialog();
                                }
                                else
                                {
                                    ServerConnectionErrorMessage = RegistryAccess.GetStringRegistryValue("003A", ServerConnectionErrorMessage);
                                    MessageBox.Show(ServerConnectionErrorMessage + "\n http://www.gethome.no");
                                }
                            }
                        }
                    }
                    else
                    {
                        if (internet_connection("www.gethome.no"))
                        {
                            new DownloadingGpsdump().ShowDialog();
                        }
                        else
                        {
                            ServerConnectionErrorMessage = RegistryAccess.GetStringRegistryValue("003A", ServerConnectionErrorMessage);
                            MessageBox.Show(ServerConnectionErrorMessage + "\n http://www.gethome.no");
                        }
                    }
                }
                else
                {
                    GpsDumpNeededMessage = RegistryAccess.GetStringRegistryValue("002", GpsDumpNeededMessage);
                    MessageBox.Show(GpsDumpNeededMessage);
                    Application.Exit();
                    return;
                }
            }
            // Reached only when no branch returned; starts the message loop with MainForm.
            Application.Run(new MainForm());
        }
    }
}
