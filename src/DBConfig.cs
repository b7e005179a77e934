/*
 * Keeps database settings as child values of an snXmlNode and reads and writes them through string
 * properties. ToString returns the node through ToAllXmlString. An empty string is parsed as an
 * empty DBConifg element. A null node from either constructor is replaced by a new empty DBConifg
 * node, so the properties always have a node to work on.
 */
using LorveRel;
namespace LorveRel
{
    public sealed class DBConfig
    {
        private snXmlNode _XmlNode;

        public DBConfig(string pcString)
            : this(snXmlNode.ParseGenericXml(pcString =="" ? "<DBConifg></DBConifg>":pcString))
        {
        }

        public DBConfig(snXmlNode poXmlNode)
        {
            _XmlNode = poXmlNode;
            if (_XmlNode == null)
            {
                _XmlNode = new snXmlNode("DBConifg", "");
            }
        }

        public string ConnectionStr
        {
            set 
            {
                _XmlNode.SetChildValue("ConnectionStr", value);
            }
            get
            {
                // The stored value is used as a format template. A {0} placeholder is replaced
                // with the currentIPs setting from AppConfig.DefConfig, while the setter keeps the
                // raw template. Any literal brace in the stored value must be doubled, or
                // string.Format throws.
                return  string.Format(_XmlNode.GetChildValue("ConnectionStr"), AppConfig.DefConfig.ReadString("currentIPs"));
            }
        }

        public string DBVersion
        {
            set 
            {
                _XmlNode.SetChildValue("DBVersion", value);
            }
            get 
            {
                return _XmlNode.GetChildValue("DBVersion");
            }
        }

        public string DBType
        {
            set
            {
                _XmlNode.SetChildValue("DBType", value);
            }
            get
            {
                return _XmlNode.GetChildValue("DBType");
            }
        }

        public string DBAssembly
        {
            set
            {
                _XmlNode.SetChildValue("DBAssembly", value);
            }
            get
            {
                return _XmlNode.GetChildValue("DBAssembly");
            }
        }

        public override string ToString()
        {
            return _XmlNode.ToAllXmlString();
        }
    }
}
