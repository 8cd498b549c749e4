using System;
using System.Drawing;
using System.IO;

namespace CFPlugins
{
    /// <summary>
    /// Volume information of a drive root, for the file browser's drive list.
    /// </summary>
    public class vinfo
    {
        private DriveInfo drive;

        public vinfo(Uri Root)
        {
            drive = new DriveInfo(Root.OriginalString);
        }

        public DriveType VolumeType
        {
            get { return drive.DriveType; }
        }

        public Icon LargeIcon
        {
            get { return SystemIcons.WinLogo; }
        }
    }
}
