namespace DataModel
{
    /// <summary>
    /// A display slot as the repository mock's UpsertDisplayograms takes it; no store keeps it.
    /// </summary>
    public class Displayogram
    {
        public int Id { get; set; }
    }
}
