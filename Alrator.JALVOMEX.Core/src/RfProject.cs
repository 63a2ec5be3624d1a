/*
 * Holds RF project settings; SetProject sends Devices' keys to the dongle, and the constructor
 * starts the map empty.
 */
namespace Alrator.JALVOMEX.Core;

public class RfProject
{
    public string Name { get; set; }
    public string Password { get; set; }
    public int Frequency { get; set; }
    public IDictionary<uint, string> Devices { get; set; }

    public RfProject()
    {
        Devices = new Dictionary<uint, string>();
    }
}
