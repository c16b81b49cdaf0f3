/*
 * Checks how the main window is filled when it opens and how its choices cascade. Settings are
 * written to the registry before a window is built, so the window restores them. Choosing a
 * language relabels the controls and stores the choice back. The server, glider type and
 * certification choices each refill the lists that depend on them.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GalviTec;
using Xunit;

public class MainFormTests
{
    [Fact]
    public void TheMainWindowRestoresTheSettingsAndListsTheFlightsNewestFirst()
    {
        RegistryAccess.SetStringRegistryValue("pilot", "Ana Lima");
        RegistryAccess.SetStringRegistryValue("FlyingGountry", "Brazil");
        RegistryAccess.SetStringRegistryValue("FlyingPlace", "Quixada");
        RegistryAccess.SetStringRegistryValue("user", "ana");
        RegistryAccess.SetStringRegistryValue("glider", "Wing 3");
        // The string False comes back as an unchecked box.
        RegistryAccess.SetStringRegistryValue("poff", "False");
        RegistryAccess.SetStringRegistryValue("com", "USB");
        RegistryAccess.SetStringRegistryValue("gps", "Flymaster");
        RegistryAccess.SetStringRegistryValue("server", "Flight Server");
        RegistryAccess.SetStringRegistryValue("tglider", "Paramotor");
        Ui.ClearFlights();
        File.WriteAllText(Program.FlightsFolder + "\\2025-05-01-A.igc", "");
        File.WriteAllText(Program.FlightsFolder + "\\2026-02-03-b.igc", "");
        // This file is not an .igc file, so it must stay out of the flight list.
        File.WriteAllText(Program.FlightsFolder + "\\notes.txt", "");

        using (MainForm form = Ui.NewMainForm())
        {
            // The window is shown before the checks, so everything it does when it first opens has
            // already run.
            form.Show();
            Assert.Equal("Ana Lima", Ui.Get<TextBox>(form, "tPilot").Text);
            Assert.Equal("Brazil", Ui.Get<TextBox>(form, "tFlCountry").Text);
            Assert.Equal("Quixada", Ui.Get<TextBox>(form, "tFlplace").Text);
            Assert.Equal("ana", Ui.Get<TextBox>(form, "t_user").Text);
            Assert.Equal("Wing 3", Ui.Get<TextBox>(form, "t_glider").Text);
            Assert.False(Ui.Get<CheckBox>(form, "_026").Checked);
            Assert.Equal("USB", Ui.Get<ComboBox>(form, "CboCom").Text);
            Assert.Equal("Flymaster", Ui.Get<ComboBox>(form, "CboGPS").Text);
            Assert.Equal("Flight Server", Ui.Get<ComboBox>(form, "c_servers").Text);
            Assert.Equal("Paramotor", Ui.Get<ComboBox>(form, "c_gliders").Text);
            // The newest flight is first, and the upper-case A comes back in lower case.
            Assert.Equal(new[] { "2026-02-03-b.igc", "2025-05-01-a.igc" }, Ui.Get<ListBox>(form, "ListFlights").Items.Cast<string>());
        }
    }

    [Fact]
    public void ChoosingAnotherLanguageRelabelsTheControlsAndStoresIt()
    {
        // Starting from English makes the first label check hold.
        RegistryAccess.SetStringRegistryValue("Language", "english");
        using (MainForm form = Ui.NewMainForm())
        {
            Assert.Equal("Download", Ui.Get<Button>(form, "_028").Text);

            // Setting SelectedItem fires the change handler, which relabels the controls at once.
            Ui.Get<ComboBox>(form, "c_lang").SelectedItem = "portugues";

            Assert.Equal("Descarregar", Ui.Get<Button>(form, "_028").Text);
            Assert.Equal("Modelo da asa", Ui.Get<Label>(form, "_034").Text);
            Assert.Equal("Enviar um voo ao servidor", Ui.Get<GroupBox>(form, "_030").Text);
            // Both the program-wide language and its registry copy are updated.
            Assert.Equal("portugues", Program.Language);
            Assert.Equal("portugues", RegistryAccess.GetStringRegistryValue("Language", ""));
        }
        // Reset so that windows created later start in English.
        RegistryAccess.SetStringRegistryValue("Language", "english");
    }

    [Fact]
    public void TheGliderChoicesFollowServerTypeAndCertification()
    {
        // An empty stored server means no server is preselected, so the lists follow only the
        // choices made below.
        RegistryAccess.SetStringRegistryValue("server", "");
        using (MainForm form = Ui.NewMainForm())
        {
            form.Show();
            ComboBox gliders = Ui.Get<ComboBox>(form, "c_gliders");
            ComboBox brands = Ui.Get<ComboBox>(form, "c_brands");
            ComboBox certifications = Ui.Get<ComboBox>(form, "c_certification");
            ComboBox categories = Ui.Get<ComboBox>(form, "c_category");

            Ui.Get<ComboBox>(form, "c_servers").SelectedItem = "Flight Server";
            // This server offers three glider types, while the one chosen at the end offers only
            // one.
            Assert.Equal(new[] { "Paraglider", "Hangglider", "Paramotor" }, gliders.Items.Cast<string>());
            gliders.SelectedItem = "Paramotor";
            Assert.Equal(new[] { "Alpha Wings", "Sky Motors" }, brands.Items.Cast<string>());
            // Certifications are listed for this type, and categories appear only once a
            // certification is chosen.
            Assert.Equal(new[] { "EN A", "EN B", "EN C" }, certifications.Items.Cast<string>());
            certifications.SelectedItem = "EN B";
            Assert.Equal(new[] { "Sport", "Open" }, categories.Items.Cast<string>());

            // Changing the type refills the brands and empties both dependent lists when the new
            // type has none.
            gliders.SelectedItem = "Hangglider";
            Assert.Equal(new[] { "Delta Craft" }, brands.Items.Cast<string>());
            Assert.Empty(certifications.Items);
            Assert.Empty(categories.Items);

            Ui.Get<ComboBox>(form, "c_servers").SelectedItem = "Club Server";
            Assert.Equal(new[] { "Paraglider" }, gliders.Items.Cast<string>());
        }
    }
}
