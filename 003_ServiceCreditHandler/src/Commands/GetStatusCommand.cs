using System.Globalization;

namespace Service.CreditHandler.Commands
{
    /// <summary>
    /// Reads whether the terminal is connected with its host (the ACI) and the limits it sets on a
    /// sale. Request "status?"; reply "status?;&lt;ACI 1|0&gt;;&lt;max vends&gt;;&lt;max amount in cents&gt;".
    /// </summary>
    public class GetStatusCommand : TerminalCommand
    {
        public bool IsAciConnected { get; private set; }
        public int MaxVends { get; private set; }
        public decimal MaxAmount { get; private set; }

        public GetStatusCommand() : base(3000, "status?")
        {
        }

        protected override void Reset()
        {
            IsAciConnected = false;
            MaxVends = 0;
            MaxAmount = 0m;
        }

        protected override void Parse(string[] fields)
        {
            IsAciConnected = Field(fields, 1) == "1";
            MaxVends = int.Parse(Field(fields, 2), NumberStyles.Integer, CultureInfo.InvariantCulture);
            MaxAmount = Cents(Field(fields, 3));
        }
    }
}
