/*
 * Runs the program's entry point through reflection and reports whether the main window opened,
 * closing it and every message box as they appear. One case is a normal start that saves the
 * served config and fetches the downloader. Another is a server whose config is empty, so the
 * saved copy is used. The last is a served version newer than the program, which ends with an
 * upgrade request.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using GalviTec;
using Xunit;

public class StartTests
{
    /// <summary>Runs Program.Main; tells whether the main window opened, and closes it.</summary>
    private static bool StartProgram(out List<string> messages)
    {
        bool mainWindow = false;
        // Returning true for the main window makes Run close it, which lets Main return.
        messages = Ui.Run(() => typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null), form =>
        {
            mainWindow |= form is MainForm;
            return form is MainForm;
        });
        // Application.Exit outside a message loop leaves a quit message that would end the next
        // message box at once.
        Application.DoEvents();
        return mainWindow;
    }

    [Fact]
    public void OnlineStartSavesTheConfigFetchesTheDownloaderAndOpensTheMainWindow()
    {
        // The folder must exist, while the config and the downloader are removed so that the start
        // has to fetch both.
        Directory.CreateDirectory(Program.FlightsFolder);
        File.Delete(Program.FlightsFolder + "\\config.xml");
        File.Delete(Program.FlightsFolder + "\\GpsDump.exe");

        List<string> messages;
        Assert.True(StartProgram(out messages));

        Assert.Empty(messages);
        XmlDocument saved = new XmlDocument();
        saved.Load(Program.FlightsFolder + "\\config.xml");
        XmlNode gpsdump = saved.SelectSingleNode("leonardo/gpsdump");
        FileInfo downloader = new FileInfo(Program.FlightsFolder + "\\" + gpsdump.Attributes["version"].Value);
        // The fetched downloader's length must equal the size that the saved config states.
        Assert.Equal(long.Parse(gpsdump.Attributes["size"].Value), downloader.Length);
    }

    [Fact]
    public void AServerThatCannotHandOutTheConfigLeavesTheCachedConfigToOpenTheMainWindow()
    {
        XmlDocument cached = new XmlDocument();
        // A valid config is saved locally first, and then the served one is emptied.
        cached.Load("http://www.flightserver.example/GalviTec/galvitec");
        Directory.CreateDirectory(Program.FlightsFolder);
        cached.Save(Program.FlightsFolder + "\\config.xml");
        string served = File.ReadAllText(Ui.Config);
        File.WriteAllText(Ui.Config, "");
        try
        {
            List<string> messages;
            Assert.True(StartProgram(out messages));
            Assert.Empty(messages);
        }
        finally
        {
            // The served config is put back even when an assertion fails.
            File.WriteAllText(Ui.Config, served);
        }
    }

    [Fact]
    public void AConfigVersionAboveMyVersionAsksForTheUpgradeAndOpensNoMainWindow()
    {
        string served = File.ReadAllText(Ui.Config);
        XmlDocument config = new XmlDocument();
        config.LoadXml(served);
        // One above the program's own version.
        config.SelectSingleNode("leonardo/galvitec").Attributes["version"].Value = (Program.MYVERSION + 1).ToString();
        config.Save(Ui.Config);
        // The upgrade message text comes from this registry value and is shown followed by a space
        // and a newline.
        RegistryAccess.SetStringRegistryValue("001", "Upgrade first");
        try
        {
            List<string> messages;
            Assert.False(StartProgram(out messages));
            Assert.Equal(new[] { "Upgrade first \n" }, messages);
        }
        finally
        {
            File.WriteAllText(Ui.Config, served);
        }
    }
}
