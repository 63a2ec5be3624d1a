/*
 * Appends Count times four to a fixed four-byte prefix, then pads the five bytes through Build.
 */
using Alrator.JALVOMEX.Core.Commands.Common;
using System.Collections.Generic;
using System.Linq;

namespace Alrator.JALVOMEX.Core.Commands
{
    public class ReadCommand : HidCommand, ICommand
    {
        private readonly byte[] _data = {
            0x6A, 0x03, 0x3A, 0x00
        };

        public byte Count { get; set; }

        public byte[] GetData()
        {
            // The cast keeps only the low eight bits: Count 64 gives 256, which is sent as 0, and
            // Count 70 gives 24.
            var tmpData = new List<byte>(_data)
            {
                (byte) (Count * 4)
            };

            return Build(tmpData.ToArray());
        }
    }
}
