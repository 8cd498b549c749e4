// Stand-in for the car-PC front end (the host program): it reads its settings from config.xml
// beside it, loads the plug-in class from the plug-in's DLL, sets MainForm, calls CF_pluginInit
// and shows it. Usage: centrafuse.exe [plug-in DLL], run from the folder that holds plugins/.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace centrafuse.Plugins
{
    public static class Host
    {
        public static readonly skinReader Settings =
            new skinReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml"));

        [STAThread]
        public static void Main(string[] args)
        {
            Application.Run(Load(args.Length > 0 ? args[0] : "CFPOCKETGIS.dll"));
        }

        /// <summary>
        /// Creates the plug-in class of the DLL and initialises it; the stand-in has no window of
        /// its own, so the plug-in's screen is its main form.
        /// </summary>
        public static CFPlugin Load(string file)
        {
            Type type = Array.Find(Assembly.LoadFrom(file).GetExportedTypes(), t => t.BaseType == typeof(CFPlugin));
            CFPlugin plugin = (CFPlugin)Activator.CreateInstance(type);
            plugin.MainForm = plugin;
            plugin.CF_pluginInit();
            return plugin;
        }
    }
}
