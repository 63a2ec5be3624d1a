/*
 * Builds an eleven-byte payload, allocated anew on each call, into the 65-byte buffer from Build.
 */
using Alrator.JALVOMEX.Core.Commands.Common;

namespace Alrator.JALVOMEX.Core.Commands
{
    public class PeripheryCommand : HidCommand, ICommand
    {
        public byte[] GetData() => Build(new byte[]
        {
            0x96, 9, 0x87, 0, 0x80, 0, 0x6A, 0x03, 0x00, 0x00, 0x01
        });
    }
}
