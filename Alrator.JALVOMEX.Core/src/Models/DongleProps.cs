/*
 * Holds a vendor id and product id pair, set once by the constructor and read-only afterwards.
 */
namespace Alrator.JALVOMEX.Core.Models
{
    public class DongleProps
    {
        public uint VendorId { get; }
        public uint ProductId { get; }

        public DongleProps(uint vendorId, uint productId)
        {
            VendorId = vendorId;
            ProductId = productId;
        }
    }
}
