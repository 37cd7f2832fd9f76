using System;

namespace DataModel
{
    /// <summary>
    /// A stored key (such as a fingerprint template) linked to an account; KeyType holds a
    /// <see cref="DataModel.KeyType"/> name.
    /// </summary>
    public class Token
    {
        public int Id { get; set; }
        public string Value { get; set; }
        public string Key { get; set; }
        public string ExteralData { get; set; }
        public string KeyType { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastAccessed { get; set; }
    }
}
