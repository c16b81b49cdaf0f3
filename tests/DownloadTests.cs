/*
 * Exercises the main window's download path from end to end. Each test starts with no .igc files,
 * stored port and GPS settings, and filled-in pilot and site fields. It then calls the download
 * handler and pumps messages until the download button is enabled again. The tests check the
 * validation messages, the flight file the downloader writes and its place first in the list, the
 * abort button, and the status text that arrives by WM_COPYDATA.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GalviTec;
using Xunit;

public class DownloadTests : IDisposable
{
    private readonly MainForm form;

    public DownloadTests()
    {
        // Only .igc files are removed, so a downloader already fetched into the folder stays there
        // between tests.
        Ui.ClearFlights();
        RegistryAccess.SetStringRegistryValue("com", "USB");
        RegistryAccess.SetStringRegistryValue("gps", "Flymaster");
        this.form = Ui.NewMainForm();
        // The downloader, fetched as the program fetches it at start.
        Program.GpsDump = Program.doc.SelectSingleNode("leonardo/gpsdump").Attributes["version"].Value;
        // The downloader is fetched only when it is missing, and ShowDialog blocks until the
        // dialog closes itself.
        if (!File.Exists(Program.FlightsFolder + "\\" + Program.GpsDump))
        {
            new DownloadingGpsdump().ShowDialog();
        }
        Ui.Get<TextBox>(this.form, "tPilot").Text = "Ana Lima";
        Ui.Get<TextBox>(this.form, "tFlplace").Text = "Quixada";
        Ui.Get<TextBox>(this.form, "tFlCountry").Text = "Brazil";
    }

    public void Dispose()
    {
        this.form.Dispose();
    }

    private string NewestFlight()
    {
        // Items[0] is the newest flight because the list is ordered newest first.
        return File.ReadAllText(Program.FlightsFolder + "\\" + Ui.Get<ListBox>(this.form, "ListFlights").Items[0]);
    }

    [Fact]
    public void TheDownloaderGetsTheFieldsAndTheNewFlightIsListedFirst()
    {
        // An older flight that must end up second, which gives the count of two after the
        // download.
        File.WriteAllText(Program.FlightsFolder + "\\2000-01-01-old.igc", "");
        // This check box shows up as PWROFF:yes in the written file.
        Ui.Get<CheckBox>(this.form, "_026").Checked = true;

        // No message box appears when every field is set, and the handler returns while the
        // download is still running.
        Assert.Empty(Ui.Click(this.form, "BtDown_Click"));
        Assert.Equal("Downloading...", Ui.Get<TextBox>(this.form, "Tmessages").Text);
        // The download button becoming enabled again marks the end of the downloader run.
        Ui.WaitFor(() => Ui.Get<Button>(this.form, "_028").Enabled);

        ListBox flights = Ui.Get<ListBox>(this.form, "ListFlights");
        Assert.Equal(2, flights.Items.Count);
        Assert.EndsWith("-ana_lima.igc", (string) flights.Items[0]);
        string flight = this.NewestFlight();
        Assert.Contains("HFPLTPILOT:Ana Lima", flight);
        // The site header joins place and country with one space.
        Assert.Contains("HFSITE:Quixada Brazil", flight);
        // The GPS reaches the downloader as a short code, while the registry keeps the full name.
        Assert.Contains("LPORT:USB GPS:fly PWROFF:yes", flight);
        Assert.Equal("Flymaster", RegistryAccess.GetStringRegistryValue("gps", ""));

        Ui.Get<CheckBox>(this.form, "_026").Checked = false;
        Ui.Click(this.form, "BtDown_Click");
        Ui.WaitFor(() => Ui.Get<Button>(this.form, "_028").Enabled);
        // A second download adds a third file, and the newest one is again listed first.
        Assert.Equal(3, flights.Items.Count);
        Assert.Contains("LPORT:USB GPS:fly PWROFF:no", this.NewestFlight());
    }

    [Fact]
    public void TheFirstMissingFieldIsReportedAndNothingStarts()
    {
        // The GPS choice is changed without a successful start, and the stored value is checked at
        // the end to be unchanged.
        Ui.Get<ComboBox>(this.form, "CboGPS").SelectedItem = "Compeo";
        // A name made only of spaces counts as missing, just as an empty one does.
        Ui.Get<TextBox>(this.form, "tPilot").Text = " ";
        Ui.Get<TextBox>(this.form, "tFlplace").Text = "";

        // Each click reports only the first missing field, and the place is checked after the
        // pilot.
        Assert.Equal(new[] { "Please enter the pilot name." }, Ui.Click(this.form, "BtDown_Click"));
        Ui.Get<TextBox>(this.form, "tPilot").Text = "Ana Lima";
        Assert.Equal(new[] { "Please enter the flight place." }, Ui.Click(this.form, "BtDown_Click"));

        Assert.True(Ui.Get<Button>(this.form, "_028").Enabled);
        // When validation fails the buttons do not swap: download stays enabled and abort stays
        // disabled.
        Assert.False(Ui.Get<Button>(this.form, "_027").Enabled);
        Assert.Equal("Flymaster", RegistryAccess.GetStringRegistryValue("gps", ""));
    }

    [Fact]
    public void AbortStopsTheDownloadAndSwapsTheButtonsBack()
    {
        Ui.Click(this.form, "BtDown_Click");
        // While a download runs, the abort button is enabled.
        Assert.True(Ui.Get<Button>(this.form, "_027").Enabled);

        Ui.Call(this.form, "_027_Click");
        Ui.WaitFor(() => Ui.Get<Button>(this.form, "_028").Enabled);

        Assert.False(Ui.Get<Button>(this.form, "_027").Enabled);
        // The aborted run adds no flight, and the constructor had already emptied the folder.
        Assert.Empty(Ui.Get<ListBox>(this.form, "ListFlights").Items);
    }

    [Fact]
    public void TheDownloadersStatusMessageIsShown()
    {
        byte[] text = System.Text.Encoding.ASCII.GetBytes("Track 2 of 5");
        MainForm.CopyData data = new MainForm.CopyData();
        data.cbData = text.Length;
        // The text is copied into unmanaged memory and the struct is marshalled to a pointer, in
        // the form a WM_COPYDATA message arrives in.
        data.lpData = Marshal.AllocHGlobal(text.Length);
        Marshal.Copy(text, 0, data.lpData, text.Length);
        IntPtr copyData = Marshal.AllocHGlobal(Marshal.SizeOf(data));
        Marshal.StructureToPtr(data, copyData, false);
        // The Message is kept in an array so that Invoke writes the ref argument, with its Result,
        // back into it.
        object[] message = { Message.Create(this.form.Handle, MainForm.WM_COPYDATA, IntPtr.Zero, copyData) };

        typeof(MainForm).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this.form, message);

        Assert.Equal("Track 2 of 5", Ui.Get<TextBox>(this.form, "Tmessages").Text);
        // A Result of 1 tells the sender the message was handled.
        Assert.Equal(new IntPtr(1), ((Message) message[0]).Result);
        // These blocks are freed only after WndProc returns, because the handler reads from them.
        Marshal.FreeHGlobal(data.lpData);
        Marshal.FreeHGlobal(copyData);
    }
}
