/*
 * Holds the state of one device connection: its identity, its list of type IDs, and its feed,
 * audio, relay and capability settings. A constructor sets the defaults, and the caller supplies
 * the logger and handler. Those two are used only by the State setter. When State changes to
 * Registered and the type list contains TEMPSENSE, the setter calls the handler once and logs it.
 * IsOfDeviceType does that type check, so deviceType must be filled before State is set to
 * Registered for the event to fire.
 */
using System;
using System.Collections.Generic;
using CortexAPILib.CrtxApiTypes;
using LorbeDex;

namespace EdgeDeviceConnection
{
    public class DeviceData
    {
        private bool m_Reusable;
        private int m_ConnectionId;
        /// <summary>
        /// An array, so one device can carry several type IDs. IsOfDeviceType scans all of them.
        /// </summary>
        private MU.enDeviceTypeID[] m_DeviceType;
        private String m_DeviceSubTypeStr;
        private String m_DeviceTypeStr;
        /// <summary>
        /// The constructor sets this to -1.
        /// </summary>
        private int m_CustomerNumber;
        /// <summary>
        /// The constructor stamps this with DateTime.UtcNow, so it holds UTC and not local time.
        /// </summary>
        private DateTime m_LastTimeStamp;
   
        private bool m_DisconnectMesageSent;
        private String m_Name;

        private int m_NumberOfFeeds;
        private int m_TotalFeeds;
        private int m_NumberOfIOFeeds;
        /// <summary>
        /// Public, and it is also the storage behind IOFeedsStatus, so a write through either the
        /// field or the property is seen by both.
        /// </summary>
        public bool[] m_IOFeedsStatus;
        /// <summary>
        /// Same storage as the feedsData property. The constructor starts it as an empty array
        /// rather than null.
        /// </summary>
        public FeedData[] m_feedsData;

        private String[] m_SupportedAlarms;
        private String m_UserName;
        private double m_version;

        private int m_audioBPS;
        private int m_AudioSPS;
        private int m_numberOfAudioSpeakers;
        private int m_numberOfAudioMics;
         /// <summary>
         /// The constructor does not create these two arrays, so they stay null until assigned.
         /// Code reading them must check for null.
         /// </summary>
         public AudioChanData[] audioSpeakerChanData;
        public AudioChanData[] audioMicChanData;


        private int m_NumberOfRelays;
        /// <summary>
        /// Public, and it is the storage behind relayActive.
        /// </summary>
        public bool m_RelayActive;
        private RelayData[] m_RelayData;

        private bool m_IsMultipeMsf;
        private bool m_ZoomEnabled;

        private ICortexHandler m_ICortexHandler;
        private LorbeDex.ILogger m_Logger;

        public bool reusable
        {
            get
            {
                return m_Reusable;
            }

            set
            {
                m_Reusable = value;
            }
        }

        public int connectionID
        {
            get
            {
                return m_ConnectionId;
            }

            set
            {
                m_ConnectionId = value;
            }
        }

        public MU.enDeviceTypeID[] deviceType
        {
            get
            {
                return m_DeviceType;
            }

            set
            {
                m_DeviceType = value;
            }
        }

        public String deviceSubTypeStr
        {
            get
            {
                return m_DeviceSubTypeStr;
            }

            set
            {
                m_DeviceSubTypeStr = value;
            }
        }

        public String deviceTypeStr
        {
            get
            {
                return m_DeviceTypeStr;
            }

            set
            {
                m_DeviceTypeStr = value;
            }
        }
       
        public int customerNumber
        {
            get
            { return m_CustomerNumber; }
            set
            { m_CustomerNumber = value; }
        }
        public DateTime lastTimeStamp
        {
            get
            {
                return m_LastTimeStamp;
            }

            set
            {
                m_LastTimeStamp = value;
            }
        }
    
        public bool disconnectMesageSent
        {
                get
                {
                    return m_DisconnectMesageSent;
                }

                set
                {
                    m_DisconnectMesageSent = value;
                }
           }

        public String name
        {
            get
            {
                return m_Name;
            }

            set
            {
                m_Name = value;
            }
        }

        public int numberOfFeeds
        {
            get
            {
                return m_NumberOfFeeds;
            }

            set { m_NumberOfFeeds = value; }
        }

        public int totalFeeds
        {
            get
            {
                return m_TotalFeeds;
            }

            set { m_TotalFeeds = value; }
        }

        public int AlarmsPerMSF // = -1 for each device
        {
            get
            {
                return m_AlarmsPerMSF;
            }

            set { m_AlarmsPerMSF = value; }
        }

        public int numberOfIOFeeds
        {
            get
            {
                return m_NumberOfIOFeeds;
            }

            set { m_NumberOfIOFeeds = value; }
        }

        public bool[] IOFeedsStatus
        {
            get { return m_IOFeedsStatus; }

            set { m_IOFeedsStatus = value; }
        }

        public FeedData[] feedsData
        {
            get
            {
                    return m_feedsData;
            }

            set
            {
                    m_feedsData = value;
            }
        }
        public String[] supportedAlarms
        {
            get
            {
                return m_SupportedAlarms;
            }

            set { m_SupportedAlarms = value; }
        }

        public String userName
        {
            get
            {
                return m_UserName;
            }

            set { m_UserName = value; }
        }
        public double version
        {
            get
            {
                return m_version;
            }

            set { m_version = value; }
        }
        public int audioBPS
        {
            get
            {
                return m_audioBPS;
            }
            set { m_audioBPS = value; }
        }
        public int audioSPS
        {
            get
                {
                    return m_AudioSPS;
                }
                set { m_AudioSPS = value; }
        }

