// Stand-in for the Hid.Net package (namespaces Hid.Net and Hid.Net.Windows): only the members the
// core calls. No HID stack is used: the factory lists one dongle per filter while the dongle is
// plugged in, always answering asynchronously, and the dongle answers each report with the report
// it got.

using Device.Net;
using Microsoft.Extensions.Logging;

namespace Hid.Net
{
    /// <summary>
    /// The dongle as a HID device: each report written is read back as it was sent. Initializing
    /// opens a handle to it, disposing closes that handle.
    /// </summary>
    public class HidDevice : IDevice
    {
        private static int _openHandles;

        private bool _isOpen;

        /// <summary>
        /// The handles to the dongle opened and not yet closed.
        /// </summary>
        public static int OpenHandles => _openHandles;

        public ConnectedDeviceDefinition Definition { get; }

        public HidDevice(ConnectedDeviceDefinition definition)
        {
            Definition = definition;
        }

        public Task InitializeAsync(CancellationToken cancellationToken = default)
        {
            if (!_isOpen)
            {
                _isOpen = true;
                Interlocked.Increment(ref _openHandles);
            }
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            if (_isOpen)
            {
                _isOpen = false;
                Interlocked.Decrement(ref _openHandles);
            }
        }

        public Task<TransferResult> WriteAndReadAsync(byte[] writeBuffer, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(new TransferResult(writeBuffer.ToArray()));
        }
    }

    public class HidDeviceFactory : IDeviceFactory
    {
        private readonly FilterDeviceDefinition _filter;

        /// <summary>
        /// Unplugs the dongle while true: no factory lists it. Only a test sets it.
        /// </summary>
        public static bool IsDongleUnplugged { get; set; }

        public HidDeviceFactory(FilterDeviceDefinition filter)
        {
            _filter = filter;
        }

        /// <summary>
        /// Answers always later, never on the caller's stack: like the real enumeration, the
        /// listing yields first, and on the UI thread its answer comes back through the dispatcher.
        /// </summary>
        public async Task<IEnumerable<ConnectedDeviceDefinition>> GetConnectedDeviceDefinitionsAsync(CancellationToken cancellationToken = default)
        {
            await Task.Yield();
            return IsDongleUnplugged
                ? Array.Empty<ConnectedDeviceDefinition>()
                : new[] { new ConnectedDeviceDefinition($"hid#vid_{_filter.VendorId:x4}&pid_{_filter.ProductId:x4}", _filter.VendorId, _filter.ProductId) };
        }

        public async Task<IDevice> GetDeviceAsync(ConnectedDeviceDefinition connectedDeviceDefinition, CancellationToken cancellationToken = default)
        {
            var definitions = await GetConnectedDeviceDefinitionsAsync(cancellationToken).ConfigureAwait(false);
            if (!definitions.Any(d => d.DeviceId == connectedDeviceDefinition.DeviceId))
            {
                throw new InvalidOperationException($"The device {connectedDeviceDefinition.DeviceId} is not connected.");
            }
            return new HidDevice(connectedDeviceDefinition);
        }
    }
}

namespace Hid.Net.Windows
{
    public static class WindowsHidDeviceFactoryExtensions
    {
        public static IDeviceFactory CreateWindowsHidDeviceFactory(this FilterDeviceDefinition filterDeviceDefinition, ILoggerFactory loggerFactory = null) =>
            new HidDeviceFactory(filterDeviceDefinition);
    }
}
