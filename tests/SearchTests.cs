/*
 * Tests the address search and the messages exchanged with PGS over the pipe server. Ui.Sent
 * records what the plug-in writes, and Ui.Receive feeds in replies as if PGS had sent them. The
 * tests also cover cancelling a key waiter, skipping a client whose stream is closed, and
 * converting the traced finish point to degrees.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CFPlugins;
using PGS;
using PipeServer;
using Xunit;

public class SearchTests
{
    [Fact]
    public void WaypointFromAddressSearchAtTheTracedFinish()
    {
        CFPOCKETGIS.SearchTimeOut = 300;
        var list = new List<PointD>();
        var editor = new WayPoints(list);
        string[] addresses = null, rows = null;
        // Steps: open the search and confirm, type "Tverskaya", then play PGS's replies: clear,
        // two addresses, a count of 2, and a traced finish. Then enter house "12", pick the first
        // address and confirm.
        string sent = Ui.Sent(() => Ui.Show(editor,
        f => Ui.Click(f, "BTNFROMSEARCH"),
        f => Ui.Click(f, "BTNOK"),
        f => Ui.Click(f, "BTNKEYBOARD"), Ui.Answer("Tverskaya"),
        f =>
        {
            Ui.Receive(Messages.AddressesCleared, "");
            Ui.Receive(Messages.AddressesItem, "Tverskaya st\r\nMoscow");
            Ui.Receive(Messages.AddressesItem, "Tverskaya sq\r\nMoscow");
            Ui.Receive(Messages.AddressesPopulated, "2");
            Ui.Receive(Messages.RouteTraced, "37618423|55751244");
        },
        f =>
        {
            addresses = Ui.Rows(f, "LBADDRESSES");
            Ui.Click(f, "BTNHOUSE");
        },
        Ui.Answer("12"),
        Ui.Pick("LBADDRESSES", "Tverskaya st\r\nMoscow", "BTNOK"),
        f => Ui.Click(f, "BTNOK")));
        rows = Ui.Rows(editor, "LBWAYPOINTS");

        Assert.Equal(new[] { "Tverskaya st\r\nMoscow", "Tverskaya sq\r\nMoscow" }, addresses);
        // Messages are written back to back with no separator: calibrate with no fields, the typed
        // street, then the chosen address with the house number.
        Assert.Equal(Ui.Code(Messages.CalibrateSearch) + Ui.Code(Messages.SearchString) + "|Tverskaya"
            + Ui.Code(Messages.SearchString) + "|Tverskaya st\r\nMoscow|12", sent);
        // The finish 37618423|55751244 becomes X=37.618423 and Y=55.751244, and the name is the
        // address's first line plus ", 12".
        Assert.Equal(new[] { new PointD { Name = "Tverskaya st, 12", X = 37.618423, Y = 55.751244 } }, list);
        Assert.Equal(new[] { "Tverskaya st, 12" }, rows);
    }

    [Fact]
    public void CancelledKeyWaiterSendsNothing()
    {
        string sent = Ui.Sent(() =>
        {
            // The first waiter gets a far larger wait argument. It is cancelled through the shared
            // cancel event once IsBusy shows it is waiting, so only the second waiter's search
            // string is sent.
            Thread first = new Thread(new clsKeyWaiter("Tver", 5000).Start);
            first.Start();
            while (!clsKeyWaiter.IsBusy) Thread.Sleep(10);
            clsKeyWaiter.cancel.Set();
            first.Join();
            new clsKeyWaiter("Tverskaya", 10).Start();
        });

        Assert.Equal(Ui.Code(Messages.SearchString) + "|Tverskaya", sent);
    }

    [Fact]
    public void ClientThatHasGoneIsSkippedAndTheRestStillGetTheMessage()
    {
        var gone = new PipeServer.PipeServer.Client { stream = new FileStream(Path.GetTempFileName(), FileMode.Create) };
        gone.stream.Close();
        string sent = Ui.Sent(() =>
        {
            // The closed client is put ahead of the recording one, so the test checks that a write
            // failing on it does not stop the message reaching later clients.
            lock (Ui.Clients) Ui.Clients.Insert(0, gone);
            try { pgs.RouteCancel(); }
            finally { lock (Ui.Clients) Ui.Clients.Remove(gone); }
        });

        Assert.Equal(Ui.Code(Messages.RouteCancel), sent);
    }

    [Fact]
    public void RouteTracedSetsTheFinishInPgUnitsAndPgToGeoGivesDegrees()
    {
        Ui.Receive(Messages.RouteTraced, "-1|2");

        // ReadFinish keeps the raw values, negative ones included, and PGToGeo divides 55751244
        // back to 55.751244.
        Assert.Equal(new Point(-1, 2), pgs.ReadFinish());
        Assert.Equal(55.751244, pgs.PGToGeo(55751244), 9);
    }
}
