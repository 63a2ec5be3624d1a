/*
 * Contract for commands that supply their payload bytes through GetData.
 */
namespace Alrator.JALVOMEX.Core.Commands.Common
{
    public interface ICommand
    {
        byte[] GetData();
    }
}
