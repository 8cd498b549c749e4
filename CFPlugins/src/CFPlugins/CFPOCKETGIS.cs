/*
 * Entry of the plug-in in the host. CF_pluginInit picks a skin and a language, each with a
 * fallback to the plug-in's own. It then creates the favourites folder, starts the PGS bridge,
 * shows a modal splash of six translated lines and builds the screen through CF_localskinsetup.
 * The one button opens WayPoints on the shared waypoint list and keeps the edited list only when
 * the editor returns OK. Closing the form stops the bridge that init started. Exceptions in init,
 * setup and the click go to the log file and do not reach the host.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using centrafuse.Plugins;

namespace CFPlugins
{
    /// <summary>
    /// The plug-in the host loads: it starts the bridge to PGS, shows the splash, and its main
    /// screen opens the waypoint editor on the plug-in's own list of waypoints.
    /// </summary>
    public class CFPOCKETGIS : CFPlugin
    {
        #region Constants

        const string PluginName = "CFPOCKETGIS";
        const string PluginPath = "plugins/CFPOCKETGIS/";
        const string PluginPathSkins = "plugins/CFPOCKETGIS/Skins/";
        const string PluginPathLanguages = "plugins/CFPOCKETGIS/Languages/";
        const string LanguageSection = "/APPLANG/CFPOCKETGIS/";

        #endregion

        #region Fields

        /// <summary>
        /// Where waypoint lists and saved routes are kept.
        /// </summary>
        public static string FavouritesPath = PluginPath + "Favourites";

        /// <summary>
        /// Pause in typing, in milliseconds, after which a search string goes to PGS.
        /// </summary>
        public static int SearchTimeOut = 1000;

        /// <summary>
        /// WriteLog is static and is called both from the UI and from the PGS bridge's message
        /// handler, so appends to the one file are serialized on this object.
        /// </summary>
        private static object logLock = new object();

        /// <summary>
        /// Starts empty on each load and lives only in memory; an editor OK replaces it as a whole.
        /// </summary>
        private List<PointD> waypoints = new List<PointD>();
        private string language;

        #endregion

        public CFPOCKETGIS()
        {
            CF_pluginName = PluginName;
            screenpath = "/SKIN/" + PluginName;
            whichscreen = PluginName;
        }

        public static void WriteLog(string text)
        {
            lock (logLock)
            {
                // The path is relative to the working directory, and every line starts with a
                // local timestamp to the millisecond.
                File.AppendAllText(PluginPath + PluginName + ".log",
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text + Environment.NewLine);
            }
        }

        public override void CF_pluginInit()
        {
            try
            {
                WriteLog("CFPOCKETGIS: CF_pluginInit");
                currentSkin = CF_getConfigSetting(CF_ConfigSettings.Skin);

                // A configured skin with no folder of its own falls back to the plug-in's folder;
                // when that is missing too, a dialog is shown and init still goes on.
                if (!Directory.Exists(PluginPathSkins + currentSkin))
                {
                    currentSkin = PluginName;
                    if (!Directory.Exists(PluginPathSkins + currentSkin))
                    {
                        CF_systemDisplayDialog(CF_Dialogs.OKDialog, "No skin found failure.");
                    }
                }

                language = CF_getConfigSetting(CF_ConfigSettings.Language).Trim();

                // Only the configured language's file is checked; English is then loaded without a
                // check.
                if (!File.Exists(PluginPathLanguages + language + ".xml"))
                {
                    language = "English";
                    Debug.WriteLine("Setting language to default");
                }

                CF_loadLang(PluginPathLanguages + language + ".xml");

                Directory.CreateDirectory(FavouritesPath);
                // The bridge's Send uses the server that Start creates, so the bridge is started
                // here, before any screen can send.
                PGS.pgs.Start();

                List<string> lines = new List<string>();
                // Reads the keys SPLASH1 to SPLASH6, with i running from 1 to 6.
                for (int i = 1; i < 7; i++)
                {
                    lines.Add(pluginLang.readPluginField(LanguageSection + "SPLASH" + i));
                }
                Splash splash = new Splash(lines);
                splash.MainForm = MainForm;
                splash.CF_pluginInit();
                // ShowDialog blocks here, so the skin is set up only after the splash is closed.
                splash.ShowDialog();
                splash.Dispose();

                CF_localskinsetup();
            }
            catch (Exception x) { WriteLog(x.ToString()); }
        }

        public override void CF_localskinsetup()
        {
            try
            {
                CF_clearControls();
                string skinfolder = PluginPathSkins + currentSkin;

                CF_initSkin(skinfolder + "/skin.xml");
                CF_loadImages(skinfolder + "/CFPOCKETGIS_off.png", skinfolder + "/CFPOCKETGIS_down.png");
                // int.Parse throws on an empty or non-numeric setting; the catch then logs it, and
                // the button below is not created.
                Bounds = new Rectangle(int.Parse(CF_getConfigSetting(CF_ConfigSettings.ScreenLeft)),
                    int.Parse(CF_getConfigSetting(CF_ConfigSettings.ScreenTop)),
                    int.Parse(CF_getConfigSetting(CF_ConfigSettings.ScreenWidth)),
                    int.Parse(CF_getConfigSetting(CF_ConfigSettings.ScreenHeight)));

                CF_createButton("BTNWAYPOINTS", pluginLang.readPluginField(LanguageSection + "BTNWAYPOINTS"),
                    new MouseEventHandler(BTNWAYPOINTS_Click));
            }
            catch (Exception x) { WriteLog(x.ToString()); }
        }

        private void BTNWAYPOINTS_Click(object sender, MouseEventArgs e)
        {
            try
            {
                WayPoints editor = new WayPoints(waypoints);
                editor.MainForm = MainForm;
                editor.CF_pluginInit();

                // Only an OK result replaces the list with the editor's ResultData; any other
                // result keeps the list held before.
                if (editor.ShowDialog() == DialogResult.OK)
                {
                    waypoints = editor.ResultData;
                }

                editor.Close();
                editor.Dispose();
            }
            catch (Exception x) { WriteLog(x.ToString()); }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Counterpart of the Start in CF_pluginInit; the bridge is stopped before the base
            // class finishes closing.
            PGS.pgs.Stop();
            base.OnFormClosed(e);
        }
    }
}
