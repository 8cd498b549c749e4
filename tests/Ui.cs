using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// Drives the plug-in's modal screens as a user would: the program runs on a UI thread of its own,
/// and each time a screen is open, the next step acts on the newest one.
/// </summary>
static class Ui
{
    /// <summary>The plug-in's favourites folder; reading it first readies the working folder.</summary>
    public static readonly string Favourites = CFPlugins.CFPOCKETGIS.FavouritesPath;

    static Ui()
    {
        // The plug-in finds its skins and languages under plugins/ in the working folder.
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        Directory.CreateDirectory(Favourites);
    }

    /// <summary>Opens a dialog of the plug-in as the plug-in does: CF_pluginInit, then modal.</summary>
    public static DialogResult Show(centrafuse.Plugins.CFDialog dialog, params Action<Form>[] steps)
    {
        DialogResult result = DialogResult.None;
        Run(() =>
        {
            dialog.CF_pluginInit();
            result = dialog.ShowDialog();
        }, steps);
        return result;
    }

    public static void Run(Action start, params Action<Form>[] steps)
    {
        Exception error = null;
        int next = 0;
        bool pending = false;
        Thread thread = new Thread(() =>
        {
            var timer = new System.Windows.Forms.Timer { Interval = 150 };
            timer.Tick += (s, e) =>
            {
                Form top = Application.OpenForms.Cast<Form>()
                    .LastOrDefault(f => f.Visible && !(f.Modal && f.DialogResult != DialogResult.None));
                if (top == null || pending || next >= steps.Length) return;
                // The step runs from the form's queue, not in the tick, so that the timer goes on
                // ticking while the step waits in a dialog it opened.
                Action<Form> step = steps[next++];
                pending = true;
                top.BeginInvoke((MethodInvoker)delegate
                {
                    pending = false;
                    try { step(top); }
                    catch (Exception x)
                    {
                        error = error ?? x;
                        next = steps.Length;
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                            f.DialogResult = DialogResult.Abort;
                    }
                });
            };
            timer.Start();
            try { start(); }
            catch (Exception x) { error = error ?? x; }
            timer.Dispose();
        });
        thread.IsBackground = true;
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        Assert.True(thread.Join(60000), "the screens did not close");
        if (error != null) throw error;
        Assert.Equal(steps.Length, next);
    }

    public static Control Find(Form form, string name)
    {
        return form.Controls.Find(name, true).Single();
    }

    public static T Find<T>(Form form, string name) where T : Control
    {
        return (T)Find(form, name);
    }

    /// <summary>
    /// A tap on the control, as the host raises it.
    /// </summary>
    public static void Click(Form form, string name)
    {
        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(Find(form, name), new object[] { EventArgs.Empty });
    }

    /// <summary>
    /// Answers one of the host's dialogs: types the text where it takes one, then OK or Cancel.
    /// </summary>
    public static Action<Form> Answer(string text, bool ok = true)
    {
        return f =>
        {
            if (text != null) Find(f, "INPUT").Text = text;
            Click(f, ok ? "OK" : "CANCEL");
        };
    }

    /// <summary>
    /// Reads a message box's text and closes it.
    /// </summary>
    public static Action<Form> Message(List<string> messages)
    {
        return f =>
        {
            messages.Add(Find(f, "MESSAGE").Text);
            Click(f, "OK");
        };
    }

    public static string[] Rows(Form form, string list)
    {
        return Find<ListBox>(form, list).Items.Cast<object>().Select(i => i.ToString()).ToArray();
    }

    /// <summary>
    /// Selects the row with that text and taps the button.
    /// </summary>
    public static Action<Form> Pick(string list, string row, string button)
    {
        return f =>
        {
            Find<ListBox>(f, list).SelectedIndex = Array.IndexOf(Rows(f, list), row);
            Click(f, button);
        };
    }

    static PipeServer.PipeServer Server
    {
        get
        {
            if (PGS.pgs.server == null) PGS.pgs.Start();
            return PGS.pgs.server;
        }
    }

    /// <summary>The pipe server's own list of connected clients.</summary>
    public static List<PipeServer.PipeServer.Client> Clients
    {
        get
        {
            return (List<PipeServer.PipeServer.Client>)typeof(PipeServer.PipeServer)
                .GetField("clients", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Server);
        }
    }

    /// <summary>
    /// What pgs sends to PGS while act runs, read from a client in the pipe server's own list.
    /// </summary>
    public static string Sent(Action act)
    {
        string file = Path.GetTempFileName();
        var client = new PipeServer.PipeServer.Client { stream = new FileStream(file, FileMode.Create) };
        var clients = Clients;
        lock (clients) clients.Add(client);
        try { act(); }
        finally
        {
            lock (clients) clients.Remove(client);
            client.stream.Close();
        }
        return File.ReadAllText(file);
    }

    /// <summary>
    /// A message from PGS, raised as the pipe server raises what it reads.
    /// </summary>
    public static void Receive(PipeServer.Messages code, string fields)
    {
        var handler = (PipeServer.PipeServer.MessageReceivedHandler)typeof(PipeServer.PipeServer)
            .GetField("MessageReceived", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Server);
        handler(null, Code(code) + "|" + fields);
    }

    public static string Code(PipeServer.Messages code)
    {
        return ((uint)code).ToString();
    }
}
