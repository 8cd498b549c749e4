using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using PipeServer;

namespace PGS
{
    /// <summary>
    /// The bridge to PGS over the named pipe. Every message either way is "code|field|...", code
    /// being the decimal value of a Messages member.
    /// </summary>
    public class pgs
    {
        internal static PipeServer.PipeServer server;

        /// <summary>
        /// Finish of the last route PGS traced, in PG units.
        /// </summary>
        private static Point finish;

        public static event OnAddressesClearedEventHandler OnAddressesCleared;
        public static event OnAddressesItemReceivedEventHandler OnAddressesItemReceived;
        public static event OnAddressesPopulatedEventHandler OnAddressesPopulated;

        public static void Start()
        {
            server = new PipeServer.PipeServer();
            server.MessageReceived += new PipeServer.PipeServer.MessageReceivedHandler(server_MessageReceived);
            server.Start();
        }

        public static void Stop()
        {
            server.Stop();
        }

        private static void Send(Messages message, params string[] fields)
        {
            server.SendMessage(((uint)message).ToString() + (fields.Length > 0 ? "|" + string.Join("|", fields) : ""));
        }

        public static void SendSearchString(string SearchString)
        {
            Send(Messages.SearchString, SearchString);
        }

        public static void CalibrateSearch()
        {
            Send(Messages.CalibrateSearch);
        }

        public static void RouteCancel()
        {
            Send(Messages.RouteCancel);
        }

        /// <summary>
        /// Waits that long while the UI keeps handling its messages.
        /// </summary>
        public static void Pause(int Milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < Milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static Point ReadFinish()
        {
            return finish;
        }

        /// <summary>
        /// PG units are millionths of a degree.
        /// </summary>
        public static double PGToGeo(int PGValue)
        {
            return PGValue / 1000000.0;
        }

        private static void server_MessageReceived(PipeServer.PipeServer.Client client, string message)
        {
            try
            {
                string[] fields = message.Split('|');
                switch ((Messages)uint.Parse(fields[0]))
                {
                    case Messages.RouteTraced:
                        finish = new Point(int.Parse(fields[1]), int.Parse(fields[2]));
                        break;
                    case Messages.AddressesCleared:
                        if (OnAddressesCleared != null) OnAddressesCleared(null, EventArgs.Empty);
                        break;
                    case Messages.AddressesItem:
                        // The item's text is all after the code, '|' and line breaks included.
                        if (OnAddressesItemReceived != null)
                            OnAddressesItemReceived(null, new ItemReceivedEventArgs(message.Substring(fields[0].Length + 1)));
                        break;
                    case Messages.AddressesPopulated:
                        if (OnAddressesPopulated != null) OnAddressesPopulated(null, new AddressesEventArgs(int.Parse(fields[1])));
                        break;
                }
            }
            catch (Exception x) { CFPlugins.CFPOCKETGIS.WriteLog(x.ToString()); }
        }
    }
}
