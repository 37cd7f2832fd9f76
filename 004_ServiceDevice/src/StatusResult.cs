/*
 * Holds a parsed status reply: the raw text, the main and cashless statuses, door, motion-sensor
 * and health states, credit, temperature as text, a pending cashless selection and two mode flags.
 */
namespace Service.Device
{
    public class StatusResult : IUcbResponse
    {
        public string Response { get; set; }
        public UcbMachineStatus Status { get; set; }
        public bool DoorOpen { get; set; }
        public decimal Credit { get; set; }
        public MotionSensorStatus MotionSensorStatus { get; set; }
        public UcbMachineStatus CashlessStatus { get; set; }
        public string CashlessPendingSelection { get; set; }
        public string Temperature { get; set; }
        public HealthStatus HealthStatus { get; set; }
        public bool HotForcedProgrammingMode { get; set; }
        public bool EventsReady { get; set; }
    }
}
