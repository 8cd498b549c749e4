/*
 * Event data carrying one received item's text, fixed at construction and exposed through a
 * read-only property.
 */
using System;

namespace PGS
{
    public class ItemReceivedEventArgs : EventArgs
    {
        private string itemtext;

        public ItemReceivedEventArgs(string ItemText)
        {
            itemtext = ItemText;
        }

        public string ItemText
        {
            get { return itemtext; }
        }
    }

}
