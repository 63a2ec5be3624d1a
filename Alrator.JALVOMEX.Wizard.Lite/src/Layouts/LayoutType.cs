/*
 * Chooses which layout shows a page: the common frame or bare.
 */
namespace Alrator.JALVOMEX.Wizard.Lite.Layouts
{
    public enum LayoutType
    {
        Common,
        Empty
    }
}
