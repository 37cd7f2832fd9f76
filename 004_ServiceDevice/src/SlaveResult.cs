/*
 * Holds three on/off flags parsed from a reply, one per digit position, plus the trimmed reply
 * text.
 */
namespace Service.Device
{
    public class SlaveResult : IUcbResponse
    {
        public bool SlaveMachine1 { get; set; }

        public bool SlaveMachine2 { get; set; }

        public bool SlaveMachine3 { get; set; }

        public string Response { get; set; }
    }
}
