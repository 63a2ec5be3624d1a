using System.Windows;

namespace Alrator.JALVOMEX.Wizard.Lite.Layouts
{
    /// <summary>
    /// A page shown on its own, with no title bar, progress or buttons around it.
    /// </summary>
    public class EmptyLayoutData : ILayoutData
    {
        public LayoutType Type => LayoutType.Empty;

        public string Title { get; set; }

        public UIElement Content { get; set; }

        public virtual void Load()
        {
        }

        public virtual void LoadWithParams(object data)
        {
        }
    }
}
