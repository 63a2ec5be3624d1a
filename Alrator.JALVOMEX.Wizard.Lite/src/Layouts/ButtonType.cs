/*
 * Sets an action button's weight: Primary bold, Secondary normal.
 */
namespace Alrator.JALVOMEX.Wizard.Lite.Layouts
{
    public enum ButtonType
    {
        Primary,
        Secondary
    }
}
