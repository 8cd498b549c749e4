/*
 * Plain value types: a named point with double coordinates, and a screen description made of image
 * names, arrays of control names and Windows Forms mouse handlers.
 */
namespace CFPlugins
{
    public struct PointD
    {
        public double X;
        public double Y;

        public string Name;
    }

    public struct SCREEN 
    {
        public string Name;
        public string ImageName;
        public string SliderImageName;
        public string SliderBackgroundImage;
        /// <summary>
        /// In a default SCREEN every array field is null, so check it before indexing.
        /// </summary>
        public string[] Buttons;
        public string[] Labels;
        public string[] PictureBoxes;
        public string[] ListBoxes;        
        public System.Windows.Forms.MouseEventHandler[] ButtonActions;
        public System.Windows.Forms.MouseEventHandler[] ButtonDownActions;
    }

    
}
