/*
 * A skinned dialog for walking drives and folders that hands a chosen, typed or confirmed path
 * back through ResultData, with DialogResult set to OK. An empty currentFolder means the list
 * shows drives, not folder contents, and each drive row's position indexes both di and
 * volumeTypes. CF_pluginInit has to run first. It creates MAINPANEL, resolves skin and language,
 * loads the icons and then calls CF_localskinsetup, which builds the buttons and fills the list
 * through UpdateList. The button handlers change currentFolder and call UpdateList again, or end
 * the dialog by setting DialogResult. Most handlers catch exceptions and write them to the plugin
 * log instead of letting them escape.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;

using centrafuse.Plugins;
using centrafuse.Plugins.CFControls;

namespace CFPlugins
{
    /// <summary>
    /// The load or save mode, the return-folder switch and the extension filter are fixed in the
    /// constructor and only read afterwards by the handlers.
    /// </summary>
    public class FileBrowser : CFDialog
    {
        #region Constants

        /// <summary>
        /// Skin and language files are found relative to these paths, and PluginName also serves as
        /// the fallback skin folder name.
        /// </summary>
        const string PluginName = "CFPOCKETGIS";
        const string PluginDialogName = "FILEBROWSER";
        const string PluginPath = "plugins/CFPOCKETGIS/";
        const string PluginPathSkins = "plugins/CFPOCKETGIS/Skins/";
        const string PluginPathLanguages = "plugins/CFPOCKETGIS/Languages/";

        #endregion

        #region Fields

        /// <summary>
        /// Assigned only in CF_pluginInit, so the drive list and FORWARD_Click have no drives to
        /// index before that method has run.
        /// </summary>
        private DriveInfo[] di;
        private skinListbox MAINPANEL;

        /// <summary>
        /// An empty string means the drive list is showing, and every handler tests for it before
        /// treating rows as folder entries. The same value is shown as the list header.
        /// </summary>
        private string currentFolder = string.Empty;

        /// <summary>
        /// True only for FileBrowserMode.Load. Otherwise the dialog acts as a save browser, where
        /// CREATE and CREATEFOLDER work and LOAD asks before overwriting.
        /// </summary>
        private bool IsLoad;
        /// <summary>
        /// In load mode this makes LOAD_Click return the current folder itself instead of the
        /// selected entry.
        /// </summary>
        private bool returnfolder;

        /// <summary>
        /// Stays null unless a load or create handler sets it just before DialogResult becomes OK.
        /// </summary>
        private string _resultdata;
        private string language;
        private string caption;

        #endregion

        #region Constructors (1)

        /// <summary>
        /// Stores the options only, and the controls are built later in CF_pluginInit. A starting
        /// folder that is empty or does not exist leaves currentFolder empty, so the dialog opens
        /// on the drive list.
        /// </summary>
        public FileBrowser(string Caption, string StartingFolder, FileBrowserMode mode, string ExtensionFilter,
            bool ReturnFolder, bool ShowExtension)
        {
            showextension = ShowExtension;
            returnfolder = ReturnFolder;

            // Compared verbatim with Path.GetExtension, so it needs the leading dot. Because
            // string.Equals is ordinal, a filter of ".gpx" matches "track.gpx" but not
            // "track.GPX". CREATE_Click also appends it to typed names.
            extFilter = ExtensionFilter;

            if (mode == FileBrowserMode.Load)
            {
                IsLoad = true;
            }

            if (!StartingFolder.Equals(string.Empty))
            {
                if (Directory.Exists(StartingFolder))
                {
                    currentFolder = StartingFolder;
                }
                else
                {
                    currentFolder = string.Empty;
                }
            }

            // These tell the base dialog which skin section belongs to this form, and ScalePlugin
            // reads WIDTH and HEIGHT under /SKIN/FILEBROWSER.
            CF_pluginName = PluginDialogName;
            screenpath = "/SKIN/" + PluginDialogName;
            whichscreen = PluginDialogName;

            caption = Caption;
        }

        #endregion

        #region Properties (1)

        /// <summary>
        /// The caller reads this after the dialog ends. It is null unless a handler set it together
        /// with DialogResult.OK.
        /// </summary>
        public string ResultData
        {
            get
            {
                return _resultdata;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// MAINPANEL is created and wired before anything else because CF_localskinsetup and
        /// UpdateList both use it. If the configured skin or language is missing, the plugin's own
        /// skin folder and English are used instead. Any exception skips the rest of the setup and
        /// is only logged.
        /// </summary>
        public override void CF_pluginInit()
        {
            try
            {
                MAINPANEL = new skinListbox();
                MAINPANEL.SelectedIndexChanged += new EventHandler(MAINPANEL_SelectedIndexChanged);
                MAINPANEL.ListKeyDown += new KeyEventHandler(MAINPANEL_ListKeyDown);
                // With the single-click option, one tap on a row acts like a double click, so it
                // opens folders and drives or chooses a file at once.
                if (CF_getConfigFlag(CF_ConfigFlags.SingleClickSelect))
                    MAINPANEL.SingleClick += new EventHandler(MAINPANEL_DoubleClick);
                else
                    MAINPANEL.DoubleClick += new EventHandler(MAINPANEL_DoubleClick);
                Controls.Add(MAINPANEL);

                KeyDown += new KeyEventHandler(FileBrowser_KeyDown);

                currentSkin = CF_getConfigSetting(CF_ConfigSettings.Skin);

                // If even the fallback folder is missing, the user is warned but setup carries on
                // to the image loads below.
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

                // Image index 0 is empty and index 1 is the Forward arrow; UpdateList passes 1 for
                // folder rows and 0 for file rows.
                ArrayList f_Images = new ArrayList();

                f_Images.Add(null);
                f_Images.Add(Image.FromFile(PluginPathSkins + currentSkin + "/Forward.png"));

                MAINPANEL.ListImages = f_Images;

                // The drive array is captured once, and volumeTypes is filled in the same order, so
                // di[i], volumeTypes[i] and list row i refer to the same drive.
                di = DriveInfo.GetDrives();

                // One icon and one volume type name are collected per drive through vinfo, in the
                // same order as di.
                ArrayList tmpimages = new ArrayList();
                vinfo vi;
                foreach (DriveInfo ddi in di)
                {
                    // Each drive root name, such as "C:\" or "/", is taken as it is written.
                    vi = new vinfo(new Uri(ddi.Name, UriKind.RelativeOrAbsolute));
                    tmpimages.Add(vi.LargeIcon.ToBitmap());
                    volumeTypes.Add(vi.VolumeType.ToString());
                }

                MAINPANEL.FBListImages = tmpimages;

                // The controls are built last so that the list is filled only after di and
                // volumeTypes exist.
                CF_localskinsetup();
            }
            catch (Exception x) { CFPOCKETGIS.WriteLog(x.ToString()); }
        }

        /// <summary>
        /// Clears and rebuilds every control from the current skin, then refills the list.
        /// Rerunning it keeps the folder position, since currentFolder is not touched.
        /// </summary>
        public override void CF_localskinsetup()
        {
            CFPOCKETGIS.WriteLog("CFPOCKETGIS: FileBrowser CF_localskinsetup");
            try
            {
                CF_clearControls();
                string skinfolder = PluginPathSkins + currentSkin;

                CF_initSkin(skinfolder + "/skin.xml");

                CF_loadImages(skinfolder + "/FileBrowser_off.png", skinfolder + "/FileBrowser_down.png");
                // ScalePlugin must come after CF_initSkin because it reads the skin's WIDTH and
                // HEIGHT fields and its ratios.
                ScalePlugin();
                CF_createListView("MAINPANEL", MAINPANEL);

                // Controls
                CF_createLabel("TITLE");
                CF_updateText("TITLE", caption);

                CF_createLabel("LISTHEADER");
                CF_updateText("LISTHEADER", currentFolder);

                CF_createLabel("LISTCOUNT");
                UpdateMAINPANELListCount();

                // Labels come from TranslateText, which falls back to the key itself, so a missing
                // language entry shows, for example, "LOAD".
                CF_createButton("FORWARD", TranslateText("FORWARD"), FORWARD_Click);
                CF_createButton("CREATEFOLDER", TranslateText("CREATEFOLDER"), CREATEFOLDER_Click);

                CF_createButton("BACK", TranslateText("BACK"), BACK_Click);
                CF_createButton("CANCEL", TranslateText("CANCEL"), CANCEL_Click);

                CF_createButton("LOAD", TranslateText("LOAD"), LOAD_Click);
                CF_createButton("CREATE", TranslateText("CREATE"), CREATE_Click);

                CF_createButton("REMOVE", TranslateText("REMOVE"), REMOVE_Click);

                CF_createButton("PAGEUP", TranslateText("PAGEUP"), PAGEUP_Click);
                CF_createButton("PAGEDOWN", TranslateText("PAGEDOWN"), PAGEDOWN_Click);

                // UpdateList also sets LISTHEADER and LISTCOUNT again for the folder it loads.
                UpdateList(currentFolder);

                CFPOCKETGIS.WriteLog("CFPOCKETGIS: FileBrowser CF_localskinsetup finished");
            }

            catch (Exception x) { CFPOCKETGIS.WriteLog(x.ToString()); }
        }

        /// <summary>
        /// Setting TopMost true and then false raises the window above others once without keeping
        /// it pinned; the 150 ms sleep blocks the calling thread in between.
        /// </summary>
        public override void CF_pluginShow()
        {
            base.CF_pluginShow();

            TopMost = true;
            Thread.Sleep(150);
            TopMost = false; 
        }

        #endregion

        #region Events

        /// <summary>
        /// Inside a folder, a folder row is entered and a file row is chosen through LOAD_Click. At
        /// the drive list, the selected drive is opened only if it is ready; otherwise NOTREADY is
        /// shown and the list stays as it was.
        /// </summary>
        private void FORWARD_Click(object sender, MouseEventArgs e)
        {
            try
            {
                if (!currentFolder.Equals(string.Empty))
                {
                    if (MAINPANEL.AbsoluteItem.IsDir)
                    {
                        // Value holds only the entry name, so combining C:\Maps with "Roads" gives
                        // C:\Maps\Roads.
                        currentFolder = Path.Combine(currentFolder, MAINPANEL.AbsoluteItem.Value);
                        UpdateList(currentFolder);
                    }
                    else
                    {
                        LOAD_Click(null, null);
                    }
                }
                else
                {
                    // SelectedIndex is used directly as the drive index, which holds because
                    // UpdateList adds drive rows in di order.
                    if(!di[MAINPANEL.SelectedIndex].IsReady)
                    {
                        CF_systemDisplayDialog(CF_Dialogs.OKDialog, TranslateText("NOTREADY"));
                        MAINPANEL.Refresh();
                        return;
                    }
                    // The root name, for example "D:\", becomes the folder. From there BACK
                    // returns to the drive list, because Directory.GetParent gives null for a
                    // root.
                    currentFolder = di[MAINPANEL.SelectedIndex].Name;
                    UpdateList(currentFolder);
                }
            }
            catch (Exception x) { CFPOCKETGIS.WriteLog(x.ToString()); }
        }

        /// <summary>
        /// Asks for a name on the on-screen keyboard, creates that folder under currentFolder and
        /// moves into it.
        /// </summary>
        private void CREATEFOLDER_Click(object sender, MouseEventArgs e)
        {
            // Folders can be created only in save mode, and only inside a folder, not at the
            // drive list.
            if (IsLoad || currentFolder.Equals(string.Empty)) return;

            string txt;
            string info;

            try
            {
                DialogResult r = CF_systemDisplayDialog(CF_Dialogs.KeyboardDialog, TranslateText("CREATEFOLDER"),
                    out txt, out info);

                // Leading and trailing spaces are dropped, so input made only of spaces counts as
                // empty and does nothing.
                txt = txt.Trim();

                if (r == DialogResult.OK && !txt.Equals(string.Empty))
                {
                    // A name holding any character from GetInvalidPathChars is refused with
                    // INVALIDPATH before anything is created.
                    foreach (char c in Path.GetInvalidPathChars())
                    {
                        if (txt.Contains(c.ToString()))
                        {
                            CF_systemDisplayDialog(CF_Dialogs.OKDialog, TranslateText("INVALIDPATH"));
                            return;
                        }
                    }

                    txt = Path.Combine(currentFolder, txt);

                    // CreateDirectory does not fail when the folder already exists, so a name
                    // already in use simply opens that folder.
                    Directory.CreateDirectory(txt);

                    currentFolder = txt;

                    UpdateList(currentFolder);
                }
            }
            catch (Exception x) { CFPOCKETGIS.WriteLog(x.ToString()); }
        }

        /// <summary>
        /// At the drive list, Back ends the dialog as Cancel; otherwise it moves up one level. For
        /// example, C:\Maps\Roads goes to C:\Maps, then C:\, then the drive list.
        /// </summary>
        private void BACK_Click(object sender, MouseEventArgs e)
        {
            try
            {
                if (currentFolder.Equals(string.Empty))
                {
                    CANCEL_Click(null, null);
                    return;
                }

                DirectoryInfo info = Directory.GetParent(currentFolder);
                if (info != null)
                {
                    currentFolder = info.FullName;
                    UpdateList(currentFolder);
                }
                else
                {
                    currentFolder = string.Empty;
                    UpdateList(currentFolder);
                }
            }
            catch (Exception x) { CFPOCKETGIS.WriteLog(x.ToString()); }
        }

        /// <summary>
        /// Ends the dialog with Cancel and leaves ResultData as it was.
        /// </summary>
        private void CANCEL_Click(object sender, MouseEventArgs e)
        {
            try
            {
                DialogResult = DialogResult.Cancel;
            }
            catch (Exception x) { CFPOCKETGIS.WriteLog(x.ToString()); }
        }

        /// <summary>
        /// In load mode the result is either currentFolder or the selected entry's full path,
        /// depending on returnfolder. In save mode the selected entry is the file to overwrite, so
        /// OVERWRITE must be confirmed first. In every branch _resultdata is set before
        /// DialogResult becomes OK.
        /// </summary>
        private void LOAD_Click(object sender, MouseEventArgs e)
        {
            try
            {
                // At the drive list the rows are drives and not paths, so nothing is chosen.
                if (currentFolder.Equals(string.Empty)) return;

                if (IsLoad)
                {
                    if (returnfolder)
                    {
                        _resultdata = currentFolder;

                        DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        // Value is the full file name even when showextension hides the extension
                        // in the list, so the returned path matches the file on disk.
                        _resultdata = Path.Combine(currentFolder, MAINPANEL.AbsoluteItem.Value);

                        DialogResult = DialogResult.OK;
                    }
                }
                else
                {
                    DialogResult result = CF_systemDisplayDialog(CF_Dialogs.ConfirmationDialog, TranslateText("OVERWRITE"));
                    if (result == DialogResult.OK)
                    {
                        _resultdata = Path.Combine(currentFolder, MAINPANEL.AbsoluteItem.Value);

                        DialogResult = DialogResult.OK;
                    }
                }
            }
            catch (Exception x) { CFPOCKETGIS.WriteLog(x.ToString()); }
        }

        private void CREATE_Click(object sender, MouseEventArgs e)
        {
            // A new file name can be entered only in save mode and inside a folder; the file
            // itself is not created here, only its path is returned.
            if (IsLoad || currentFolder.Equals(string.Empty)) return;

            string txt;
            string info;

            try
            {
                DialogResult r = CF_systemDisplayDialog(CF_Dialogs.KeyboardDialog, TranslateText("CREATEFILE"),
                    out txt, out info);

                txt = txt.Trim();

                if (r == DialogResult.OK && !txt.Equals(string.Empty))
                {
                    // The filter is appended as the extension, so typing "route" with the filter
                    // ".gpx" gives "route.gpx". With an empty filter the name is kept as typed.
                    txt += extFilter;

                    // The check runs after appending, so the filter's own characters are checked
                    // too. Any invalid character shows INVALIDFILENAME and nothing is returned.
                    foreach (char c in Path.GetInvalidFileNameChars())
                    {
                        if (txt.Contains(c.ToString()))
                        {
                            CF_systemDisplayDialog(CF_Dialogs.OKDialog, TranslateText("INVALIDFILENAME"));
                            return;
                        }
                    }

                    // A name that is already taken asks before it is returned for overwriting.
                    if (File.Exists(Path.Combine(currentFolder, txt)) && CF_systemDisplayDialog(
                        CF_Dialogs.ConfirmationDialog, TranslateText("OVERWRITE")) != DialogResult.OK) return;

                    _resultdata = Path.Combine(currentFolder, txt);

                    DialogResult = DialogResult.OK;
                }
            }
            catch (Exception x) { CFPOCKETGIS.WriteLog(x.ToString()); }
        }

        /// <summary>
        /// Deletes the selected entry after a confirmation whose text depends on whether the row is
        /// a folder or a file, then reloads the list. At the drive list it does nothing.
        /// </summary>
        private void REMOVE_Click(object sender, MouseEventArgs e)
        {
            try
            {
                if (!currentFolder.Equals(string.Empty))
                {
                    if (MAINPANEL.AbsoluteItem.IsDir)
                    {
                        DialogResult r = CF_systemDisplayDialog(CF_Dialogs.ConfirmationDialog,
                            TranslateText("DELETEFOLDER"));
                        if (r == DialogResult.OK)
                        {
                            string deletedir = Path.Combine(currentFolder, MAINPANEL.AbsoluteItem.Value);
                            // Directory.Delete without the recursive flag throws for a folder that
                            // is not empty. The exception is logged and the list is not reloaded.
                            Directory.Delete(deletedir);
                            UpdateList(currentFolder);
                        }
                    }
                    else
                    {

                        DialogResult r = CF_systemDisplayDialog(CF_Dialogs.ConfirmationDialog,
                            TranslateText("DELETEFILE"));
                        if (r == DialogResult.OK)
                        {
                            string deletefile = Path.Combine(currentFolder, MAINPANEL.AbsoluteItem.Value);
                            File.Delete(deletefile);
                            UpdateList(currentFolder);
                        }
                    }
                }
            }
            catch (Exception x) { CFPOCKETGIS.WriteLog(x.ToString()); }
        }

        /// <summary>
        /// Paging is started and stopped within the same click, so it does not keep running after
        /// the handler returns.
        /// </summary>
        private void PAGEUP_Click(object sender, MouseEventArgs e)
        {
            try
            {
                MAINPANEL.startPaging(skinListbox.PagingDirection.UP);
                MAINPANEL.stopPaging();
            }
            catch (Exception x) { CFPOCKETGIS.WriteLog(x.ToString()); }
        }

        private void PAGEDOWN_Click(object sender, MouseEventArgs e)
        {
            try
            {
                MAINPANEL.startPaging(skinListbox.PagingDirection.DOWN);
                MAINPANEL.stopPaging();
            }
            catch (Exception x) { CFPOCKETGIS.WriteLog(x.ToString()); }
        }

        /// <summary>
        /// Activating a row goes through FORWARD_Click, so it opens a drive or folder, or chooses a
        /// file.
        /// </summary>
        private void MAINPANEL_DoubleClick(object sender, EventArgs e)
        {
            FORWARD_Click(null, null);
        }

        /// <summary>
        /// Keeps the position counter in step with the current selection.
        /// </summary>
        private void MAINPANEL_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateMAINPANELListCount();
        }

        private void MAINPANEL_ListKeyDown(object sender, KeyEventArgs e)
        {
            
        }

        /// <summary>
        /// Shows the one-based position, so SelectedIndex 2 in a list of 10 items shows "3/10"; an
        /// empty list shows "0/0".
        /// </summary>
        private void UpdateMAINPANELListCount()
        {
            try
            {
                if (MAINPANEL.Items.Count > 0)
                {
                    CF_updateText("LISTCOUNT", (MAINPANEL.SelectedIndex + 1).ToString() + "/" +
                        MAINPANEL.Items.Count.ToString());
                }
                else
                {
                    CF_updateText("LISTCOUNT", "0/0");
                }
            }
            catch (Exception x) { CFPOCKETGIS.WriteLog(x.ToString()); }
        }

        /// <summary>
        /// Escape cancels from anywhere on the form and clears the result, so ResultData reads
        /// null.
        /// </summary>
        private void FileBrowser_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                _resultdata = null;
                DialogResult = DialogResult.Cancel;
            }
        }

        #endregion

        #region Private Methods
        
        /// <summary>
        /// Centres the dialog in the configured screen area. Width and height are the skin's WIDTH
        /// and HEIGHT times the skin ratios. Each offset is half the leftover space, plus the
        /// configured screen origin, plus the bounds of the one-based display pluginDisplay. For
        /// example, screen width 800 with skin width 600 and ratio 1.0 gives (800 − 600) / 2 = 100,
        /// plus ScreenLeft and that display's X.
        /// </summary>
        private void ScalePlugin()
        {
            CFPOCKETGIS.WriteLog("CFPOCKETGIS:FileBrowser ScalePlugin");
            try
            {
                this.Bounds = new Rectangle(((int.Parse(CF_getConfigSetting(CF_ConfigSettings.ScreenWidth)) -
                    (int)(int.Parse(pluginSkinReader.readPluginField(screenpath + "/WIDTH")) *
                    pluginSkinReader.skinWidthRatio)) / 2) + int.Parse(CF_getConfigSetting(CF_ConfigSettings.ScreenLeft)) +
                        System.Windows.Forms.Screen.AllScreens[pluginDisplay - 1].Bounds.X, ((int.Parse(CF_getConfigSetting
                        (CF_ConfigSettings.ScreenHeight)) - (int)(int.Parse(pluginSkinReader.readPluginField(screenpath + "/HEIGHT")) *
                    pluginSkinReader.skinHeightRatio)) / 2) + int.Parse(CF_getConfigSetting(CF_ConfigSettings.ScreenTop)) +
                        System.Windows.Forms.Screen.AllScreens[pluginDisplay - 1].Bounds.Y,
                            (int)(int.Parse(pluginSkinReader.readPluginField(screenpath + "/WIDTH")) * pluginSkinReader.skinWidthRatio),
                            (int)(int.Parse(pluginSkinReader.readPluginField(screenpath + "/HEIGHT")) * pluginSkinReader.skinHeightRatio));
            }
            catch (Exception x) { CFPOCKETGIS.WriteLog(x.ToString()); }
        }

        /// <summary>
        /// Looks the key up, upper-cased, under /APPLANG/FILEBROWSER/ in the loaded language file.
        /// The entries SPC, SLASH and EMPTY stand for a space, a slash and an empty label. A
        /// missing entry returns the key as passed, and a literal backslash-n becomes a line break.
        /// </summary>
        private string TranslateText(string text)
        {
            string LanguageSection = "/APPLANG/FILEBROWSER/";
            string getVal = pluginLang.readPluginField(LanguageSection + (text.ToUpper()));

            if (getVal == "SPC") getVal = " ";
            if (getVal == "EMPTY") return "";
            if (getVal == "SLASH") getVal = "/";
            if (getVal == "") return text;

            return getVal.Replace("\\n", "\n");
        }

        /// <summary>
        /// Rebuilds the list from scratch. For a folder it adds subfolders first, then the files
        /// that pass the extension filter; for an empty string it adds one row per drive. Errors
        /// from reading the folder are not caught here; they reach the caller's catch after the
        /// list has already been cleared.
        /// </summary>
        private void UpdateList(string folder)
        {
            MAINPANEL.ClearList();
            if (!folder.Equals(string.Empty))
            {
                DirectoryInfo dir = new DirectoryInfo(folder);
                FileInfo[] files = dir.GetFiles();
                DirectoryInfo[] dirs = dir.GetDirectories();

                foreach (DirectoryInfo dirinfo in dirs)
                {
                    MAINPANEL.Items.Add(new skinListboxItem(dirinfo.Name,
                        dirinfo.Name, 1, true));
                }

                foreach (FileInfo info in files)
                {
                    // An empty filter lets every file through; otherwise only files whose
                    // extension equals the filter exactly are listed.
                    if (extFilter.Equals(string.Empty) || (Path.GetExtension(info.Name).Equals(extFilter)
                        && !extFilter.Equals(string.Empty)))
                    {
                        // Only the displayed text drops the extension; the stored value is always
                        // the full file name.
                        if (showextension)
                            MAINPANEL.Items.Add(new skinListboxItem(Path.GetFileName(info.Name),
                                info.Name, 0, false));
                        else
                            MAINPANEL.Items.Add(new skinListboxItem(Path.GetFileNameWithoutExtension(info.Name),
                                info.Name, 0, false));
                    }
                }
            }
            else
            {
                int counter = 0;
                foreach (DriveInfo info in di)
                {
                    // Each drive row shows the root name followed by its volume type and stores
                    // its position as text. The same position is passed as the image index,
                    // matching the icon added for that drive in CF_pluginInit.
                    MAINPANEL.Items.Add(new skinListboxItem(info.Name + " " + volumeTypes[counter], counter.ToString(),
                        counter, true, true));
                    counter++;
                }
            }

            // The header is empty at the drive list, since currentFolder is empty there.
            CF_updateText("LISTHEADER", currentFolder);

            UpdateMAINPANELListCount();
            MAINPANEL.Refresh();
            MAINPANEL.Focus();
        }

        #endregion

        /// <summary>
        /// Holds one volume type text per drive, filled in di order in CF_pluginInit and read by
        /// position in UpdateList.
        /// </summary>
        ArrayList volumeTypes = new ArrayList();
        /// <summary>
        /// Defaults to true until the constructor replaces it with the caller's choice.
        /// </summary>
        bool showextension = true;
        string extFilter = string.Empty;
    }
}
