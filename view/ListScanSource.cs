/*
 * Shares one mutable list of source names across the process through a static field.
 */
using System.Collections.Generic;

namespace view
{
    public static class ListScanSource
    {
        public static List<string> sourceNames = new List<string>();
    }
}
