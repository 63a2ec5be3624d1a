// Stand-in for the Device.Net package (namespace Device.Net): only the members the core calls.
// Windows' HID stack and the USB dongle are not on these machines, so the factory lists one
// connected dongle per filter and the dongle answers each report with the report it got.

namespace Device.Net
{
    public class FilterDeviceDefinition
    {
        public uint? VendorId { get; }
        public uint? ProductId { get; }

        public FilterDeviceDefinition(uint? vendorId = null, uint? productId = null)
        {
            VendorId = vendorId;
            ProductId = productId;
        }
    }

    public class ConnectedDeviceDefinition
    {
        public string DeviceId { get; }
        public uint? VendorId { get; }
        public uint? ProductId { get; }

        public ConnectedDeviceDefinition(string deviceId, uint? vendorId, uint? productId)
        {
            DeviceId = deviceId;
            VendorId = vendorId;
            ProductId = productId;
        }
    }

    public class TransferResult
    {
        public byte[] Data { get; }

        public TransferResult(byte[] data)
        {
            Data = data;
        }
    }

    public interface IDevice : IDisposable
    {
        Task InitializeAsync(CancellationToken cancellationToken = default);
        Task<TransferResult> WriteAndReadAsync(byte[] writeBuffer, CancellationToken cancellationToken = default);
    }

    public interface IDeviceFactory
    {
        Task<IEnumerable<ConnectedDeviceDefinition>> GetConnectedDeviceDefinitionsAsync(CancellationToken cancellationToken = default);
        Task<IDevice> GetDeviceAsync(ConnectedDeviceDefinition connectedDeviceDefinition, CancellationToken cancellationToken = default);
    }

    public static class DeviceFactoryExtensions
    {
        /// <summary>
        /// Joins two factories: the definitions of both are listed, and a device is asked of the
        /// factory that listed its definition.
        /// </summary>
        public static IDeviceFactory Aggregate(this IDeviceFactory first, IDeviceFactory second) =>
            new AggregateDeviceFactory(first, second);

        private class AggregateDeviceFactory : IDeviceFactory
        {
            private readonly IDeviceFactory[] _factories;

            public AggregateDeviceFactory(params IDeviceFactory[] factories)
            {
                _factories = factories;
            }

            public async Task<IEnumerable<ConnectedDeviceDefinition>> GetConnectedDeviceDefinitionsAsync(CancellationToken cancellationToken = default)
            {
                var result = new List<ConnectedDeviceDefinition>();
                foreach (var factory in _factories)
                {
                    result.AddRange(await factory.GetConnectedDeviceDefinitionsAsync(cancellationToken).ConfigureAwait(false));
                }
                return result;
            }

            public async Task<IDevice> GetDeviceAsync(ConnectedDeviceDefinition connectedDeviceDefinition, CancellationToken cancellationToken = default)
            {
                foreach (var factory in _factories)
                {
                    var definitions = await factory.GetConnectedDeviceDefinitionsAsync(cancellationToken).ConfigureAwait(false);
                    if (definitions.Any(d => d.DeviceId == connectedDeviceDefinition.DeviceId))
                    {
                        return await factory.GetDeviceAsync(connectedDeviceDefinition, cancellationToken).ConfigureAwait(false);
                    }
                }
                throw new InvalidOperationException($"No factory lists the device {connectedDeviceDefinition.DeviceId}.");
            }
        }
    }
}
