/*
 * Returns the zero-based position of the first occurrence of obj in a non-generic sequence, or -1
 * when it isn't found.
 */
using System.Collections.Generic;

namespace GarroLor.Extensions
{
    public static class EnumerableExtension
    {
        public static int IndexOf(this System.Collections.IEnumerable self, object obj)
        {
            int res = -1;
            var e = self.GetEnumerator();
            int index = 0;
            while (e.MoveNext())
            {
                // == on object compares references, so boxed numbers and equal but distinct
                // strings don't match.
                if (e.Current == obj)
                {
                    res = index;
                    break;
                }
                index++;
            }
            return res;
        }
    }
}
