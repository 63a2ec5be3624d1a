using Device.Net;
using Alrator.JALVOMEX.Core.Commands.Common;

namespace Alrator.JALVOMEX.Core;

/// <summary>
/// Sends one command to a dongle and returns its raw reply bytes, creating and initializing the
/// device on every call and releasing it after the reply.
/// </summary>
public class IO
{
    private readonly IDeviceFactory _deviceFactory;

    public IO(IDeviceFactory deviceFactory)
    {
        _deviceFactory = deviceFactory;
    }

    public async Task<byte[]> WriteAndReadData(ConnectedDeviceDefinition definition, ICommand command)
    {
        using var device = await GetDevice(definition).ConfigureAwait(false);
        var result = await device.WriteAndReadAsync(command.GetData()).ConfigureAwait(false);
        return result.Data;
    }

    /// <summary>
    /// Each call asks the factory for a device and initializes it, so no device handle is reused
    /// between calls.
    /// </summary>
    private async Task<IDevice> GetDevice(ConnectedDeviceDefinition definition)
    {
        var dongleDevice = await _deviceFactory.GetDeviceAsync(definition).ConfigureAwait(false);
        await dongleDevice.InitializeAsync().ConfigureAwait(false);
        return dongleDevice;
    }
}
