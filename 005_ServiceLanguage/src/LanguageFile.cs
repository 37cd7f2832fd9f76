using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Service.Language
{
    /// <summary>
    /// The root of a language file: &lt;LanguageFile&gt; holding one &lt;Language Key Value Code/&gt;
    /// element per text.
    /// </summary>
    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class LanguageFile
    {
        private LanguageFileLanguage[] itemsField;

        [XmlElement("Language")]
        public LanguageFileLanguage[] Items
        {
            get { return itemsField; }
            set { itemsField = value; }
        }
    }
}
