using System.Collections.Generic;

namespace EdgeDeviceConnection
{
    /// <summary>
    /// Key/value settings of a device or of one of its feeds or channels, as EdgeDeviceConfiguration
    /// holds them.
    /// </summary>
    public interface IPropertyBag
    {
        string this[string key] { get; set; }

        Dictionary<string, string>.KeyCollection Keys { get; }

        Dictionary<string, string>.ValueCollection Values { get; }
    }

    public interface IEdgeDeviceConfiguration : IEdgeDeviceIdentification, IPropertyBag
    {
        IList<string> GetSupportedKeys(string version);
    }

    public interface ICortexHandlerStandAlone : ICortexHandler
    {
    }

    /// <summary>
    /// A property bag of its own, for each feed or metadata channel of a configuration.
    /// </summary>
    public class SimplePropertyBag : IPropertyBag
    {
        private Dictionary<string, string> m_Properties = new Dictionary<string, string>();

        /// <summary>
        /// An absent key gives null, as in EdgeDeviceConfiguration.
        /// </summary>
        public string this[string key]
        {
            set
            {
                m_Properties[key] = value;
            }
            get
            {
                string value;
                if (m_Properties.TryGetValue(key, out value))
                {
                    return value;
                }
                return null;
            }
        }

        public Dictionary<string, string>.KeyCollection Keys
        {
            get
            {
                return m_Properties.Keys;
            }
        }

        public Dictionary<string, string>.ValueCollection Values
        {
            get
            {
                return m_Properties.Values;
            }
        }
    }
}
