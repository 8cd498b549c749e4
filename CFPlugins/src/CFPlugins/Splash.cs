/*
 * A skinned splash dialog that shows six lines of caller-supplied text. It ends with
 * DialogResult.OK after about five seconds, or sooner when the form or a label is clicked; Escape
 * ends it with Cancel instead. CF_pluginInit wires the events, resolves skin and language, builds
 * the labels through CF_localskinsetup and starts a one-second timer. Close runs once five ticks
 * have been counted.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

using System.IO;
using System.Drawing;
using System.Windows.Forms;


using centrafuse.Plugins;
using centrafuse.Plugins.CFControls;


namespace CFPlugins
{
    public class Splash : CFDialog
    {
        #region Constants

        const string PluginName = "CFPOCKETGIS";
        const string PluginDialogName = "SPLASH";
        const string PluginPath = "plugins/CFPOCKETGIS/";
        const string PluginPathSkins = "plugins/CFPOCKETGIS/Skins/";
        const string PluginPathLanguages = "plugins/CFPOCKETGIS/Languages/";

        #endregion

        #region Fields

        /// <summary>
        /// Must hold at least six lines. With fewer, the label loop throws at the first missing
        /// line, and the labels after it are never created.
        /// </summary>
        List<string> text = new List<string>();
        private string _resultdata;
        private string language;

        /// <summary>
        /// Counts ticks from the first start and is never reset, so the count carries on across
        /// CF_pluginShow calls.
        /// </summary>
        int ticks;
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        #endregion

        #region Constructors (1)

        /// <summary>
        /// Copies the lines, so later changes to the caller's list do not reach the labels. All
        /// loading waits for CF_pluginInit.
        /// </summary>
        public Splash(List<string> SplashScreenText)
        {
            CF_pluginName = PluginDialogName;
            screenpath = "/SKIN/" + PluginDialogName;
            whichscreen = PluginDialogName;
            text.AddRange(SplashScreenText);

        }

        #endregion

        #region Properties (1)

        public string ResultData
        {
            get
            {
                return _resultdata;
            }
        }

        #endregion

        #region Methods

        public override void CF_pluginInit()
        {
            try
            {
                // init

                KeyDown += new KeyEventHandler(Splash_KeyDown);
                // Clicking the form itself also ends the splash with OK.
                this.Click += new EventHandler(Close);

                timer.Tick += new EventHandler(timer_Tick);
                // With 1000 ms ticks, the fifth tick closes the splash about five seconds after
                // the timer starts.
                timer.Interval = 1000;

                currentSkin = CF_getConfigSetting(CF_ConfigSettings.Skin);

                if (!Directory.Exists(PluginPathSkins + currentSkin))
                {
                    currentSkin = PluginName;
                    if (!Directory.Exists(PluginPathSkins + currentSkin))
                    {
                        CF_systemDisplayDialog(CF_Dialogs.OKDialog, "No skin found failure.");
                    }
                }

                language = CF_getConfigSetting(CF_ConfigSettings.Language).Trim();

                if (!File.Exists(PluginPathLanguages + language + ".xml"))
                {
                    language = "English";
                    Debug.WriteLine("Setting language to default");
                }

                CF_loadLang(PluginPathLanguages + language + ".xml");

                CF_localskinsetup();

                timer.Start();
            }
            catch (Exception x) { CFPOCKETGIS.WriteLog(x.ToString()); }
        }

        public override void CF_localskinsetup()
        {
            CFPOCKETGIS.WriteLog("CFPOCKETGIS:Splash CF_localskinsetup");
            try
            {
                CF_clearControls();
                string skinfolder = PluginPathSkins + currentSkin;

                CF_initSkin(skinfolder + "/skin.xml");

                CF_loadImages(skinfolder + "/Splash_off.png", skinfolder + "/Splash_down.png");
                ScalePlugin();

                // Controls
                for (int i = 1; i < 7; i++)
                {
                    CF_createLabel("LBL" + i.ToString(),
                        new MouseEventHandler(Close));
                    CF_updateText("LBL" + i.ToString(), text[i - 1]);
                }

                CFPOCKETGIS.WriteLog("CFPOCKETGIS:Splash CF_localskinsetup finished");
            }
            catch (Exception x) { CFPOCKETGIS.WriteLog(x.ToString()); }
        }

        /// <summary>
        /// Restarts the timer, then raises the window with a brief TopMost toggle; the 150 ms sleep
        /// blocks the calling thread.
        /// </summary>
        public override void CF_pluginShow()
        {
            base.CF_pluginShow();
            timer.Start();
            TopMost = true;
            Thread.Sleep(150);
            TopMost = false; 
        }

        #endregion

        private void Splash_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                _resultdata = null;
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Centres the splash in the configured screen area from the SPLASH skin's WIDTH and HEIGHT
        /// and ratios, plus the screen origin and the bounds of the one-based display
        /// pluginDisplay.
        /// </summary>
        private void ScalePlugin()
        {
            Debug.WriteLine("CFPOCKETGIS:Splash ScalePlugin");
            try
            {
                this.Bounds = new Rectangle(((int.Parse(CF_getConfigSetting(CF_ConfigSettings.ScreenWidth))
                    - (int)(int.Parse(pluginSkinReader.readPluginField(screenpath + "/WIDTH")) *
                    pluginSkinReader.skinWidthRatio)) / 2) + int.Parse(CF_getConfigSetting(CF_ConfigSettings.ScreenLeft)) +
                    Screen.AllScreens[pluginDisplay - 1].Bounds.X, ((int.Parse(CF_getConfigSetting(CF_ConfigSettings.ScreenHeight)) -
                        (int)(int.Parse(pluginSkinReader.readPluginField(screenpath + "/HEIGHT")) *
                        pluginSkinReader.skinHeightRatio)) / 2) + int.Parse(CF_getConfigSetting(CF_ConfigSettings.ScreenTop))
                        + Screen.AllScreens[pluginDisplay - 1].Bounds.Y,
                            (int)(int.Parse(pluginSkinReader.readPluginField(screenpath + "/WIDTH")) * pluginSkinReader.skinWidthRatio),
                            (int)(int.Parse(pluginSkinReader.readPluginField(screenpath + "/HEIGHT")) * pluginSkinReader.skinHeightRatio));
            }
            catch (Exception x) { CFPOCKETGIS.WriteLog(x.ToString()); }
        }

        /// <summary>
        /// Stops the timer first so no further tick can call this again, then ends the dialog as
        /// OK. The timer, the form click and the label clicks all use it.
        /// </summary>
        private void Close(object sender, EventArgs e)
        {
            timer.Stop();
            DialogResult = DialogResult.OK;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            ticks++;

            // Only the fifth tick triggers the close, and Close stops the timer there.
            if (ticks == 5)
            {
                Close(null, null);
            }
        }
    }
}
