/*
 * Turns scanner, feed, relay and audio-channel changes into CrtxApiEvents callbacks for API
 * clients. Two static helpers copy DeviceData and FeedData into ScannerDesc and FeedDesc values.
 * The event methods build those values and raise OnScannerAddRemoved, OnFeedAddRemoved,
 * OnRelayChanged or OnAudioChannelStatusChanged. A removal can be held back for ten seconds on the
 * calling thread, so a device that re-registers in that time produces no event. Unregistration and
 * status messages need no handling in standalone mode and simply return true.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using CortexAPILib;
using LorbeDex;
using CortexAPILib.CrtxApiTypes;
using System.Threading;
using System.Text;

namespace EdgeDeviceConnection
{
    public class CortexHandlerStandAlone : ICortexHandlerStandAlone, ICortexHandler
    {
        /// <summary>
        /// Receives every client callback raised by this class.
        /// </summary>
        private CrtxApiEvents m_CortexAPIEvents;
        private ILogger m_Logger;
        
        public CortexHandlerStandAlone(ILogger logger, CrtxApiEvents cortexAPIEvents)
        {
            m_CortexAPIEvents = cortexAPIEvents;
            m_Logger = logger;
        }

        /// <summary>
        /// direction is matched case-insensitively against the MU.enChannelType names. An unknown
        /// name makes Enum.Parse throw; the error is logged and no event is raised.
        /// </summary>
        public void SendAudioChannelChanged(int customerNumber, int channelNumber, enFeedStatus status, string nickname, string direction)
        {
            try
            {
                AudioChanDesc audioChanDesc = new AudioChanDesc();
                audioChanDesc.audioChannelNumber = channelNumber;
                audioChanDesc.type = (MU.enChannelType)Enum.Parse(typeof(MU.enChannelType), direction, true);                             
                audioChanDesc.status = status;
                audioChanDesc.nickname = nickname;

                m_CortexAPIEvents.OnAudioChannelStatusChanged(customerNumber, channelNumber, audioChanDesc);
            }
            catch (Exception e)
            {
                m_Logger.PrintString(this, e.Message);
            }
        }

        public void HandleRelayChanged(DeviceData deviceData, int connectionID, int relayNumber, enRelayStatus status)
        {
            try
            {
                // An unknown relay state is reported to clients as off.
                if (enRelayStatus.unknown == status)
                {
                    status = enRelayStatus.off;
                }
                m_CortexAPIEvents.OnRelayChanged(deviceData.customerNumber, relayNumber, status);
            }
            catch (Exception ex)
            {
                MU.OutputDebugString(string.Format(CultureInfo.InvariantCulture, "OnRelayChanged - failed reading message {0}. Stack Trace {1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// active is false only for Inactive devices. supportedAlarms must not be null; it is
        /// cloned only when it has entries, so an empty array leaves the descriptor's default
        /// value.
        /// </summary>
        public static ScannerDesc GetScannerDescFromDeviceData(DeviceData deviceData)
        {
            ScannerDesc scannerDesc = new ScannerDesc();

            scannerDesc.ScannerID = deviceData.customerNumber;
            scannerDesc.ScannerName = deviceData.name;                
            if (deviceData.State == DeviceState.Inactive)
            {
                scannerDesc.active = false;
            }
            else
            {
                scannerDesc.active = true;
            }
            scannerDesc.IsZoomSupported = deviceData.zoomEnabled;
                    
            scannerDesc.numberOfFeeds = deviceData.numberOfFeeds; 
            scannerDesc.numberOfIOFeeds = deviceData.numberOfIOFeeds; 
            scannerDesc.numberOfAudioChannelsMic = deviceData.numberOfAudioMics;
            scannerDesc.numberOfAudioChannelsSpeaker = deviceData.numberOfAudioSpeakers;
            scannerDesc.IsMultipleMsf = deviceData.isMultipeMsf;
            scannerDesc.ScannerType = deviceData.deviceTypeStr;
            scannerDesc.DeviceSubType = deviceData.deviceSubTypeStr;
            scannerDesc.version = deviceData.version;

            scannerDesc.numberOfRelays = deviceData.numberOfRelays;
            scannerDesc.relayActive = deviceData.relayActive;
					
			if (deviceData.supportedAlarms.Length > 0)
			{
				scannerDesc.supportedAlarms = (string[])deviceData.supportedAlarms.Clone();
			}

            scannerDesc.AlarmsPerMSF = deviceData.AlarmsPerMSF;
            scannerDesc.dependencySupport = deviceData.DependencySupport;
            scannerDesc.dependencySupportV2 = deviceData.DependencySupportV2;
            scannerDesc.peopleCountingSideViewSupport = deviceData.PeopleCountingSideViewSupport;

            return scannerDesc;
        }

        /// <summary>
        /// Logs the event first. For a removal with delay set, it blocks the calling thread for 10
        /// seconds and reports nothing if the device has become Registered in that time. Added
        /// events are raised at once, and delay is ignored for them.
        /// </summary>
        public void HandleScannerAddedRemovedEvent(DeviceData deviceData, int connectionID, bool added, bool delay)
        {
            StringBuilder stringBuilder = new StringBuilder("crtxHandler : HandleScannerAddedRemovedEvent");
            stringBuilder.Append(" ConnectionID = ");
            stringBuilder.Append(connectionID.ToString(CultureInfo.InvariantCulture));
            if(added)
            {
                stringBuilder.Append(" added");
            }
            else
            {
                stringBuilder.Append(" removed");               
            }
            m_Logger.PrintString(this, stringBuilder.ToString());

            if (!added)
            {
                if(delay)
                {
                    //allows client to send wake-up message in case of network failure. Microsoft network stays visible in network neighborhood, sampleplayer.ActiveNetworkComputers - even if competer was switched off.
                    //This gives a time for Cortex Plugin to send wake-up packet (FF FF FF FF FF FF FF FF FF FF FF FF B1 4B B1 4B F4 0F 10 27)
                    System.Threading.Thread.Sleep(10000);
                    // A null deviceData falls through to the null check below.
                    if(null != deviceData && deviceData.State == DeviceState.Registered )
                    {                     
                        MU.OutputDebugString( "ScannerAddedRemoved - wakeup allready active");                                    
                        return;
                    }
                }
                MU.OutputDebugString("ScannerAddedRemoved - wakeup still not active");
            }
           
            try
            {
                if (null == deviceData)
                {
                    return;
                }
          
                ScannerDesc scannerDesc = GetScannerDescFromDeviceData(deviceData);

                m_CortexAPIEvents.OnScannerAddRemoved(scannerDesc, added);

                //prevent NOtification interruption
                if (!added) 
                {
                    // The flag is set after a reported removal. The catch below sets it as well,
                    // for added and removed events alike.
                    deviceData.disconnectMesageSent = true;
                    MU.OutputDebugString("ScannerAddedRemoved - disconnectMesageSent = true for connection " + connectionID.ToString());
                }
            }
            catch (Exception eee)
            {
                deviceData.disconnectMesageSent = true;
                m_Logger.PrintString(this, "HandleScannerAddedRemovedEventFunc exception in compose and send message " + eee.Message + string.Empty);
            }
        }
         
        /// <summary>
        /// permissionType is always Setup. Every other field is copied from the device and feed
        /// data, with FeedStatus holding the enFeedStatus as an int.
        /// </summary>
        public static FeedDesc GetFeedDescFromFeedData(DeviceData deviceData, FeedData feedData)
        {
            FeedDesc feedDesc = new FeedDesc
            {
                ScannerCustomerNumber = deviceData.customerNumber,
                ScannerName = deviceData.name,
                ScannerType = deviceData.deviceTypeStr,
                ScannerFeedNumber = feedData.feedNumber,
                SystemIP = feedData.systemIP,
                NickName = feedData.nickname,
                SystemChanNumber = feedData.systemChannelNumber,
                imageSizeX = feedData.imageSizeX,
                imageSizeY = feedData.imageSizeY,
                FeedStatus = (int)feedData.status,
                 FeedType = feedData.feedType,
                contrast = feedData.contrast,
                color=feedData.color,
                brightness=feedData.brightness,
                isMultiPreset = feedData.multipresetEnabled,
                isActivateRelayForSystemEvents = feedData.activateRelay4System,
                permissionType = enPermissionType.Setup,
                NumberOfPresetsOnFeed = feedData.NumberOfPresetsOnFeed,
                CurrentPresetOnStatusMessage = feedData.CurrentPresetOnStatusMessage,
                fCifSupport = feedData.fCifSupport
            };

            return feedDesc;
        }

        /// <summary>
        /// FeedDesc is a value type, wrapped in a nullable so that null inputs can be signalled
        /// without building a descriptor.
        /// </summary>
        public void HandleFeedAddedRemovedEvent(DeviceData deviceData, FeedData feedData) 
        {
            // The descriptor has no value when deviceData or feedData is null.
            FeedDesc? feedDesc = (null == deviceData || null == feedData) ? (FeedDesc?)null : CortexHandlerStandAlone.GetFeedDescFromFeedData(deviceData, feedData);

            if (!feedDesc.HasValue)
            {
                MU.OutputDebugString("HandleFeedAddedRemovedEvent : Received null deviceData or feedData" );
                return;
            }

            // if status is feedStatusNotConnected - it means that event is regitered because feeds where made active, but they are already deleted before active was added
            // therefore we should treat it as removed message to client
            if (feedDesc.Value.FeedStatus == (int)enFeedStatus.feedStatusNotConnected)
            {
                m_CortexAPIEvents.OnFeedAddRemoved(feedDesc.Value.ScannerCustomerNumber, feedDesc.Value.ScannerFeedNumber, feedDesc.Value, false);
            }
            else
            {
                m_CortexAPIEvents.OnFeedAddRemoved(feedDesc.Value.ScannerCustomerNumber, feedDesc.Value.ScannerFeedNumber, feedDesc.Value, true);
            }

            MU.OutputDebugString("CortexAPI - OnFeedAddRemoved returned from delegate");
        }

        public bool OnUnregistr(int connectionID, string str)
        {
            //No need of unregistration in Standalone
            return true;
        }

        public bool OnStatus(int connectionID, XmlDocument xmlDoc)
        {
            //Standalone has no Status messages
            return true;
        }
    }
}
