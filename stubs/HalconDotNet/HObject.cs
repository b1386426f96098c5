// Stand-in for the HALCON image library's object base class (HALCON can't be had here).
using System;

namespace HalconDotNet
{
    /// <summary>
    /// Base of images and contours.
    /// </summary>
    public class HObject : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }
}
