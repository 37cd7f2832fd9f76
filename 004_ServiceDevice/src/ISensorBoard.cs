/*
 * Returns temperatures keyed by int, adjusted by the given offsets; the values may be null.
 */
using System.Collections.Generic;

namespace Service.Device
{
    public interface ISensorBoard : IDevice
    {
        Dictionary<int, decimal?> GetTemperatures(Dictionary<int, decimal?> offsets);
    }
}
