using System;

namespace Alrator.JALVOMEX.Wizard.Lite.Layouts
{
    /// <summary>
    /// An action button of the common layout; the layout draws it again after each change.
    /// </summary>
    public class Button
    {
        public ButtonType Type { get; set; }

        public string Label { get; set; }

        public bool IsDisabled { get; set; }

        public Action OnClick { get; set; }
    }
}
