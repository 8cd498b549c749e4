/*
 * Runs a modal dialog where the user builds, renames and reorders a list of waypoints. The list is
 * the same List<PointD> passed to the constructor, and ResultData hands it back. CF_pluginInit
 * wires the listbox events, picks a skin and language with fallbacks, then calls
 * CF_localskinsetup, which fills the listbox and creates the labels and the buttons whose handlers
 * do all the editing. Each handler that changes the list makes the same change to waypoints and to
 * LBWAYPOINTS at the same index, so the two stay in step position by position, then refreshes the
 * count and header labels. Waypoints come from a search dialog, a typed coordinate pair, the first
 * point of a saved .lm3 route or a whole .wps file. .wps files are written back as one Name|X|Y
 * line per point.
 */
using centrafuse.Plugins;
using centrafuse.Plugins.CFControls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace CFPlugins
{
    public class WayPoints : CFDialog
    {
        #region Plugin Info
        //Set Plugin Name and Path
        private const string PluginName = "CFPOCKETGIS";
        /// <summary>
        /// Used both as CF_pluginName and as whichscreen in the constructor, so one value
        /// identifies the dialog in both roles.
        /// </summary>
        private const string PluginDialogName = "WAYPOINTS";
        private const string PluginPath = "plugins/" + PluginName + "/";
        /// <summary>
        /// A relative path, so it resolves against the process's current directory; the fallback
        /// skin file, for example, is plugins/CFPOCKETGIS/Skins/CFPOCKETGIS/skin.xml.
        /// </summary>
        private const string PluginPathSkins = "plugins/" + PluginName + "/Skins/";
        /// <summary>
        /// Language files are looked up here as the language name plus .xml, e.g.
        /// plugins/CFPOCKETGIS/Languages/English.xml for the fallback.
        /// </summary>
        private const string PluginPathLanguages = "plugins/" + PluginName + "/Languages/";

        //Controls
        private CFControls.skinListbox LBWAYPOINTS;

        //Languages
        private string LanguageSection = "/APPLANG/WAYPOINTS/";

        //Other vars
        private string language;

        //Variables
        private List<PointD> waypoints;

        //Constructor - store args into the plugin
        public WayPoints(List<PointD> Waypoints)
        {
            // Stored by reference, because assigning a List<T> does not copy it, so from here on
            // the caller's list and this field are one object.
            waypoints = Waypoints;
            //var - use this to call a 'pluginName' control/button (like from main screen)
            CF_pluginName = PluginDialogName; //This MUST be unique and must match the config entry
            //var - indicates the skinsection key for menu or dialog screens
            screenpath = "/SKIN/WAYPOINTS";
            //var - indicates the unique dialog window class name
            //used by plugins with with multiple displays so whichscreen scene can be loaded/used easier
            whichscreen = PluginDialogName;
        }
#endregion

        /// <summary>
        /// Returns the working list itself, so after ShowDialog the caller sees the edited order
        /// and names whatever the DialogResult; OK and Cancel do not roll back edits already made.
        /// </summary>
        public List<PointD> ResultData
        {
            get
            {
                return waypoints;
            }
        }

        /// <summary>
        /// Order matters here: the language file must be loaded before CF_localskinsetup, because
        /// that method builds every caption through TranslateText. Any exception is only logged,
        /// which can leave the dialog partly set up.
        /// </summary>
        public override void CF_pluginInit()
        {
            //put all your stuff to do at startup here
            try
            {
                // The listbox object is created once here and reused by CF_localskinsetup, which
                // fills it and hands it to CF_createListView.
                LBWAYPOINTS = new CFControls.skinListbox();

                // Only selection changes have a real handler, which drives the count and header
                // labels; the key-down, mouse-down and double-click handlers have empty bodies.
                LBWAYPOINTS.SelectedIndexChanged += new EventHandler(LBWAYPOINTS_SelectedIndexChanged);
                LBWAYPOINTS.ListKeyDown += new KeyEventHandler(LBWAYPOINTS_ListKeyDown);
                LBWAYPOINTS.MouseDown +=new MouseEventHandler(LBWAYPOINTS_MouseDown);
                LBWAYPOINTS.DoubleClick += new EventHandler(LBWAYPOINTS_DoubleClick);

                Controls.Add(LBWAYPOINTS);

                // Form-level key handler, so Escape cancels the dialog.
                KeyDown += new KeyEventHandler(WayPoints_KeyDown);

                //rs - read settings
                //'CF_getConfigSetting' get command.
                currentSkin = CF_getConfigSetting(CF_ConfigSettings.Skin);
                //check for needed skin components
                if (!Directory.Exists(PluginPathSkins + currentSkin))
                {
                    // The first fallback is a skin folder named after the plugin itself; if that
                    // is missing too, the user is told and setup carries on.
                    currentSkin = PluginName;
                    if (!Directory.Exists(PluginPathSkins + currentSkin))
                    {
                        CF_systemDisplayDialog(CF_Dialogs.OkBox, "No skin found failure.");
                    }
                }

                // Trimmed because the language file name is built directly from this value.
                language = CF_getConfigSetting(CF_ConfigSettings.Language).Trim();
                //check to make sure xml file exist, if not use english version
                if (!File.Exists(PluginPathLanguages + language + ".xml"))
                {
                    // Any language without a matching .xml file falls back to English.
                    language = "English";
                    Debug.WriteLine("Setting language to default");
                }
                //load language, needed for all the '= TranslateText(..)' below
                CF_loadLang(PluginPathLanguages + language + ".xml");

                //now that the skin is selected, lets tell it to load
                CF_localskinsetup();
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Builds the screen: loads the skin and background images, sizes the form, then creates
        /// the listbox, labels and buttons. The string keys passed here are looked up in the skin
        /// file and, through TranslateText, in the language section.
        /// </summary>
        public override void CF_localskinsetup()
        {
            CFPOCKETGIS.WriteLog("CFPOCKETGIS:WayPoints CF_localskinsetup");
            try
            {
                CF_clearControls();

                string fullSkinPath = PluginPathSkins + currentSkin; //quick shortcut, not required

                //load the skin for the current screen only, '\\skin.xml' not required
                CF_initSkin(fullSkinPath + "/skin.xml");

                //load bg image and maybe down effect.
                CF_loadImages(fullSkinPath + "/Waypoints_off.png",
                              fullSkinPath + "/Waypoints_down.png");

                //this scales and positions the form so it comes up centered
                ScalePlugin();

                //////////////////
                //plugin controls
                //create 'waypoints' list
                CF_createListView("LBWAYPOINTS", LBWAYPOINTS);
                {
                    // Each item's value is its position in waypoints at the time it is added,
                    // written as text; the third point, for example, gets the value "2".
                    int index = 0;
                    foreach (PointD Point in waypoints)
                    {
                        LBWAYPOINTS.Items.Add(new CFControls.skinListboxItem(Point.Name, index.ToString()));
                        index++;
                    }
                }
                //heading label
                CF_createLabel("LBLHEADER");
                CF_updateText("LBLHEADER", TranslateText("LBLHEADER"));
                //listbox header label
                CF_createLabel("LBLLISTHEADER");
                //listbox count label
                CF_createLabel("LBLCOUNT");
                // Runs after LBLCOUNT is created so its text can be set; with no selection it
                // shows 0 over the item count.
                UpdateLBWAYPOINTSListCount();

                // A caption key missing from the language file shows as the key itself, e.g.
                // BTNLOADLIST.
                CF_createButton("BTNLOADLIST",
                                TranslateText("BTNLOADLIST"),
                                new MouseEventHandler(BTNLOADLIST_Click));
                CF_createButton("BTNSAVELIST",
                                TranslateText("BTNSAVELIST"),
                                new MouseEventHandler(BTNSAVELIST_Click));
                CF_createButton("BTNFROMSEARCH",
                                TranslateText("BTNFROMSEARCH"),
                                new MouseEventHandler(BTNFROMSEARCH_Click));
                CF_createButton("BTNFROMCOORD",
                                TranslateText("BTNFROMCOORD"),
                                new MouseEventHandler(BTNFROMCOORD_Click));
                CF_createButton("BTNFROMSAVED",
                                TranslateText("BTNFROMSAVED"),
                                new MouseEventHandler(BTNFROMSAVED_Click));
                CF_createButton("BTNCANCEL",
                                TranslateText("BTNCANCEL"),
                                new MouseEventHandler(BTNCANCEL_Click));
                CF_createButton("BTNOK",
                                TranslateText("BTNOK"),
                                new MouseEventHandler(BTNOK_Click));
                CF_createButton("BTNWAYPOINTDOWN",
                                TranslateText("BTNWAYPOINTDOWN"),
                                new MouseEventHandler(BTNWAYPOINTDOWN_Click));
                CF_createButton("BTNWAYPOINTUP",
                                TranslateText("BTNWAYPOINTUP"),
                                new MouseEventHandler(BTNWAYPOINTUP_Click));
                CF_createButton("BTNDELETEWAYPOINT",
                                TranslateText("BTNDELETEWAYPOINT"),
                                new MouseEventHandler(BTNDELETEWAYPOINT_Click));
                CF_createButton("BTNEDITWAYPOINT",
                                TranslateText("BTNEDITWAYPOINT"),
                                new MouseEventHandler(BTNEDITWAYPOINT_Click));
                // Scroll buttons take two handlers: the _Down handler starts paging and the _Click
                // handler stops it, so holding the button keeps the list scrolling.
                CF_createButton("BTNSCROLLUP",
                                TranslateText("BTNSCROLLUP"),
                                new MouseEventHandler(BTNSCROLLUP_Click),
                                new MouseEventHandler(BTNSCROLLUP_Down));
                CF_createButton("BTNSCROLLDOWN",
                                TranslateText("BTNSCROLLDOWN"),
                                new MouseEventHandler(BTNSCROLLDOWN_Click),
                                new MouseEventHandler(BTNSCROLLDOWN_Down));

                CFPOCKETGIS.WriteLog("CFPOCKETGIS:WayPoints CF_localskinsetup finished");
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Setting TopMost and then clearing it raises the dialog above other windows without
        /// leaving it on top. The 150 ms Sleep holds the UI thread for that time.
        /// </summary>
        public override void CF_pluginShow()
        {
            //put all your stuff to do when form is loaded/made visible
            base.CF_pluginShow();//don't remove!
            TopMost = true;
            System.Threading.Thread.Sleep(150);
            TopMost = false;
        }

        //ok
        private void BTNLOADLIST_Click(object sender, MouseEventArgs e)
        {
            // Replaces the whole list with the contents of a .wps file chosen from the favourites
            // folder; the file browser returns the chosen path in ResultData.
            try
            {
                FileBrowser fbrowser = new FileBrowser(TranslateText("LOADWAYPOINTS"), CFPOCKETGIS.FavouritesPath, FileBrowserMode.Load, ".wps", false, false);
                fbrowser.MainForm = MainForm;
                // The child dialog gets MainForm and CF_pluginInit before ShowDialog, the same
                // sequence every child dialog in this class follows.
                fbrowser.CF_pluginInit();

                DialogResult dr = fbrowser.ShowDialog();

                if (dr == DialogResult.OK)
                {
                    string path = fbrowser.ResultData;
                    FileStream fstream = new FileStream(path, FileMode.Open, FileAccess.Read);
                    StreamReader sreader = new StreamReader(fstream);

                    // Lines are parsed into this local list, which hides the field of the same
                    // name, so the field is reached as this.waypoints. A bad line throws before
                    // the field or the listbox is cleared, so a failed load leaves the current
                    // list as it was.
                    List<PointD> waypoints = new List<PointD>();

                    try
                    {
                        PointD tmpPoint = new PointD();

                        string line = string.Empty;
                        string[] vals = null;
                        // Reads until Peek reports that no further character is available.
                        while (sreader.Peek() > 0)
                        {
                            line = sreader.ReadLine();
                            // Each line must be Name|X|Y with invariant-culture numbers;
                            // Home|37.62|55.75 gives the name Home, X 37.62 and Y 55.75. Fewer
                            // than three fields throws IndexOutOfRangeException and a non-number
                            // throws FormatException, and both end in the catch below.
                            vals = line.Split('|');
                            tmpPoint.Name = vals[0];
                            tmpPoint.X = Double.Parse(vals[1], CultureInfo.InvariantCulture);
                            tmpPoint.Y = Double.Parse(vals[2], CultureInfo.InvariantCulture);

                            waypoints.Add(tmpPoint);
                        }

                        // Both collections are cleared and refilled together, so item positions
                        // match list positions again, with values renumbered from 0.
                        this.waypoints.Clear();
                        LBWAYPOINTS.ClearList();
                        this.waypoints.AddRange(waypoints);

                        {
                            int index = 0;
                            foreach (PointD Point in this.waypoints)
                            {
                                LBWAYPOINTS.Items.Add(new CFControls.skinListboxItem(Point.Name, index.ToString()));
                                index++;
                            }
                        }
                        // An empty file, as saving an empty list writes, loads as an empty list
                        // with nothing selected.
                        if (this.waypoints.Count > 0) LBWAYPOINTS.SelectedIndex = 0;
                        // The count and header then show the new first selection, or 0/0 and an
                        // empty header for an empty file.
                        LBWAYPOINTS.Refresh();
                        UpdateLBWAYPOINTSListCount();
                        UpdateListHeader();
                    }
                    catch (Exception ex)
                    {
                        CFPOCKETGIS.WriteLog(ex.Message);
                        // Only the message is logged; the user sees the translated
                        // ERRORREADINGFILE text.
                        CF_systemDisplayDialog(CF_Dialogs.OkBox, TranslateText("ERRORREADINGFILE"));
                    }
                    finally
                    {
                        // The reader and the stream are closed whether parsing succeeded or threw.
                        sreader.Close();
                        sreader.Dispose();
                        fstream.Close();
                        fstream.Dispose();
                    }

                }

                // The browser is closed after both OK and cancel.
                fbrowser.Close();
                fbrowser.Dispose();
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        //ok
        private void BTNSAVELIST_Click(object sender, MouseEventArgs e)
        {
            try
            {
                // Writes the current list to a .wps file in the favourites folder, in the same
                // Name|X|Y format that BTNLOADLIST_Click reads.
                FileBrowser fbrowser = new FileBrowser(TranslateText("SAVEWAYPOINTS"), CFPOCKETGIS.FavouritesPath, FileBrowserMode.Save, ".wps", false, false);
                fbrowser.MainForm = MainForm;
                fbrowser.CF_pluginInit();

                DialogResult dr = fbrowser.ShowDialog();

                if (dr == DialogResult.OK)
                {
                    string path = fbrowser.ResultData;
                    // FileMode.Create overwrites an existing file of the same name, and an empty
                    // list produces an empty file.
                    FileStream fstream = new FileStream(path, FileMode.Create, FileAccess.Write);
                    StreamWriter swriter = new StreamWriter(fstream);

                    string towrite = string.Empty;

                    try
                    {
                        foreach (PointD Point in waypoints)
                        {
                            // Invariant culture keeps a dot as the decimal separator whatever the
                            // system locale, matching the invariant parse on load; a point named
                            // Home with X 37.62 and Y 55.75 is written as Home|37.62|55.75.
                            towrite = Point.Name + "|"
                                    + Point.X.ToString(CultureInfo.InvariantCulture) + "|"
                                    + Point.Y.ToString(CultureInfo.InvariantCulture);
                            swriter.WriteLine(towrite);
                        }
                    }
                    catch (Exception ex)
                    {
                        CF_systemDisplayDialog(CF_Dialogs.OkBox, TranslateText("ERRORWRITINGFILE"));
                        CFPOCKETGIS.WriteLog(ex.Message);
                    }
                    finally
                    {
                        swriter.Close();
                        swriter.Dispose();
                        fstream.Close();
                        fstream.Dispose();
                    }
                }

                fbrowser.Close();
                fbrowser.Dispose();
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        private void BTNFROMSEARCH_Click(object sender, MouseEventArgs e)
        {
            // Adds one waypoint from the search: it calibrates, runs SearchDialog with the
            // configured time-out, and after OK reads the finish point from PGS.pgs.
            try
            {
                PGS.pgs.CalibrateSearch();

                SearchDialog searchDlg = new SearchDialog();
                searchDlg.TimeOut = CFPOCKETGIS.SearchTimeOut;
                searchDlg.MainForm = MainForm;
                searchDlg.CF_pluginInit();

                DialogResult dr = searchDlg.ShowDialog();

                if (dr == DialogResult.OK)
                {
                    // The one-second Pause runs before ReadFinish, so the finish point is read
                    // only after it returns.
                    PGS.pgs.Pause(1000);
                    Point point = PGS.pgs.ReadFinish();
                    PointD waypoint = new PointD();
                    // Coordinates come from PGS.pgs.ReadFinish, converted axis by axis by PGToGeo;
                    // the dialog's ResultData supplies only the name.
                    waypoint.X = PGS.pgs.PGToGeo(point.X);
                    waypoint.Y = PGS.pgs.PGToGeo(point.Y);

                    Debug.Print("Result: " + searchDlg.ResultData);

                    string name = string.Empty;
                    // The name is the first line of the first |-separated field, plus ", " and the
                    // second field when that field exists and is not empty. A first field holding
                    // Main St, a CRLF and North, with a second field of 12, gives Main St, 12.
                    string[] rdata = searchDlg.ResultData.Split('|');

                    string[] streetData = Regex.Split(rdata[0], "\r\n");
                    name = streetData[0];
                    if (rdata.Length > 1 && !rdata[1].Equals(string.Empty)) name += ", " + rdata[1];

                    waypoint.Name = name;

                    waypoints.Add(waypoint);
                    // After Add the new point is last, so its value is Count - 1.
                    int index = waypoints.Count - 1;
                    LBWAYPOINTS.Items.Add(new CFControls.skinListboxItem(waypoint.Name, index.ToString()));
                    LBWAYPOINTS.Refresh();
                    UpdateLBWAYPOINTSListCount();

                }

                searchDlg.Close();
                searchDlg.Dispose();
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        private void BTNFROMCOORD_Click(object sender, MouseEventArgs e)
        {
            // Loops on the number pad until it gets a well-formed pair inside the accepted range,
            // or returns without changing anything when the pad is cancelled.
            try
            {
                // Starts as null and keeps the last entry across retries, because it is passed by
                // ref into the pad each time.
                string newname = null;
                string resulttext;
                double newx, newy;

                while (true)
                {
                    resulttext = string.Empty;
                    if (CF_systemDisplayDialog(CF_Dialogs.NumberPad, TranslateText("ENTERCOORDINATES"), ref newname, ref resulttext) == DialogResult.OK)
                    {
                        // The expected shape is 19 characters with dots at positions 2 and 12 and
                        // # at position 9, as in 55.750000#37.620000. Other characters are not
                        // checked here; a non-numeric one makes Double.Parse throw, which ends the
                        // handler through the outer catch.
                        if (newname.Length != 19
                            || !newname.Substring(2,1).Equals(".")
                            || !newname.Substring(12, 1).Equals(".")
                            || !newname.Substring(9, 1).Equals("#")
                            )
                        {
                            CF_systemDisplayDialog(CF_Dialogs.OkBox, TranslateText("ENTERCOORDINATES"));
                        }
                        else
                        {
                            // The part before # becomes Y and the part after it becomes X, so
                            // 55.750000#37.620000 gives Y 55.75 and X 37.62.
                            string[] coordsraw = newname.Split(new char[] { '#' });
                            newx = Double.Parse(coordsraw[1], CultureInfo.InvariantCulture);                            
                            newy = Double.Parse(coordsraw[0], CultureInfo.InvariantCulture);

                            // Both values must lie within fixed inclusive bounds: Y from 55.487272
                            // to 56.026304 and X from 37.114883 to 38.005724. The example passes,
                            // while a Y of 54.0 shows COORDOUTOFRANGE and the pad opens again.
                            if ( newy < 55.487272 || newy > 56.026304
                                || newx < 37.114883 || newx > 38.005724)
                            {
                                CF_systemDisplayDialog(CF_Dialogs.OkBox, TranslateText("COORDOUTOFRANGE"));
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                PointD waypoint = new PointD();
                waypoint.X = newx;
                waypoint.Y = newy;
                // The name is Y, a space, then X in invariant form, so the example becomes 55.75
                // 37.62 with the trailing zeros dropped.
                waypoint.Name = waypoint.Y.ToString(CultureInfo.InvariantCulture) + ' ' + waypoint.X.ToString(CultureInfo.InvariantCulture);

                waypoints.Add(waypoint);
                int index = waypoints.Count - 1;
                LBWAYPOINTS.Items.Add(new CFControls.skinListboxItem(waypoint.Name, index.ToString()));
                LBWAYPOINTS.Refresh();
                UpdateLBWAYPOINTSListCount();

            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        private void BTNFROMSAVED_Click(object sender, MouseEventArgs e)
        {
            // Adds one waypoint taken from a saved .lm3 route file and named after that file.
            try
            {
                //get saved route
                FileBrowser fbrowser = new FileBrowser(TranslateText("ROUTELOAD"), CFPOCKETGIS.FavouritesPath, FileBrowserMode.Load, ".lm3", false, false);
                fbrowser.MainForm = MainForm;
                fbrowser.CF_pluginInit();

                DialogResult routeR = fbrowser.ShowDialog();

                if (routeR == DialogResult.OK)
                {
                    PointD waypoint = new PointD();
                    FileStream fstream = new FileStream(fbrowser.ResultData, FileMode.Open, FileAccess.Read);

                    try
                    {
                        StreamReader reader = new StreamReader(fstream);

                        // The first line is skipped as a header and the point comes from the
                        // second line. A file with no second line leaves line null, so Split
                        // throws, the catch logs it and nothing is added.
                        string header = reader.ReadLine();
                        string line = reader.ReadLine();

                        string[] tmp = line.Split(new char[] { '|' });
                        {
                            // Fields 2 and 3 of that line are parsed as invariant integers and
                            // converted by PGToGeo into X and Y.
                            waypoint.X = PGS.pgs.PGToGeo(Int32.Parse(tmp[2], CultureInfo.InvariantCulture));
                            waypoint.Y = PGS.pgs.PGToGeo(Int32.Parse(tmp[3], CultureInfo.InvariantCulture));
                            // A route file named Work.lm3, for example, gives the name Work.
                            waypoint.Name = Path.GetFileNameWithoutExtension(fbrowser.ResultData);

                            waypoints.Add(waypoint);
                            int index = waypoints.Count - 1;
                            LBWAYPOINTS.Items.Add(new CFControls.skinListboxItem(waypoint.Name, index.ToString()));
                            LBWAYPOINTS.Refresh();
                            UpdateLBWAYPOINTSListCount();

                            // Runs only after the point has been added; an exception earlier in
                            // the try skips it.
                            PGS.pgs.RouteCancel(); //ATTENTION!
                        }
                    }
                    catch (Exception ex)
                    {
                        CFPOCKETGIS.WriteLog(ex.ToString());
                    }
                    finally
                    {
                        fstream.Close();
                        fstream.Dispose();
                    }

                }

                fbrowser.Close();
                fbrowser.Dispose();
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        //ok
        private void BTNCANCEL_Click(object sender, MouseEventArgs e)
        {
            try
            {
                // Setting DialogResult on a form shown with ShowDialog closes it and makes
                // ShowDialog return this value.
                DialogResult = DialogResult.Cancel;
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        //ok
        private void BTNOK_Click(object sender, MouseEventArgs e)
        {
            // Closes the dialog the same way as Cancel but with OK; the caller then reads
            // ResultData.
            DialogResult = DialogResult.OK;
        }

        private void BTNWAYPOINTDOWN_Click(object sender, MouseEventArgs e)
        {
            // Moves the selected waypoint one place later in both the list and the listbox and
            // keeps it selected.
            try
            {
                // The guard rejects no selection and the last item; with 3 items, indices 0 and 1
                // can move down and index 2 cannot.
                if (LBWAYPOINTS.Items.Count > 0
                    && LBWAYPOINTS.SelectedIndex >= 0
                    && LBWAYPOINTS.SelectedIndex < LBWAYPOINTS.Items.Count - 1
                    )
                {
                    int index = LBWAYPOINTS.SelectedIndex;
                    
                    PointD pTmp = waypoints[index];
                    waypoints.RemoveAt(index);
                    // Removing and then inserting at index + 1 swaps the point with its next
                    // neighbour: selecting 1 in A,B,C gives A,C,B.
                    waypoints.Insert(index + 1, pTmp);

                    LBWAYPOINTS.Items.RemoveAt(index);
                    LBWAYPOINTS.Items.Insert(index + 1, new CFControls.skinListboxItem(pTmp.Name, (index + 1).ToString()));
                    // The selection follows the moved item, so repeated presses keep moving the
                    // same waypoint.
                    LBWAYPOINTS.SelectedIndex = index + 1;
                    LBWAYPOINTS.Refresh();
                    UpdateLBWAYPOINTSListCount();
                    UpdateListHeader();
                }
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        private void BTNWAYPOINTUP_Click(object sender, MouseEventArgs e)
        {
            // Moves the selected waypoint one place earlier in both collections and keeps it
            // selected.
            try
            {
                // The guard needs a selection past the first item; index 0 and no selection (-1)
                // both fail SelectedIndex > 0.
                if (LBWAYPOINTS.Items.Count > 0
                    && LBWAYPOINTS.SelectedIndex > 0
                    )
                {
                    int index = LBWAYPOINTS.SelectedIndex;

                    PointD pTmp = waypoints[index];
                    waypoints.RemoveAt(index);
                    // Mirror of the down move: selecting 2 in A,B,C gives A,C,B.
                    waypoints.Insert(index - 1, pTmp);

                    LBWAYPOINTS.Items.RemoveAt(index);
                    LBWAYPOINTS.Items.Insert(index - 1, new CFControls.skinListboxItem(pTmp.Name, (index - 1).ToString()));
                    LBWAYPOINTS.SelectedIndex = index - 1;
                    LBWAYPOINTS.Refresh();
                    UpdateLBWAYPOINTSListCount();
                    UpdateListHeader();
                }
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        //ok
        private void BTNDELETEWAYPOINT_Click(object sender, MouseEventArgs e)
        {
            try
            {
                if (LBWAYPOINTS.Items.Count > 0
                    && LBWAYPOINTS.SelectedIndex >= 0
                    )
                {
                    // The list entry is removed first while SelectedIndex still points at the
                    // deleted item, and the listbox removal on the next line reads that same
                    // index.
                    waypoints.RemoveAt(LBWAYPOINTS.SelectedIndex);
                    LBWAYPOINTS.Items.RemoveAt(LBWAYPOINTS.SelectedIndex);
                    LBWAYPOINTS.Refresh();
                    UpdateLBWAYPOINTSListCount();
                    UpdateListHeader();
                }
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        //ok
        private void BTNEDITWAYPOINT_Click(object sender, MouseEventArgs e)
        {
            // Receives the on-screen keyboard's output and stays null unless the dialog fills it.
            string result = null;
            try
            {
                if (LBWAYPOINTS.Items.Count > 0
                    && LBWAYPOINTS.SelectedIndex >= 0
                    )
                {
                    //get input
                    string resulttext = string.Empty;
                    // The keyboard starts with the current item text, and only OK applies the new
                    // name.
                    if (CF_systemDisplayDialog(CF_Dialogs.OSK, TranslateText("EDITWAYPOINT"), LBWAYPOINTS.SelectedItem.Text, ref result, ref resulttext) == DialogResult.OK)
                    {
                        PointD pTmp = waypoints[LBWAYPOINTS.SelectedIndex];
                        pTmp.Name = result;

                        // Inserting the renamed pTmp at the selected index pushes the old entry to
                        // index + 1, which the next line removes, so the net effect replaces that
                        // one entry.
                        waypoints.Insert(LBWAYPOINTS.SelectedIndex, pTmp);
                        waypoints.RemoveAt(LBWAYPOINTS.SelectedIndex + 1);

                        // The listbox text is changed in place, so the item keeps its existing
                        // value.
                        LBWAYPOINTS.SelectedItem.Text = result;
                        LBWAYPOINTS.Refresh();
                        UpdateLBWAYPOINTSListCount();
                        UpdateListHeader();
                    }
                }
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        private void BTNSCROLLUP_Click(object sender, MouseEventArgs e)
        {
            try
            {
                // Ends the paging that BTNSCROLLUP_Down started.
                LBWAYPOINTS.stopPaging();
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        private void BTNSCROLLUP_Down(object sender, MouseEventArgs e)
        {
            try
            {
                // Starts continuous upward paging that lasts until stopPaging is called.
                LBWAYPOINTS.startPaging(CFControls.skinListbox.PagingDirection.Up);
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        private void BTNSCROLLDOWN_Click(object sender, MouseEventArgs e)
        {
            try
            {
                // Ends the paging that BTNSCROLLDOWN_Down started.
                LBWAYPOINTS.stopPaging();
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        private void BTNSCROLLDOWN_Down(object sender, MouseEventArgs e)
        {
            try
            {
                // Starts continuous downward paging that lasts until stopPaging is called.
                LBWAYPOINTS.startPaging(CFControls.skinListbox.PagingDirection.Down);
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        private void LBWAYPOINTS_DoubleClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Keeps the counter and the header in step with each selection change the listbox reports.
        /// </summary>
        private void LBWAYPOINTS_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateLBWAYPOINTSListCount();
            UpdateListHeader();
        }

        private void LBWAYPOINTS_ListKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void UpdateLBWAYPOINTSListCount()
        {
            try
            {
                // Shows the one-based position over the total: index 2 of 5 items shows 3/5, items
                // with no selection show 0/5 because -1 + 1 is 0, and an empty list shows 0/0.
                if (LBWAYPOINTS.Items.Count > 0)
                {
                    CF_updateText("LBLCOUNT", (LBWAYPOINTS.SelectedIndex + 1)
                                                    + "/" + LBWAYPOINTS.Items.Count);
                }
                else
                {
                    CF_updateText("LBLCOUNT", "0/0");
                }

            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        private void UpdateListHeader()
        {
            try
            {
                // Copies the selected item's text into LBLLISTHEADER, or blanks it when the list
                // is empty; Debug.Print only traces the index.
                if (LBWAYPOINTS.Items.Count > 0)
                {
                    Debug.Print(LBWAYPOINTS.SelectedIndex.ToString());
                    CF_updateText("LBLLISTHEADER", LBWAYPOINTS.SelectedItem.Text);
                }
                else
                {
                    CF_updateText("LBLLISTHEADER", string.Empty);
                }
                
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }

        private void WayPoints_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape ends the dialog with Cancel, the same result as BTNCANCEL.
            if (e.KeyCode == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
            }
        }

        #region Utility Methods
        //scales the plugin to specific screen settings but keeps default position
        //example - scaled for small screen and widescreen, but still comes up centered
        private void ScalePlugin()
        {
            // The left edge is half the space left beside the scaled skin width, plus the
            // configured horizontal offset and the chosen display's X origin. Width 800, skin
            // WIDTH 400, ratio 1.0 and offset 0 on a display at X 0 give a left edge of 200 and a
            // width of 400. The top is worked out the same way from the heights, and pluginDisplay
            // is one-based, hence the - 1.
            try
            {
                //scale for different TARGET skins
                Bounds = new Rectangle(
                                //WIDTH
                            ((Int32.Parse(CF_getConfigSetting(CF_ConfigSettings.Width)) - (Int32)(Int32.Parse(pluginSkinReader.readPluginField(screenpath + "/WIDTH")) * pluginSkinReader.skinWidthRatio)) / 2) + Int32.Parse(CF_getConfigSetting(CF_ConfigSettings.HorizontalOffset)) + Screen.AllScreens[pluginDisplay - 1].Bounds.X,
                                //HEIGHT
                            ((Int32.Parse(CF_getConfigSetting(CF_ConfigSettings.Height)) - (Int32)(Int32.Parse(pluginSkinReader.readPluginField(screenpath + "/HEIGHT")) * pluginSkinReader.skinHeightRatio)) / 2) + Int32.Parse(CF_getConfigSetting(CF_ConfigSettings.VerticalOffset)) + Screen.AllScreens[pluginDisplay - 1].Bounds.Y,
                                                  (Int32)(Int32.Parse(pluginSkinReader.readPluginField(screenpath + "/WIDTH")) * pluginSkinReader.skinWidthRatio),
                                                 (Int32)(Int32.Parse(pluginSkinReader.readPluginField(screenpath + "/HEIGHT")) * pluginSkinReader.skinHeightRatio)
                                                );
            }
            catch (Exception ex)
            {
                CFPOCKETGIS.WriteLog(ex.ToString());
            }
        }
        
        private string TranslateText(string text) // Function To Do The Translations
        {
            // Looks up the upper-cased key under /APPLANG/WAYPOINTS/ and maps placeholder words:
            // SPC to a space, EMPTY to an empty string and SLASH to /. An empty lookup returns the
            // key as given, so btnok with no entry returns btnok. Literal backslash-n pairs become
            // line breaks.
            string translatedText = pluginLang.readPluginField(LanguageSection + text.ToUpper());
            if (translatedText == "SPC")
                translatedText = " ";
            if (translatedText == "EMPTY")
                return "";
            if (translatedText == "SLASH")
                translatedText = "/";
            if (translatedText == "")
                return text;
            return translatedText.Replace("\\n", "\n");
        }

        #endregion

        /// <summary>
        /// Subscribed in CF_pluginInit, but the body is empty, so a mouse-down on the list has no
        /// extra effect here.
        /// </summary>
        private void LBWAYPOINTS_MouseDown(object sender, MouseEventArgs e)
        {
        }
    }
}
