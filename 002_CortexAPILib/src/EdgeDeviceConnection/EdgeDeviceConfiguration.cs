using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using LorbeDex;
using System.Collections.Generic;

namespace EdgeDeviceConnection
{


    /// <summary>
    /// Identity plus a free-form key/value configuration, which can be written to XML. Derived
    /// classes decide which keys apply to each version.
    /// </summary>
    public abstract class EdgeDeviceConfiguration : EdgeDeviceIdentification, IEdgeDeviceConfiguration, IPropertyBag, IXmlSerializable
    {
        #region IPropertyBag implementation

        /// <summary>
        /// Dictionary of the External Configuration Data such as feeds setup, audio, analytics, etc.
        /// </summary>
        protected Dictionary<string, string> m_ConfigurationAttributes = new Dictionary<string, string>();

        /// <summary>
        /// Gets the Supported Keys to get using the indexer and to set through <see cref="IPropertyBag"/> 'Write' method.
        /// </summary>
        public abstract IList<string> GetSupportedKeys(string version);

        /// <summary>
        /// Initializes a new EdgeDeviceConfiguration
        /// </summary>
        /// <param name="iEdgeDeviceConfiguration"></param>
        public EdgeDeviceConfiguration(IEdgeDeviceIdentification iEdgeDeviceConfiguration)
            : base(iEdgeDeviceConfiguration)
        { }

        /// <summary>
        /// Gets the property for the given key
        /// </summary>
        public virtual string this[string key]
        {
            set
            {
                // Adds the key or overwrites an existing one; a null key throws from the
                // dictionary.
                m_ConfigurationAttributes[key] = value;
            }
            get
            {
                string value;
                if (m_ConfigurationAttributes.TryGetValue(key, out value))
                {
                    return value;
                }
                // An absent key gives null rather than throwing, so null means not set.
                return null;
            }
        }

        /// <summary>
        /// Gets all the Keys found inside the External Configuration
        /// </summary>
        public virtual Dictionary<string, string>.KeyCollection Keys
        {
            get
            {
                return m_ConfigurationAttributes.Keys;
            }
        }

        /// <summary>
        /// Gets all the Values found inside the External Configuration
        /// </summary>
        public virtual Dictionary<string, string>.ValueCollection Values
        {
            get
            {
                return m_ConfigurationAttributes.Values;
            }
        }

        #endregion

        #region IXmlSerializable implementation

        /// <summary>
        /// Reserved. Do <b>NOT</b> use
        /// </summary>
        /// <returns></returns>
        public virtual XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reserved. Do <b>NOT</b> use
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            // Deserialization is not done; reading leaves the configuration unchanged.
            return;
        }

        /// <summary>
        /// Writes the properties in the <see cref="IPropertyBag"/> as xml node.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer)
        {
            // Each key becomes an element name, so keys must be valid XML names or the writer
            // throws. The output follows dictionary enumeration order.
            writer.WriteStartElement("DeviceConfiguration");
            foreach (string key in m_ConfigurationAttributes.Keys)
            {
                string value = this[key];
                writer.WriteStartElement(key);
                writer.WriteString(value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        #endregion
    }
}
