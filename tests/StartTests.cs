using System.Linq;
using System.Windows.Forms;
using centrafuse.Plugins;
using CFPlugins;
using Xunit;

public class StartTests
{
    [Fact]
    public void HostStartsPluginWithSplashAndMainScreenOpensWaypointEditor()
    {
        string[] splash = null;
        Form editor = null;
        Ui.Run(() =>
        {
            CFPlugin plugin = Host.Load("CFPOCKETGIS.dll");
            Ui.Click(plugin, "BTNWAYPOINTS");
            plugin.Dispose();
        },
        f =>
        {
            // The splash fills LBL1 to LBL6, the plug-in name first. A tap on any label closes it
            // early.
            splash = Enumerable.Range(1, 6).Select(i => Ui.Find(f, "LBL" + i).Text).ToArray();
            Ui.Click(f, "LBL3");
        },
        f =>
        {
            editor = f;
            Ui.Click(f, "BTNCANCEL");
        });

        Assert.Equal("CFPOCKETGIS", splash[0]);
        Assert.DoesNotContain("", splash);
        Assert.IsType<WayPoints>(editor);
    }
}
