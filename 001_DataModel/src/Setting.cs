/*
 * Holds one named setting as a string Value, with a LocalOnly flag and last-modified time.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DataModel
{
    public class Setting
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public bool LocalOnly { get; set; }
        public DateTime LastModified { get; set; }
    }
}
