/*
 * Returns a fixed six-byte payload padded by Build, differing from CleanCommand only in its fifth
 * byte.
 */
using Device.Net;
using Hid.Net;
using Alrator.JALVOMEX.Core.Commands.Common;

namespace Alrator.JALVOMEX.Core.Commands
{
    public class ScanCommand : HidCommand, ICommand
    {
        private readonly byte[] _data = {
            0x83, 0x04, 0x37, 0x00, 0x02, 0x00
        };

        public byte[] GetData() => Build(_data);
    }
}
