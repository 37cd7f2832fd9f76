namespace Service.Session
{
    /// <summary>
    /// The customer's session at the kiosk, as the UI drives it.
    /// </summary>
    public interface ISessionService
    {
        /// <summary>
        /// The name of the UI's current activity, e.g. "Ui.Kiosk.IdleActivity".
        /// </summary>
        string CurrentActivity { get; set; }
    }
}
