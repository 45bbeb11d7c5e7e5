/*
 * Records the identity of an edge device: name, type, IP, MAC, version, manager IP and a port that
 * is the same for every instance. The constructor stores the type through DeviceTypeToDisplayName,
 * so Type returns a display name. The static DisplayName2DeviceType maps a display name back to
 * the internal name. The stand-alone flag is derived once from the manager IP. Equals compares
 * only the fields both sides have, so equality is loose and the hash is constant.
 */
using System;
using LorbeDex;

namespace EdgeDeviceConnection
{
    /// <summary>
    /// Holds basic overall information and properties of an EdgeDevice.
    /// </summary>
    public class EdgeDeviceIdentification : IEdgeDeviceIdentification
    {
        private readonly string m_Name;
        private readonly string m_Type;
        private readonly string m_IP;
        private readonly string m_Mac;
        private readonly string m_ManagerIP;
        private readonly string m_Version;

        /// <summary>
        /// Computed by a field initializer for each instance. The constructor arguments cannot
        /// change it.
        /// </summary>
        private readonly int m_Port = MU.GetDeviceTypePort(MU.enDeviceType.ENDEVICE_EDGE);

        private readonly bool m_IsStandAlone;
        /// <summary>
        /// Compared ignoring case, so a manager IP of "stand alone" also marks the device as
        /// stand-alone.
        /// </summary>
        public const string s_StandAlone = "Stand Alone";

        public const string AWDeviceType = "AW";
        public const string ISenseDeviceType = "iSense";
        public const string iSenseAW = "iSenseAW";
        public const string iSenseCW = "iSenseCW";

        /// <summary>
        /// Case-sensitive mapping: "iSenseAW" gives "AW" and "iSenseCW" gives "iSense". Any other
        /// value comes back unchanged, so "isenseaw" stays as it is. Null or empty gives
        /// String.Empty.
        /// </summary>
        public static string DeviceTypeToDisplayName(string deviceType)
        {
            if (String.IsNullOrEmpty(deviceType))
            {
                return String.Empty;
            }
            if (deviceType.Equals(iSenseAW))
            {
                return AWDeviceType;
            }
            else if (deviceType.Equals(iSenseCW))
            {
                return ISenseDeviceType;
            }
            else
                return deviceType;
        }

        /// <summary>
        /// The reverse of DeviceTypeToDisplayName: "AW" gives "iSenseAW" and "iSense" gives
        /// "iSenseCW". Passing "AW" through both methods in either order returns the starting
        /// string.
        /// </summary>
        public static string DisplayName2DeviceType(string displayName)
        {
            if (String.IsNullOrEmpty(displayName))
            {
                return String.Empty;
            }
            if (displayName.Equals(AWDeviceType))
            {
                return iSenseAW;
            }
            else if (displayName.Equals(ISenseDeviceType))
            {
                return iSenseCW;
            }
            else
                return displayName;
        }

        /// <summary>
        /// Copies another identity. Its Type is already a display name and goes through
        /// DeviceTypeToDisplayName again; that does not change it, because "AW" and "iSense" map to
        /// themselves.
        /// </summary>
        public EdgeDeviceIdentification(IEdgeDeviceIdentification iEdgeDeviceConfiguration)
            : this(iEdgeDeviceConfiguration.Name, iEdgeDeviceConfiguration.Type, iEdgeDeviceConfiguration.IP,
            iEdgeDeviceConfiguration.MAC, iEdgeDeviceConfiguration.Version, iEdgeDeviceConfiguration.ManagerIP)
        { }

        public EdgeDeviceIdentification(string name, string type, string IP, string mac, string version, string managerIP)
        {
            m_Type = DeviceTypeToDisplayName(type);
            m_IP = IP;
            m_Mac = mac;
            m_ManagerIP = managerIP;
            m_Version = version;
            m_Name = name;

            // managerIP must not be null, because Equals is called on it directly.
            if (managerIP.Equals(s_StandAlone, StringComparison.OrdinalIgnoreCase))
            {
                m_IsStandAlone = true;
            }
            else
            {
                m_IsStandAlone = false;
            }
        }

        public virtual string Type
        {
            get { return m_Type; }
        }

        public virtual string IP
        {
            get { return m_IP; }
        }

        public virtual int Port
        {
            get { return m_Port; }
        }

        public virtual string MAC
        {
            get { return m_Mac; }
        }

        public virtual string Version
        {
            get { return m_Version; }
        }

        public virtual string Name
        {
            get { return m_Name; }
        }

        public virtual string ManagerIP
        {
            get { return m_ManagerIP; }
        }

        public virtual bool IsStandAloneDevice
        {
            get { return m_IsStandAlone; }
        }

        public override bool Equals(object obj)
        {

            EdgeDeviceIdentification objToCheck = obj as EdgeDeviceIdentification;
            if (objToCheck == null)
            {
                return false;
            }

            bool equal = true;
            // Each field takes part only when both sides have a non-empty value. For example, two
            // identities with the same IP, where one has no MAC, are equal. Two identities with
            // every field empty are also equal. So A may equal B and B may equal C while A differs
            // from C. Type, Port and ManagerIP are never compared.
            if (!String.IsNullOrEmpty(IP) && !String.IsNullOrEmpty(objToCheck.IP))
            {
                equal &= IP.Equals(objToCheck.IP, StringComparison.OrdinalIgnoreCase);
            }

            if (!String.IsNullOrEmpty(Name) && !String.IsNullOrEmpty(objToCheck.Name))
            {
                equal &= Name.Equals(objToCheck.Name, StringComparison.OrdinalIgnoreCase);
            }

            if (!String.IsNullOrEmpty(objToCheck.MAC) && !String.IsNullOrEmpty(MAC))
            {
                equal &= MAC.Equals(objToCheck.MAC, StringComparison.OrdinalIgnoreCase);
            }

            if (!String.IsNullOrEmpty(objToCheck.Version) && !String.IsNullOrEmpty(Version))
            {
                equal &= Version.Equals(objToCheck.Version, StringComparison.OrdinalIgnoreCase);
            }
            return equal;
        }

        /// <summary>
        /// The hash is the same for every identity. Equals lets a field that one side lacks match
        /// anything, so no field can take part in the hash without giving equal objects different
        /// hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }
    }
}
