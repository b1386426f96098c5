// Stand-in for HALCON's system settings and operator class (HALCON can't be had here).
using System.Collections.Generic;

namespace HalconDotNet
{
    /// <summary>
    /// Keeps the system parameters that are set.
    /// </summary>
    public static class HSystem
    {
        private static readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public static void SetSystem(string name, string value)
        {
            _values[name] = value;
        }
    }

    /// <summary>
    /// The library only aliases this class.
    /// </summary>
    public static class HOperatorSet
    {
    }
}
