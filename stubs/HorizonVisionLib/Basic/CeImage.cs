// Stand-in for the vendor's vision library (it can't be had here): an acquired image.
using HalconDotNet;

namespace HorizonVisionLib.Basic
{
    public class CeImage
    {
        /// <summary>
        /// Only the image is kept; index, command and camera name are not read by the library.
        /// </summary>
        public CeImage(HImage image, int index, string command, string cameraName)
        {
            Image = image;
        }

        public HImage Image { get; }
    }
}
