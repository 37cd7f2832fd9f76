namespace Service.CreditHandler.Commands.Swipe
{
    /// <summary>
    /// Tells the terminal that a loyalty or stored-value card was scanned at the kiosk.
    /// Request "svscan;&lt;barcode&gt;"; reply "svscan".
    /// </summary>
    public class StoredValueScannedCommand : TerminalCommand
    {
        public StoredValueScannedCommand(string barcode) : base(3000, "svscan", barcode)
        {
        }

        protected override void Parse(string[] fields)
        {
        }
    }
}
