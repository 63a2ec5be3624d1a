/*
 * Plain holder for one settable dictionary of string keys to string values.
 */
using System.Collections.Generic;

namespace Alrator.JALVOMEX.Wizard.Lite
{
    public class Data
    {
        public IDictionary<string, string> RecentlyFiles { get; set; }
    }
}
