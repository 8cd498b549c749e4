/*
 * Drives the FileBrowser dialog through scripted taps in a new, empty temporary folder, with the
 * filter ".wps". The tests cover entering a folder and loading a file, creating a name in save
 * mode, the overwrite question, going back to the drive list and removing entries. Each test reads
 * the chosen path from ResultData and the outcome from DialogResult.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using CFPlugins;
using Xunit;

public class FileBrowserTests
{
    /// <summary>
    /// xUnit makes a new instance of the class for each test, so each test starts in an empty
    /// folder under a random name.
    /// </summary>
    readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    FileBrowser Browse(string folder, FileBrowserMode mode, params System.Action<Form>[] steps)
    {
        FileBrowser browser = new FileBrowser("Title", folder, mode, ".wps", false, false);
        Ui.Show(browser, steps);
        return browser;
    }

    [Fact]
    public void BrowsesIntoFolderAndLoadsFileOfTheFilter()
    {
        Directory.CreateDirectory(Path.Combine(root, "sub"));
        File.WriteAllText(Path.Combine(root, "sub", "list.wps"), "");
        File.WriteAllText(Path.Combine(root, "sub", "notes.txt"), "");
        string[] rows = null;
        string count = null;

        // Pick selects "sub" and taps FORWARD, so the next step acts on the listing of sub.
        FileBrowser browser = Browse(root, FileBrowserMode.Load,
            Ui.Pick("MAINPANEL", "sub", "FORWARD"),
            f =>
            {
                rows = Ui.Rows(f, "MAINPANEL");
                Ui.Find<ListBox>(f, "MAINPANEL").SelectedIndex = 0;
                count = Ui.Find(f, "LISTCOUNT").Text;
                Ui.Click(f, "LOAD");
            });

        // Only "list" is listed: notes.txt does not match the filter, and the row text drops the
        // ".wps" extension.
        Assert.Equal(new[] { "list" }, rows);
        Assert.Equal("1/1", count);
        Assert.Equal(DialogResult.OK, browser.DialogResult);
        // The result is the full path with the extension, even though the row showed the name
        // without it.
        Assert.Equal(Path.Combine(root, "sub", "list.wps"), browser.ResultData);
    }

    [Fact]
    public void CreateInSaveModeRefusesInvalidNameIgnoresEmptyAndAppendsFilter()
    {
        var messages = new List<string>();
        // CREATE three times. "a/b" brings up the single invalid-name message. "  " (blanks only)
        // gives neither a message nor a result, so the next step finds the browser again. "route"
        // gives root/route.wps.
        FileBrowser browser = Browse(root, FileBrowserMode.Save,
            f => Ui.Click(f, "CREATE"), Ui.Answer("a/b"), Ui.Message(messages),
            f => Ui.Click(f, "CREATE"), Ui.Answer("  "),
            f => Ui.Click(f, "CREATE"), Ui.Answer("route"));

        Assert.Equal(new[] { "The file name is not valid." }, messages);
        Assert.Equal(Path.Combine(root, "route.wps"), browser.ResultData);
    }

    [Fact]
    public void ChoosingExistingFileInSaveModeAsksBeforeOverwriting()
    {
        File.WriteAllText(Path.Combine(root, "old.wps"), "");
        var questions = new List<string>();
        // In save mode, loading an existing file first asks. CANCEL leaves ResultData null. LOAD
        // again, then Answer(null), taps OK without typing and accepts the overwrite.
        FileBrowser browser = Browse(root, FileBrowserMode.Save,
            Ui.Pick("MAINPANEL", "old", "LOAD"),
            f => { questions.Add(Ui.Find(f, "MESSAGE").Text); Ui.Click(f, "CANCEL"); },
            f => { Assert.Null(((FileBrowser)f).ResultData); Ui.Click(f, "LOAD"); },
            Ui.Answer(null));

        Assert.Equal(new[] { "Overwrite the file?" }, questions);
        Assert.Equal(Path.Combine(root, "old.wps"), browser.ResultData);
    }

    [Theory]
    [InlineData(FileBrowserMode.Load)]
    [InlineData(FileBrowserMode.Save)]
    public void BackGoesFromDriveRootToDriveListWhereNothingIsChosenOrCreatedThenCancels(FileBrowserMode mode)
    {
        string header = null;
        string[] drives = null;
        // The test starts at the drive root, so BACK leads to the drive list. If LOAD,
        // CREATEFOLDER or CREATE opened a dialog there, the next step would act on that dialog and
        // fail to find LISTHEADER.
        FileBrowser browser = Browse(Path.GetPathRoot(root), mode,
            f => Ui.Click(f, "BACK"),
            f =>
            {
                Ui.Find<ListBox>(f, "MAINPANEL").SelectedIndex = 0;
                Ui.Click(f, "LOAD");
                Ui.Click(f, "CREATEFOLDER");
                Ui.Click(f, "CREATE");
            },
            f =>
            {
                header = Ui.Find(f, "LISTHEADER").Text;
                drives = Ui.Rows(f, "MAINPANEL");
                Ui.Click(f, "BACK");
            });

        Assert.Equal("", header);
        // Drive rows read as the drive name, a space, then the drive type.
        Assert.Contains(DriveInfo.GetDrives()[0].Name + " " + DriveInfo.GetDrives()[0].DriveType, drives);
        Assert.Equal(DialogResult.Cancel, browser.DialogResult);
        Assert.Null(browser.ResultData);
    }

    [Fact]
    public void RemoveDeletesFileAndEmptyFolderAfterQuestion()
    {
        File.WriteAllText(Path.Combine(root, "gone.wps"), "");
        Directory.CreateDirectory(Path.Combine(root, "empty"));
        string[] rows = null;
        // The first removal is cancelled, so "gone" is still listed and can be picked again. Both
        // later removals are confirmed, which leaves the list and the folder empty.
        Browse(root, FileBrowserMode.Load,
            Ui.Pick("MAINPANEL", "gone", "REMOVE"), Ui.Answer(null, ok: false),
            Ui.Pick("MAINPANEL", "gone", "REMOVE"), Ui.Answer(null),
            Ui.Pick("MAINPANEL", "empty", "REMOVE"), Ui.Answer(null),
            f => { rows = Ui.Rows(f, "MAINPANEL"); Ui.Click(f, "CANCEL"); });

        Assert.Empty(rows);
        Assert.Empty(Directory.GetFileSystemEntries(root));
    }
}
