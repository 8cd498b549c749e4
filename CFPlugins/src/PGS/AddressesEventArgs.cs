/*
 * Event data carrying a single address count, set once in the constructor and exposed read-only.
 */
using System;


namespace PGS
{
    public class AddressesEventArgs : EventArgs
    {
        private int icount;

        public AddressesEventArgs(int AddressesCount)
        {
            icount = AddressesCount;
        }

        public int AddressesCount
        {
            get { return icount; }
        }
    }
}
