namespace Service.CreditHandler.Commands
{
    /// <summary>
    /// Reads the terminal's serial number and software version.
    /// Request "serial?"; reply "serial?;&lt;serial number&gt;;&lt;software version&gt;".
    /// </summary>
    public class GetSerialNumberCommand : TerminalCommand
    {
        public string SerialNumber { get; private set; }
        public string SwVersion { get; private set; }

        public GetSerialNumberCommand() : base(3000, "serial?")
        {
        }

        protected override void Reset()
        {
            SerialNumber = null;
            SwVersion = null;
        }

        protected override void Parse(string[] fields)
        {
            SerialNumber = Field(fields, 1);
            SwVersion = Field(fields, 2);
        }
    }
}
