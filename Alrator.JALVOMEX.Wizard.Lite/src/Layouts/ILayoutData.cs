using System.Windows;

namespace Alrator.JALVOMEX.Wizard.Lite.Layouts
{
    /// <summary>
    /// What a page hands to the window: which layout shows it, its title and its view.
    /// </summary>
    public interface ILayoutData
    {
        LayoutType Type { get; }

        string Title { get; }

        UIElement Content { get; }

        /// <summary>
        /// Called when the page is shown again by going back.
        /// </summary>
        void Load();

        /// <summary>
        /// Called on every GoTo with the parameters given to it, null when there are none.
        /// </summary>
        void LoadWithParams(object data);
    }
}
