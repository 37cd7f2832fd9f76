namespace Service.Middleware.Model
{
    /// <summary>
    /// A network usage figure, as GET api/networkusage/{name} lists them. Nothing calls that
    /// endpoint, and no field is read.
    /// </summary>
    public class StatsDTO
    {
    }
}
