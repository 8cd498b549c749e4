/*
 * Delegate signatures for address-list, sound and message-box events. Four take a sender plus
 * event arguments, while the sound handler receives only a file name.
 */
using System;
using System.Web;
using System.CodeDom.Compiler;
using System.Windows.Forms;

namespace PGS
{
    public delegate void OnAddressesClearedEventHandler (object sender, EventArgs args);
    public delegate void OnAddressesItemReceivedEventHandler (object sender, ItemReceivedEventArgs args);
    public delegate void OnAddressesPopulatedEventHandler (object sender, AddressesEventArgs args);
    public delegate void OnSoundPlayedEventHandler (string fName);
    public delegate void OnPGSMessageBoxEventHandler(object sender, PGSMessageBoxArgs args);
}
