/*
 * Holds a back link's caption and the action its click runs.
 */
using System;

namespace Alrator.JALVOMEX.Wizard.Lite.Layouts
{
    public class CustomGoBack
    {
        public string Label { get; set; }

        public Action Action { get; set; }
    }
}
