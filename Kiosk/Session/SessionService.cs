namespace Service.Session
{
    /// <summary>
    /// Holds the UI's current activity. This program has no UI, so the kiosk stays idle unless a
    /// caller sets another activity.
    /// </summary>
    public class SessionService : ISessionService
    {
        /// <summary>
        /// The activity the UI shows while no customer uses the kiosk.
        /// </summary>
        public const string IdleActivity = "Ui.Kiosk.IdleActivity";

        /// <summary>
        /// The name of the UI's current activity; <see cref="IdleActivity"/> at the start.
        /// </summary>
        public string CurrentActivity { get; set; } = IdleActivity;
    }
}
