/*
 * Blocks the calling thread up to the timeout on a shared cancel event, then sends the stored
 * search string unless the event was signalled first.
 */
using System.Windows.Forms;
using System.Threading;
using System.Web;

namespace CFPlugins
{
    public class clsKeyWaiter
    {
        private string searchstring;
        private int timeout; // in milliseconds

        /// <summary>
        /// Static and auto-resetting, so one Set releases one pending wait.
        /// </summary>
        public static AutoResetEvent cancel = new AutoResetEvent(false);
        public static bool IsBusy = false;
        public clsKeyWaiter(string SearchString, int TimeOut) 
        {
            searchstring = SearchString;
            timeout = TimeOut;
        }

        public void Start()
        {
            IsBusy = true;
            // True only if cancel is set before the timeout; with 500 ms and a Set at 200 ms,
            // nothing is sent.
            if (cancel.WaitOne(timeout, false))
            {
                IsBusy = false;
                return;
            }
            IsBusy = false;
            PGS.pgs.SendSearchString(searchstring);            
        }
    }
}
