/*
 * Throws a bare exception on a false condition; calls vanish outside DEBUG builds.
 */
using System.Diagnostics;

namespace Brarator.Unity.Utils
{
    public class DebugUtils
    {
        [Conditional("DEBUG")]
        public static void Assert(bool condition)
        {
			if (!condition) throw new System.Exception();
        }
    }
}
