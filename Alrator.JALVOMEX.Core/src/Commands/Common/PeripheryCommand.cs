/*
 * Subclass of HidCommand that adds nothing and, unlike its namesake, implements no ICommand.
 */
namespace Alrator.JALVOMEX.Core.Commands.Common
{
    public class PeripheryCommand : HidCommand
    {
        public PeripheryCommand()
        {
        }
    }
}
