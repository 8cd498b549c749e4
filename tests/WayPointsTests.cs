/*
 * Tests the WayPoints editor on a list that it fills in place: entering coordinates with format
 * and range checks, saving to and loading from the favourites folder, adding the first point of a
 * saved route, reordering, renaming and deleting points, and the splash timing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CFPlugins;
using Xunit;

public class WayPointsTests
{
    static PointD Point(string name, double x, double y)
    {
        return new PointD { Name = name, X = x, Y = y };
    }

    static WayPoints Edit(List<PointD> list, params Action<Form>[] steps)
    {
        WayPoints editor = new WayPoints(list);
        Ui.Show(editor, steps);
        return editor;
    }

    [Fact]
    public void AddsPointsFromCoordinatesSavesAndLoadsThemBack()
    {
        // The file is removed first so that the save step starts without an earlier trip.wps.
        File.Delete(Path.Combine(Ui.Favourites, "trip.wps"));
        var saved = new List<PointD>();
        // Input is latitude#longitude. It is stored as X = longitude and Y = latitude and named
        // "lat lon" with trailing zeros dropped, so "55.700000#37.500000" gives "55.7 37.5".
        Edit(saved,
            f => Ui.Click(f, "BTNFROMCOORD"), Ui.Answer("55.751244#37.618423"),
            f => Ui.Click(f, "BTNFROMCOORD"), Ui.Answer("55.700000#37.500000"),
            f => Ui.Click(f, "BTNSAVELIST"), f => Ui.Click(f, "CREATE"), Ui.Answer("trip"),
            f => Ui.Click(f, "BTNOK"));

        string[] rows = null;
        string count = null;
        var loaded = new List<PointD> { Point("old", 1, 2) };
        // The list starts with "old", and afterwards it equals the saved list, so loading replaces
        // the points rather than adding to them.
        WayPoints editor = Edit(loaded,
            f => Ui.Click(f, "BTNLOADLIST"), Ui.Pick("MAINPANEL", "trip", "LOAD"),
            f =>
            {
                rows = Ui.Rows(f, "LBWAYPOINTS");
                count = Ui.Find(f, "LBLCOUNT").Text;
                Ui.Click(f, "BTNOK");
            });

        Assert.Equal(new[] { Point("55.751244 37.618423", 37.618423, 55.751244), Point("55.7 37.5", 37.5, 55.7) }, saved);
        Assert.Equal(saved, loaded);
        Assert.Equal(new[] { "55.751244 37.618423", "55.7 37.5" }, rows);
        // "1/2" shows the selected row's position out of the total number of points.
        Assert.Equal("1/2", count);
        Assert.Equal(DialogResult.OK, editor.DialogResult);
        // The loaded file is closed again, so it can be opened for writing alone.
        new FileStream(Path.Combine(Ui.Favourites, "trip.wps"), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
    }

    [Fact]
    public void CoordinatesOfWrongFormatOrOutOfRangeArePromptedAgain()
    {
        var messages = new List<string>();
        string kept = null;
        var list = new List<PointD>();
        // "55.75#37.61" lacks six decimals and gets the format message, and the prompt comes back
        // with that text kept. The next two answers each place the point outside the map. After
        // each message the same prompt returns, until Cancel leaves the list empty.
        Edit(list,
            f => Ui.Click(f, "BTNFROMCOORD"), Ui.Answer("55.75#37.61"), Ui.Message(messages),
            f => { kept = Ui.Find(f, "INPUT").Text; Ui.Answer("54.000000#37.618423")(f); }, Ui.Message(messages),
            Ui.Answer("55.751244#38.100000"), Ui.Message(messages),
            Ui.Answer(null, ok: false),
            f => Ui.Click(f, "BTNCANCEL"));

        Assert.Equal(new[] { "Coordinates as yy.dddddd#xx.dddddd", "The point is outside the map.", "The point is outside the map." }, messages);
        Assert.Equal("55.75#37.61", kept);
        Assert.Empty(list);
    }

    [Fact]
    public void SavedRouteAddsItsFirstPointInDegreesAndCancelsTheRoute()
    {
        // The route file holds a header line, then index|name|x|y. Only the first point is added:
        // its values are divided by 1,000,000 and it is named after the file.
        File.WriteAllLines(Path.Combine(Ui.Favourites, "home.lm3"),
            new[] { "header", "0|start|37618423|55751244", "1|end|37500000|55700000" });
        var list = new List<PointD>();
        string sent = Ui.Sent(() => Edit(list,
            f => Ui.Click(f, "BTNFROMSAVED"), Ui.Pick("MAINPANEL", "home", "LOAD"),
            f => Ui.Click(f, "BTNOK")));

        Assert.Equal(new[] { Point("home", 37.618423, 55.751244) }, list);
        Assert.Equal(Ui.Code(PipeServer.Messages.RouteCancel), sent);
    }

    [Fact]
    public void MovingDeletingAndRenamingKeepListAndRowsInStep()
    {
        // Trace: select a, down gives b,a,c at 2/3, down again gives b,c,a at 3/3, and up returns
        // to b,a,c at 2/3. Renaming gives x. After deleting x and selecting index 1, the rows read
        // b,c at 2/2. The header always shows the selected name, and the list changes in step with
        // the rows.
        var list = new List<PointD> { Point("a", 1, 1), Point("b", 2, 2), Point("c", 3, 3) };
        var seen = new List<string>();
        Action<Form> select(int i) => f => Ui.Find<ListBox>(f, "LBWAYPOINTS").SelectedIndex = i;
        Action<Form> check = f => seen.Add(string.Join(",", Ui.Rows(f, "LBWAYPOINTS")) + " "
            + string.Join(",", list.Select(p => p.Name)) + " " + Ui.Find(f, "LBLCOUNT").Text + " " + Ui.Find(f, "LBLLISTHEADER").Text);
        Edit(list,
            select(0), f => Ui.Click(f, "BTNWAYPOINTDOWN"), check,
            f => Ui.Click(f, "BTNWAYPOINTDOWN"), check,
            f => Ui.Click(f, "BTNWAYPOINTUP"), check,
            f => Ui.Click(f, "BTNEDITWAYPOINT"), Ui.Answer("x"), check,
            f => Ui.Click(f, "BTNDELETEWAYPOINT"), select(1), check,
            f => Ui.Click(f, "BTNOK"));

        Assert.Equal(new[] { "b,a,c b,a,c 2/3 a", "b,c,a b,c,a 3/3 a", "b,a,c b,a,c 2/3 a", "b,x,c b,x,c 2/3 x", "b,c b,c 2/2 c" }, seen);
        Assert.Equal(new[] { Point("b", 2, 2), Point("c", 3, 3) }, list);
    }

    [Fact]
    public void SplashClosesWithOkAfterFiveTicks()
    {
        // No steps are given, so the splash has to close by itself: the result is OK and the time
        // taken falls between 4.5 and 15 seconds.
        Splash splash = new Splash(Enumerable.Repeat("line", 6).ToList());
        var watch = System.Diagnostics.Stopwatch.StartNew();
        DialogResult result = Ui.Show(splash);

        Assert.Equal(DialogResult.OK, result);
        Assert.InRange(watch.ElapsedMilliseconds, 4500, 15000);
    }
}
