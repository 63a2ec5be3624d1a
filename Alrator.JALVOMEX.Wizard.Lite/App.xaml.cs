using System.Windows;

namespace Alrator.JALVOMEX.Wizard.Lite
{
    public partial class App : Application
    {
    }
}
