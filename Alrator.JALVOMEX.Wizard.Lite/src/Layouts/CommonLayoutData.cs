using System.Collections.Generic;
using System.Windows;

namespace Alrator.JALVOMEX.Wizard.Lite.Layouts
{
    /// <summary>
    /// A page shown with its title, a back link, the progress, its buttons and an optional bottom
    /// area.
    /// </summary>
    public class CommonLayoutData : ILayoutData
    {
        public LayoutType Type => LayoutType.Common;

        public string Title { get; set; }

        public UIElement Content { get; set; }

        /// <summary>
        /// Percent from 0 to 100; null shows no progress.
        /// </summary>
        public uint? Progress { get; set; }

        /// <summary>
        /// Shown in this order; null shows none.
        /// </summary>
        public IList<Button> ActionButtons { get; set; }

        /// <summary>
        /// Replaces the default back link, which steps back one page.
        /// </summary>
        public CustomGoBack OnGoBack { get; set; }

        /// <summary>
        /// Shown beside the action buttons; null shows nothing.
        /// </summary>
        public UIElement CustomBottomContent { get; set; }

        public virtual void Load()
        {
        }

        public virtual void LoadWithParams(object data)
        {
        }
    }
}
