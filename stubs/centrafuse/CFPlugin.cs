// Stand-in for the plug-in SDK of the car-PC front end (the host): only the members that the
// CFPOCKETGIS plug-in calls. Skins and languages are XML files read by XPath, controls are plain
// WinForms controls placed from the skin, and the system dialogs are small modal forms.
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using centrafuse.Plugins.CFControls;

namespace centrafuse.Plugins
{
    public enum CF_Dialogs { OKDialog, ConfirmationDialog, KeyboardDialog, OSK, NumberPad, OkBox = OKDialog }

    public enum CF_ConfigSettings
    {
        Skin, Language, ScreenWidth, ScreenHeight, ScreenLeft, ScreenTop,
        Width = ScreenWidth, Height = ScreenHeight, HorizontalOffset = ScreenLeft, VerticalOffset = ScreenTop
    }

    public enum CF_ConfigFlags { SingleClickSelect }

    /// <summary>
    /// An XML file of the host or of a plug-in's skin or language.
    /// </summary>
    public class skinReader
    {
        private XmlDocument document = new XmlDocument();

        public double skinWidthRatio = 1;
        public double skinHeightRatio = 1;

        public skinReader(string file)
        {
            document.Load(file);
        }

        /// <summary>
        /// The text of the node the XPath names, or "" where there is none.
        /// </summary>
        public string readPluginField(string xpath)
        {
            XmlNode node = document.SelectSingleNode(xpath);
            return node == null ? "" : node.InnerText;
        }
    }

    public class CFPlugin : Form
    {
        public string CF_pluginName;
        public string screenpath;
        public string whichscreen;
        public string currentSkin;
        public int pluginDisplay = 1;
        public skinReader pluginSkinReader;
        public skinReader pluginLang;
        public Form MainForm;

        public CFPlugin()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            KeyPreview = true;
        }

        public virtual void CF_pluginInit() { }

        public virtual void CF_localskinsetup() { }

        public virtual void CF_pluginShow() { }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            CF_pluginShow();
        }

        public string CF_getConfigSetting(CF_ConfigSettings setting)
        {
            // Both names of a setting are tried, since the settings file holds one of them.
            foreach (string name in Enum.GetNames(typeof(CF_ConfigSettings)))
            {
                string value = Host.Settings.readPluginField("/SETTINGS/" + name);
                if (Enum.Parse(typeof(CF_ConfigSettings), name).Equals(setting) && value != "")
                    return value;
            }
            return "";
        }

        public bool CF_getConfigFlag(CF_ConfigFlags flag)
        {
            return Host.Settings.readPluginField("/SETTINGS/" + flag) == "true";
        }

        public void CF_loadLang(string file)
        {
            pluginLang = new skinReader(file);
        }

        public void CF_initSkin(string file)
        {
            pluginSkinReader = new skinReader(file);
        }

        public void CF_loadImages(string offImage, string downImage)
        {
            BackgroundImage = Image.FromFile(offImage);
        }

        public void CF_clearControls()
        {
            Controls.Clear();
        }

        /// <summary>
        /// Names the control and places it where the skin's node of that name says ("x,y,w,h").
        /// </summary>
        private Control Place(Control control, string name)
        {
            string[] v = pluginSkinReader.readPluginField(screenpath + "/" + name).Split(',');
            control.Name = name;
            control.Bounds = new Rectangle(int.Parse(v[0]), int.Parse(v[1]), int.Parse(v[2]), int.Parse(v[3]));
            Controls.Add(control);
            return control;
        }

        public void CF_createButton(string name, string text, MouseEventHandler click)
        {
            CF_createButton(name, text, click, null);
        }

        public void CF_createButton(string name, string text, MouseEventHandler click, MouseEventHandler down)
        {
            Control button = Place(new Button(), name);
            button.Text = text;
            button.Click += delegate(object sender, EventArgs e) { click(sender, e as MouseEventArgs); };
            if (down != null) button.MouseDown += down;
        }

        public void CF_createLabel(string name)
        {
            Place(new Label(), name);
        }

        public void CF_createLabel(string name, MouseEventHandler click)
        {
            Place(new Label(), name).Click += delegate(object sender, EventArgs e) { click(sender, e as MouseEventArgs); };
        }

        public void CF_createListView(string name, skinListbox list)
        {
            Place(list, name);
        }

        public void CF_updateText(string name, string text)
        {
            Controls[name].Text = text;
        }

        public DialogResult CF_systemDisplayDialog(CF_Dialogs dialog, string text)
        {
            string result = null, resulttext = null;
            return CF_systemDisplayDialog(dialog, text, null, ref result, ref resulttext);
        }

        public DialogResult CF_systemDisplayDialog(CF_Dialogs dialog, string text, ref string result, ref string resulttext)
        {
            return CF_systemDisplayDialog(dialog, text, result, ref result, ref resulttext);
        }

        /// <summary>
        /// Shows the host's dialog of that kind; param is the text the input starts with, and
        /// result and resulttext get the text entered, whichever button closed it.
        /// </summary>
        public DialogResult CF_systemDisplayDialog(CF_Dialogs dialog, string text, string param, ref string result, ref string resulttext)
        {
            using (Form form = new Form())
            {
                form.Text = CF_pluginName;
                form.ClientSize = new Size(360, 130);
                form.StartPosition = FormStartPosition.CenterScreen;
                Label message = new Label { Name = "MESSAGE", Text = text, Bounds = new Rectangle(10, 10, 340, 40) };
                TextBox input = new TextBox { Name = "INPUT", Text = param ?? "", Bounds = new Rectangle(10, 55, 340, 25) };
                input.Visible = dialog == CF_Dialogs.KeyboardDialog || dialog == CF_Dialogs.OSK || dialog == CF_Dialogs.NumberPad;
                if (dialog == CF_Dialogs.NumberPad)
                    input.KeyPress += delegate(object sender, KeyPressEventArgs e) { e.Handled = !char.IsControl(e.KeyChar) && "0123456789.#*".IndexOf(e.KeyChar) < 0; };
                Button ok = new Button { Name = "OK", Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(190, 90, 75, 30) };
                Button cancel = new Button { Name = "CANCEL", Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(275, 90, 75, 30) };
                cancel.Visible = dialog != CF_Dialogs.OKDialog;
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.Controls.AddRange(new Control[] { message, input, ok, cancel });

                DialogResult r = form.ShowDialog();
                result = resulttext = input.Text;
                return r;
            }
        }
    }

    public class CFDialog : CFPlugin
    {
        public DialogResult CF_systemDisplayDialog(CF_Dialogs dialog, string text, out string result, out string resulttext)
        {
            result = resulttext = null;
            return CF_systemDisplayDialog(dialog, text, ref result, ref resulttext);
        }
    }
}
