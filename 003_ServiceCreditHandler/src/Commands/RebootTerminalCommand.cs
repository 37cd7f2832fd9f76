namespace Service.CreditHandler.Commands
{
    /// <summary>
    /// Restarts the terminal: it drops the card it holds and any session.
    /// Request "reboot"; reply "reboot".
    /// </summary>
    public class RebootTerminalCommand : TerminalCommand
    {
        public RebootTerminalCommand() : base(3000, "reboot")
        {
        }

        protected override void Parse(string[] fields)
        {
        }
    }
}
