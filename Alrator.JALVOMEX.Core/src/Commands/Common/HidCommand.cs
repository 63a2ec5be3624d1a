/*
 * Copies a payload into a new 65-byte array, shifted one position so index 0 stays zero.
 */
using System;

namespace Alrator.JALVOMEX.Core.Commands.Common
{
    public class HidCommand
    {
        protected static byte[] Build(byte[] data)
        {
            var newData = new byte[65];

            // Payloads of up to 64 bytes fit after the leading zero. Longer ones throw, and unused
            // trailing bytes stay zero.
            if (data.Length < 65)
            {
                for (var i = 0; i < data.Length; i++)
                {
                    newData[i + 1] = data[i];
                }
            }
            else
            {
                throw new IndexOutOfRangeException();
            }

            return newData;
        }
    }
}
