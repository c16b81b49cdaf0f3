using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GalviTec;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the program's windows in the tests: message boxes are closed as they appear and their
/// texts kept, handlers are called as the controls would call them.
/// </summary>
static class Ui
{
    public static readonly string Config = Environment.GetEnvironmentVariable("FLIGHTSERVER_CONFIG");

    /// <summary>
    /// Runs the action while a timer closes every message box, and every form that close picks,
    /// and returns the texts of the closed message boxes.
    /// </summary>
    public static List<string> Run(Action action, Func<Form, bool> close = null)
    {
        List<string> texts = new List<string>();
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        timer.Interval = 100;
        timer.Tick += delegate
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null)
                {
                    texts.Add((string) text.GetValue(form));
                    form.Close();
                }
                else if (close != null && close(form))
                {
                    form.Close();
                }
            }
        };
        timer.Start();
        try
        {
            action();
        }
        finally
        {
            timer.Dispose();
        }
        return texts;
    }

    /// <summary>The main window as Program opens it, on the config that the stand-in serves.</summary>
    public static MainForm NewMainForm()
    {
        Program.doc.Load(Config);
        Program.Language = "english";
        return new MainForm();
    }

    public static T Get<T>(Form form, string name) where T : Control
    {
        return (T) form.Controls.Find(name, true)[0];
    }

    /// <summary>Calls a private handler of the form with the arguments a click gives.</summary>
    public static void Call(Form form, string handler)
    {
        try
        {
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
        }
        catch (TargetInvocationException e)
        {
            throw e.InnerException;
        }
    }

    public static List<string> Click(Form form, string handler)
    {
        return Run(() => Call(form, handler));
    }

    /// <summary>Pumps the window's messages until the condition holds, 20 seconds at most.</summary>
    public static void WaitFor(Func<bool> condition)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(20))
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
        Assert.True(condition());
    }

    public static void ClearFlights()
    {
        Directory.CreateDirectory(Program.FlightsFolder);
        foreach (string file in Directory.GetFiles(Program.FlightsFolder, "*.igc"))
        {
            File.Delete(file);
        }
    }
}
