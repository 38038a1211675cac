/*
 * Removes everything from the last '.' onward, and returns the path unchanged when it contains no
 * dot.
 */
#region Namespaces

using System;

#endregion

namespace Belvevik.Kotr.Utility
{
    public class PathUtils
    {
        public static string GetPathnameWithoutExtension(string path)
        {
            // These checks run only in DEBUG builds.
            Utils.Assert((path != null));
            Utils.Assert((path.Length > 0));

            int index = path.LastIndexOf('.');
            if (index == -1)
            {
                return path;
            }

            return path.Substring(0, index);
        }
    }
}
