/*
 * Holds the raw revision text together with the machine-id and firmware parts split from it.
 */
namespace Service.Device
{
    public class RevisionResult : IUcbResponse
    {
        public string Response { get; set; }
        public string MachineId { get; set; }
        public string FirmwareRelease { get; set; }
    }
}
