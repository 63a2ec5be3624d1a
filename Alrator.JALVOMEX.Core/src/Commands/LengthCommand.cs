/*
 * Returns a fixed five-byte payload, padded by Build into a fresh 65-byte array on each call.
 */
using Alrator.JALVOMEX.Core.Commands.Common;

namespace Alrator.JALVOMEX.Core.Commands
{
    public class LengthCommand : HidCommand, ICommand
    {
        private readonly byte[] _data = {
            0x6A, 0x03, 0x39, 0x00, 0x01
        };

        public byte[] GetData() => Build(_data);
    }
}
