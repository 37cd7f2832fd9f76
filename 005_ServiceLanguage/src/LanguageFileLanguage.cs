using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Service.Language
{
    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class LanguageFileLanguage
    {
        private string keyField;
        private string valueField;
        private string codeField;

        [XmlAttribute]
        public string Key
        {
            get { return keyField; }
            set { keyField = value; }
        }

        [XmlAttribute]
        public string Value
        {
            get { return valueField; }
            set { valueField = value; }
        }

        [XmlAttribute]
        public string Code
        {
            get { return codeField; }
            set { codeField = value; }
        }
    }
}
