/*
 * CF_pluginInit must run before the dialog is shown. It creates the address list, attaches the key
 * handlers and three handlers to the static PGS events, picks a skin and a language with
 * fallbacks, and lays out the screen. Keys and the on-screen keyboard edit the street text, and
 * each change signals any waiting clsKeyWaiter to cancel and starts a new one on its own thread.
 * The house number only updates its label. PGS's address events clear, fill and preselect the list
 * on the UI thread. OK sends the chosen line with the house number to PGS and closes, and closing
 * detaches the PGS handlers.
 */
using centrafuse.Plugins;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace CFPlugins
{
    /// <summary>
    /// Address search in PGS: the typed street goes to PGS once typing pauses for TimeOut ms, the
    /// addresses PGS finds fill the list, and OK returns "address text|house number".
    /// </summary>
    public class SearchDialog : CFDialog
    {
        #region Plugin Info
        private const string PluginName = "CFPOCKETGIS";
        private const string PluginDialogName = "SEARCH";
        private const string PluginPathSkins = "plugins/" + PluginName + "/Skins/";
        private const string PluginPathLanguages = "plugins/" + PluginName + "/Languages/";

        /// <summary>
        /// Created once in CF_pluginInit. Each skin setup clears Controls and places this same
        /// object again, so its items survive a re-layout.
        /// </summary>
        private CFControls.skinListbox LBADDRESSES;

        /// <summary>
        /// Root of this dialog's keys in the language file; TranslateText appends the upper-cased
        /// key.
        /// </summary>
        private string LanguageSection = "/APPLANG/SEARCH/";
        private string language;

        /// <summary>
        /// Street text and house number start empty and are kept in fields, so CF_localskinsetup
        /// can write them back into the new labels after a re-layout.
        /// </summary>
        private string search = string.Empty;
        private string house = string.Empty;
        /// <summary>
        /// Null until OK succeeds, so after a Cancel ResultData is still null.
        /// </summary>
        private string _resultdata;

        /// <summary>
        /// Pause in typing, in milliseconds, before the search string is sent.
        /// </summary>
        public int TimeOut;

        public SearchDialog()
        {
            CF_pluginName = PluginDialogName;
            screenpath = "/SKIN/" + PluginDialogName;
            whichscreen = PluginDialogName;
        }
        #endregion

        public string ResultData
        {
            get
            {
                return _resultdata;
            }
        }

        public override void CF_pluginInit()
        {
            try
            {
                LBADDRESSES = new CFControls.skinListbox();
                Controls.Add(LBADDRESSES);

                KeyDown += new KeyEventHandler(SearchDialog_KeyDown);
                KeyPress += new KeyPressEventHandler(SearchDialog_KeyPress);

                // These events are static, so PGS keeps a reference to this dialog until
                // OnFormClosed removes the handlers.
                PGS.pgs.OnAddressesCleared += new PGS.OnAddressesClearedEventHandler(pgs_OnAddressesCleared);
                PGS.pgs.OnAddressesItemReceived += new PGS.OnAddressesItemReceivedEventHandler(pgs_OnAddressesItemReceived);
                PGS.pgs.OnAddressesPopulated += new PGS.OnAddressesPopulatedEventHandler(pgs_OnAddressesPopulated);

                // Same fallbacks as the plug-in: first the plug-in's own skin folder, then the
                // English language file.
                currentSkin = CF_getConfigSetting(CF_ConfigSettings.Skin);
                if (!Directory.Exists(PluginPathSkins + currentSkin))
                {
                    currentSkin = PluginName;
                    if (!Directory.Exists(PluginPathSkins + currentSkin))
                    {
                        CF_systemDisplayDialog(CF_Dialogs.OkBox, "No skin found failure.");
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
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        public override void CF_localskinsetup()
        {
            CFPOCKETGIS.WriteLog("CFPOCKETGIS:SearchDialog CF_localskinsetup");
            try
            {
                CF_clearControls();

                string fullSkinPath = PluginPathSkins + currentSkin;
                CF_initSkin(fullSkinPath + "/skin.xml");
                CF_loadImages(fullSkinPath + "/Search_off.png", fullSkinPath + "/Search_down.png");
                // Centres the dialog on the configured screen size: with a width of 800 and a skin
                // WIDTH of 500, left is (800 - 500) / 2 = 150.
                Bounds = new Rectangle(
                    (Int32.Parse(CF_getConfigSetting(CF_ConfigSettings.Width)) - Int32.Parse(pluginSkinReader.readPluginField(screenpath + "/WIDTH"))) / 2,
                    (Int32.Parse(CF_getConfigSetting(CF_ConfigSettings.Height)) - Int32.Parse(pluginSkinReader.readPluginField(screenpath + "/HEIGHT"))) / 2,
                    Int32.Parse(pluginSkinReader.readPluginField(screenpath + "/WIDTH")),
                    Int32.Parse(pluginSkinReader.readPluginField(screenpath + "/HEIGHT")));

                // Places the list created in CF_pluginInit where the skin's LBADDRESSES node says.
                CF_createListView("LBADDRESSES", LBADDRESSES);

                CF_createLabel("LBLHEADER");
                CF_updateText("LBLHEADER", TranslateText("LBLHEADER"));
                CF_createLabel("LBLSEARCH");
                CF_updateText("LBLSEARCH", search);
                CF_createLabel("LBLHOUSE");
                CF_updateText("LBLHOUSE", house);

                CF_createButton("BTNKEYBOARD", TranslateText("BTNKEYBOARD"), new MouseEventHandler(BTNKEYBOARD_Click));
                CF_createButton("BTNHOUSE", TranslateText("BTNHOUSE"), new MouseEventHandler(BTNHOUSE_Click));
                CF_createButton("BTNCANCEL", TranslateText("BTNCANCEL"), new MouseEventHandler(BTNCANCEL_Click));
                CF_createButton("BTNOK", TranslateText("BTNOK"), new MouseEventHandler(BTNOK_Click));
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Cancels the pending send and starts a new wait for the changed text.
        /// </summary>
        private void SearchChanged()
        {
            CF_updateText("LBLSEARCH", search);
            // A waiter still running is signalled to cancel before the next one is made. When "ab"
            // is typed quickly, the waiter for "a" is told to stop and one for "ab" starts.
            if (clsKeyWaiter.IsBusy)
            {
                clsKeyWaiter.cancel.Set();
            }
            clsKeyWaiter waiter = new clsKeyWaiter(search, TimeOut);
            // A new thread is started for every change, and the dialog does not wait for it.
            new Thread(new ThreadStart(waiter.Start)).Start();
        }

        private void SearchDialog_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Backspace on an empty string matches neither branch, because '\b' is a control
            // character, so nothing happens; Enter, Tab and other control characters are ignored
            // the same way.
            if (e.KeyChar == '\b' && search.Length > 0)
            {
                search = search.Substring(0, search.Length - 1);
                SearchChanged();
            }
            else if (!char.IsControl(e.KeyChar))
            {
                search += e.KeyChar;
                SearchChanged();
            }
        }

        private void BTNKEYBOARD_Click(object sender, MouseEventArgs e)
        {
            try
            {
                string result = null;
                string resulttext = string.Empty;
                // The keyboard opens with the current text. The search text changes only on OK, so
                // a Cancel neither clears it nor restarts the wait.
                if (CF_systemDisplayDialog(CF_Dialogs.OSK, TranslateText("ENTERSTREET"), search, ref result, ref resulttext) == DialogResult.OK)
                {
                    search = result;
                    SearchChanged();
                }
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        private void BTNHOUSE_Click(object sender, MouseEventArgs e)
        {
            try
            {
                // The number pad starts from the current house number.
                string result = house;
                string resulttext = string.Empty;
                if (CF_systemDisplayDialog(CF_Dialogs.NumberPad, TranslateText("ENTERHOUSE"), ref result, ref resulttext) == DialogResult.OK)
                {
                    house = result;
                    // A new house number is not sent on its own; it goes out only with the address
                    // on OK.
                    CF_updateText("LBLHOUSE", house);
                }
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        private void BTNOK_Click(object sender, MouseEventArgs e)
        {
            try
            {
                // With no line selected, OK does nothing and the dialog stays open.
                if (LBADDRESSES.SelectedItem == null) return;

                // For the line "Main St" and the house "12" this gives "Main St|12"; with no house
                // number the string ends in '|'. The bridge sends it as the SearchString code, a
                // '|' and this text.
                _resultdata = LBADDRESSES.SelectedItem.Text + "|" + house;
                PGS.pgs.SendSearchString(_resultdata);
                // Setting DialogResult closes the modal dialog, and here that happens only after
                // the string is sent.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        private void BTNCANCEL_Click(object sender, MouseEventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void SearchDialog_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
            }
        }

        // PGS's messages arrive on the pipe's thread, so the list is changed on the dialog's own.
        private void pgs_OnAddressesCleared(object sender, EventArgs args)
        {
            BeginInvoke(new MethodInvoker(LBADDRESSES.ClearList));
        }

        private void pgs_OnAddressesItemReceived(object sender, PGS.ItemReceivedEventArgs args)
        {
            BeginInvoke(new MethodInvoker(delegate
            {
                // The item's value is the count before adding, so items get "0", "1", "2" in the
                // order their messages arrive.
                LBADDRESSES.Items.Add(new CFControls.skinListboxItem(args.ItemText, LBADDRESSES.Items.Count.ToString()));
            }));
        }

        private void pgs_OnAddressesPopulated(object sender, PGS.AddressesEventArgs args)
        {
            BeginInvoke(new MethodInvoker(delegate
            {
                // The count comes from PGS's message, not from the list; with 0 the selection is
                // left as it is.
                if (args.AddressesCount > 0) LBADDRESSES.SelectedIndex = 0;
            }));
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Removing with a new delegate works because delegates with the same target and method
            // are equal. Without these lines the static events would keep calling a closed dialog.
            PGS.pgs.OnAddressesCleared -= new PGS.OnAddressesClearedEventHandler(pgs_OnAddressesCleared);
            PGS.pgs.OnAddressesItemReceived -= new PGS.OnAddressesItemReceivedEventHandler(pgs_OnAddressesItemReceived);
            PGS.pgs.OnAddressesPopulated -= new PGS.OnAddressesPopulatedEventHandler(pgs_OnAddressesPopulated);
            base.OnFormClosed(e);
        }

        private string TranslateText(string text)
        {
            // A missing key comes back as "", so the key itself is shown; for example, the OK
            // button would read "BTNOK".
            string translatedText = pluginLang.readPluginField(LanguageSection + text.ToUpper());
            if (translatedText == "")
                return text;
            return translatedText;
        }
    }
}