        public int numberOfAudioSpeakers
        {
            get
            {
                return m_numberOfAudioSpeakers;
            }

            set { m_numberOfAudioSpeakers = value; }
        }

        public int numberOfAudioMics
        {
            get
            {
                return m_numberOfAudioMics;
            }

            set { m_numberOfAudioMics = value; }
        }

        public int numberOfRelays
        {
            get
            {
                return m_NumberOfRelays;
            }

            set
            {
                m_NumberOfRelays = value;
            }
        }

        public bool relayActive
        {
            get
            {
                return m_RelayActive;
            }

            set
            {
                m_RelayActive = value;
            }
        }

        public RelayData[] relayData
        {
            get
            {
                return m_RelayData;
            }

            set
            {
                m_RelayData = value;
            }
        }

        public bool isMultipeMsf
        {
            get
            {
                return m_IsMultipeMsf;
            }

            set
            {
                m_IsMultipeMsf = value;
            }
        }

        public bool zoomEnabled
        {
            get
            {
                return m_ZoomEnabled;
            }

            set
            {
                m_ZoomEnabled = value;
            }
        }

        /// <summary>
        /// Chains with array index 0, so a device made this way gets connectionID 0.
        /// </summary>
        public DeviceData(ILogger iLogger, ICortexHandler iCortexHandler)
            :this(iLogger, iCortexHandler, 0)
        {

            
           
        }

        /// <summary>
        /// arrayIndex becomes connectionID. Only the members set here get non-default starting
        /// values; the rest keep CLR defaults. For example, name, deviceSubTypeStr and relayData
        /// start as null, unlike deviceTypeStr and userName, which start as String.Empty.
        /// </summary>
        public DeviceData(ILogger iLogger, ICortexHandler iCortexHandler, int arrayIndex)
        {
            connectionID = arrayIndex;
            deviceTypeStr = String.Empty;
            deviceType = new MU.enDeviceTypeID[0];
            customerNumber = -1;
            lastTimeStamp = DateTime.UtcNow;
            numberOfFeeds = 0;
            feedsData = new FeedData[0];
            userName = String.Empty;
            supportedAlarms = new String[0];
            m_Logger = iLogger;
            m_ICortexHandler = iCortexHandler;
        }

        /// <summary>
        /// Starts Inactive. Because the setter ignores unchanged values, assigning Inactive to a
        /// new instance neither logs nor dispatches anything.
        /// </summary>
        DeviceState m_State = DeviceState.Inactive;
        public DeviceState State
        {
            get { return m_State; }
            set
            { 
                // This guard makes a repeated assignment of the same state a no-op. Setting
                // Registered twice in a row sends the scanner event only once; the state must
                // change away and back to send it again.
                if (value != m_State)
                {
                    m_State = value;
                    // The message uses the invariant culture, so the connection ID format does not
                    // depend on machine locale.
                    MU.DebugOut(string.Format(System.Globalization.CultureInfo.InvariantCulture, "DeviceState for connectionID {0} Changed state to {1}", connectionID, m_State));
                    switch (m_State)
                    {
                        case DeviceState.Registered:
                            // The device type is tested at the moment of the transition. If
                            // deviceType is assigned only after State has become Registered, no
                            // event is sent for that registration.
                            if (IsOfDeviceType(MU.enDeviceTypeID.MU_DEVICE_TYPE_TEMPSENSE))
                            {
                                m_ICortexHandler.HandleScannerAddedRemovedEvent(this, connectionID, true, false);
                                m_Logger.PrintString(this, "ScannerAddedRemoved - HandleScannerAddedRemovedEvent sent for connection " + connectionID.ToString());
                            }

                            break;
                    }
                }
            }
        }
        /// <summary>
        /// A linear scan that returns true on the first match. It returns false for the empty array
        /// the constructor installs. deviceType must not be null, since its Length is read
        /// directly.
        /// </summary>
        public bool IsOfDeviceType(MU.enDeviceTypeID t)
        {
            for (int i = 0; i < deviceType.Length; i++)
            {
                if (t == deviceType[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The base implementation ignores reason and does nothing. Derived classes override it to
        /// stop their own work.
        /// </summary>
        public virtual void StopService(String reason) { }

        /// <summary>
        /// Field initializers run before either constructor body, so every instance starts with
        /// AlarmsPerMSF at -1.
        /// </summary>
        private int m_AlarmsPerMSF = -1;
        bool dependencySupport = false;
        public bool DependencySupport
        {
            get
            { return dependencySupport; }
            set
            {
                // Assigning the current value leaves the field unchanged, so the result is the
                // same as a plain assignment.
                if (value != dependencySupport) dependencySupport = value;
            }
        }

        /// <summary>
        /// Kept separately from DependencySupport. Setting one flag does not change the other.
        /// </summary>
        bool dependencySupportV2 = false;
        public bool DependencySupportV2
        {
            get
            { return dependencySupportV2; }
            set
            {
                dependencySupportV2 = value;
            }
        }

        bool peopleCountingSideViewSupport = false;
        public bool PeopleCountingSideViewSupport
        {
            get
            { return peopleCountingSideViewSupport; }
            set
            {
                peopleCountingSideViewSupport = value;
            }
        }

        /// <summary>
        /// Each DeviceData gets its own list at construction, so instances never share pending
        /// entries.
        /// </summary>
        public List<string> MsfWaitingForSync = new List<string>();
    }
}
