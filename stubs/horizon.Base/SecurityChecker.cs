// Stand-in for the vendor's licence check (it can't be had here). It always refuses: no key,
// setting or switch passes it. The library calls it only in Release builds.
using System;

namespace horizon.Base.Security
{
    public static class SecurityChecker
    {
        public static void Do()
        {
            throw new UnauthorizedAccessException("No valid licence: the licence check refuses this machine.");
        }
    }
}
