namespace Common
{
    /// <summary>
    /// Texts shared by the services' logs.
    /// </summary>
    public static class CommonValues
    {
        public const string UNHANDLED_EXCEPTION_MSG = "An unhandled exception has occurred";
    }
}
