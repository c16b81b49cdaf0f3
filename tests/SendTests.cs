/*
 * Checks the upload of a selected flight. Each test writes one three-line .igc file, fills in the
 * glider, brand, certification, category and login fields, and selects the flight before calling
 * the send handler. The server's reply is expected in temp.html in the flights folder. Its list
 * items echo the posted fields, which shows how choices are mapped to ids.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using GalviTec;
using Xunit;

public class SendTests : System.IDisposable
{
    private readonly MainForm form;
    /// <summary>
    /// A reply saved at this path is what shows that a send reached the server.
    /// </summary>
    private readonly string reply = Program.FlightsFolder + "\\temp.html";

    public SendTests()
    {
        Ui.ClearFlights();
        // Deleted first so that a reply from an earlier test cannot make a test pass.
        File.Delete(this.reply);
        File.WriteAllText(Program.FlightsFolder + "\\2026-01-02-ana.igc", "AXXX\r\nHFPLTPILOT:Ana Lima\r\nB1200004500000N00600000EA0100001000\r\n");
        RegistryAccess.SetStringRegistryValue("server", "Flight Server");
        RegistryAccess.SetStringRegistryValue("tglider", "Paraglider");
        this.form = Ui.NewMainForm();
        this.form.Show();
        Ui.Get<ComboBox>(this.form, "c_brands").Text = "Alpha Wings";
        Ui.Get<TextBox>(this.form, "t_glider").Text = "Wing 3";
        Ui.Get<ComboBox>(this.form, "c_certification").SelectedItem = "EN B";
        Ui.Get<ComboBox>(this.form, "c_category").SelectedItem = "Sport";
        Ui.Get<TextBox>(this.form, "t_user").Text = "ana";
        Ui.Get<TextBox>(this.form, "t_pass").Text = "secret";
        // Index 0 is the only flight written above.
        Ui.Get<ListBox>(this.form, "ListFlights").SelectedIndex = 0;
    }

    public void Dispose()
    {
        this.form.Dispose();
    }

    [Fact]
    public void TheFlightIsPostedAndTheServersReplySaved()
    {
        // Opening temp.html in a browser cannot run on this host: it throws after the reply is saved.
        Assert.Throws<Win32Exception>(() => Ui.Click(this.form, "b_send_Click"));

        string page = File.ReadAllText(this.reply);
        // The file name is posted without its .igc extension, and the paraglider type maps to
        // glider category 1.
        Assert.Contains("<li>user: ana</li><li>igcfn: 2026-01-02-ana</li><li>glider: Wing 3</li><li>gliderCat: 1</li>", page);
        // Brand, certification and category are posted as ids, and IGC lines counts the three
        // lines of the file.
        Assert.Contains("<li>gliderBrandID: 11</li><li>gliderCertCategory: 2</li><li>Category: 2</li><li>IGC lines: 3</li>", page);
        // The send button is enabled again after a send that succeeds.
        Assert.True(Ui.Get<Button>(this.form, "_040").Enabled);

        Ui.Get<ComboBox>(this.form, "c_gliders").SelectedItem = "Hangglider";
        Ui.Get<ComboBox>(this.form, "c_brands").SelectedItem = "Delta Craft";
        Assert.Throws<Win32Exception>(() => Ui.Click(this.form, "b_send_Click"));
        // This type has no certification or category, so both fields are posted empty.
        Assert.Contains("<li>gliderCat: 2</li><li>gliderBrandID: 12</li><li>gliderCertCategory: </li><li>Category: </li>", File.ReadAllText(this.reply));
    }

    [Fact]
    public void AnErrorFromTheServerIsShownAndTheSendButtonEnabledAgain()
    {
        // Points the server at a path that answers 404, changing only the config held in memory.
        Program.doc.SelectSingleNode("leonardo/server[@name='Flight Server']").Attributes["url"].Value = "http://www.flightserver.example/closed";

        List<string> messages = Ui.Click(this.form, "b_send_Click");

        // Exactly one message box appears, and it carries the HTTP status.
        Assert.Contains("(404)", Assert.Single(messages));
        Assert.True(Ui.Get<Button>(this.form, "_040").Enabled);
        Assert.False(File.Exists(this.reply));
    }

    [Fact]
    public void TheFirstMissingFieldIsReportedAndNothingIsPosted()
    {
        Ui.Get<TextBox>(this.form, "t_glider").Text = " ";
        Ui.Get<TextBox>(this.form, "t_user").Text = "";

        // The glider model is checked before the user name, so only its message appears.
        Assert.Equal(new[] { "Please enter the glider model name." }, Ui.Click(this.form, "b_send_Click"));
        Assert.False(File.Exists(this.reply));
    }
}
