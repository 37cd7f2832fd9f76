namespace DataModel
{
    /// <summary>
    /// One translated text: Code is the Iso639languages name, Key the text's name.
    /// </summary>
    public class Language
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
