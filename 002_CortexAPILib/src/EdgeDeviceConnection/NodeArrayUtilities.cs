/*
 * Static helpers over the device list exposed by IGetDevicesData, where each entry's position
 * serves as its connection index. Most of them scan from index 0 and return the first index whose
 * entry is non-null and matches a customer number, a device type or a registration state; they
 * return -1 when nothing matches. RemoveInvalidEntries uses the same list to mark duplicates of
 * one connection as reusable. SendDisconnectMessage builds a disconnect message and sends it
 * through an ISender.
 */
namespace EdgeDeviceConnection
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Sockets;
    using LorbeDex;
    using DeviceState = CortexAPILib.CrtxApiTypes.DeviceState;

    /// @cond SHOW_PRIVATE_CLASS

    /// <summary>
    /// Utility Class
    /// </summary>
    internal class NodeArrayUtilities
    {
        /// <summary>
        /// Send disconnect message
        /// </summary>
        /// <param name="iSender">Socket sender</param>
        /// <param name="connectionID">connection Id</param>
        /// <param name="reason">reason for sending</param>
        internal static void SendDisconnectMessage(ISender iSender, int connectionID, int reason)
        {
            string msg = string.Empty;
            using (XmlBuilder xmlBuilder = new XmlBuilder())
            {
                xmlBuilder.XML_DECLARATION();
                xmlBuilder.XML_BEGIN_TAG("DisconnectMSG");
                xmlBuilder.XML_LINE("Reason", reason);
                xmlBuilder.XML_END_TAG("DisconnectMSG");
                msg = xmlBuilder.ToXml();
            }

            // The XML body holds only the Reason value; the text and its character count are both
            // passed to MU.PrepareMessage.
            byte[] messageToSend = MU.PrepareMessage(40, 0, 199, msg.Length, 0, msg, null);

            iSender.Send(messageToSend);
        }

        /// <summary>
        /// Find a device entry by customer number and equivalent device type, whatever its state.
        /// </summary>
        /// <returns>Index of the entry, or -1.</returns>
        internal static int FindDeadOrAlive(IGetDevicesData GetNodeArray, int customerNumber, string deviceTypeStr)
        {
            // State is not checked, so NotRegistered entries match too; device types are compared
            // with PreviousEquivalentDeviceType rather than exact equality.
            IList<DeviceData> devicesList = GetNodeArray.DevicesData;
            for (int i = 0; i < devicesList.Count; i++)
            {
                if ((null != devicesList[i])
                    && (devicesList[i].customerNumber == (int)customerNumber)
                    && PreviousEquivalentDeviceType(devicesList[i].deviceTypeStr, deviceTypeStr))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Decides whether two type names count as the same device type. Two null or empty names
        /// match, while exactly one empty name never matches. Equal names match under an ordinal,
        /// case-sensitive comparison. The FULL and CONTENT_WATCHER names also match each other in
        /// either order, whereas ADA matches only ADA.
        /// </summary>
        private static bool PreviousEquivalentDeviceType(string deviceTypeA,string deviceTypeB)
        {
            if(string.IsNullOrEmpty(deviceTypeA) &&string.IsNullOrEmpty(deviceTypeB))
            {
                return true;
            }
            else if (string.IsNullOrEmpty(deviceTypeA) || string.IsNullOrEmpty(deviceTypeB))
            {
                return false;
            }
                
                
            
            if(deviceTypeA.Equals(deviceTypeB))
            {
                return true;
            }
            
            if((deviceTypeA.Equals(MU.ManagerDeviceTypeNames[(int)MU.enDeviceTypeID.FULL]) &&
                deviceTypeB.Equals(MU.ManagerDeviceTypeNames[(int)MU.enDeviceTypeID.CONTENT_WATCHER]))
                || (deviceTypeA.Equals(MU.ManagerDeviceTypeNames[(int)MU.enDeviceTypeID.CONTENT_WATCHER]) &&
                deviceTypeB.Equals(MU.ManagerDeviceTypeNames[(int)MU.enDeviceTypeID.FULL])))
            {
                return true;
            }

            return false;
        }

		/// <summary>
        /// this function FindDeviceConnectionByType
        /// </summary>
        internal static int FindDeviceConnectionByType(IGetDevicesData getNodeArray, int customerNumber)
        {
            // Check to see if this is a Full Neuron
            int devIndex = FindDeviceConnectionByType(getNodeArray, customerNumber, MU.ManagerDeviceTypeNames[(int)MU.enDeviceTypeID.FULL]);
            // Each type is searched across the whole list before the next one is tried, in the
            // order FULL, ADA, then CONTENT_WATCHER. So a FULL entry anywhere wins over an ADA
            // entry at a lower index.
            if (-1 == devIndex)
            {
                devIndex = FindDeviceConnectionByType(getNodeArray, customerNumber, MU.ManagerDeviceTypeNames[(int)MU.enDeviceTypeID.ADA]);
                if (-1 == devIndex)
                {
                    devIndex = FindDeviceConnectionByType(getNodeArray, customerNumber, MU.ManagerDeviceTypeNames[(int)MU.enDeviceTypeID.CONTENT_WATCHER]);
                }
            }

            return devIndex;
        }

        /// <summary>
        /// Matches the exact type name by ordinal string equality and skips NotRegistered entries;
        /// any other state is accepted.
        /// </summary>
        internal static int FindDeviceConnectionByType(IGetDevicesData GetNodeArray, int customerNumber, string deviceTypeStr)
        {
            IList<DeviceData> devicesList = GetNodeArray.DevicesData;
            for (int i = 0; i < devicesList.Count; i++)
            {
                if ((null != devicesList[i])
                    && (DeviceState.NotRegistered != devicesList[i].State)
                    && (devicesList[i].deviceTypeStr == deviceTypeStr)
                    && (devicesList[i].customerNumber == (int)customerNumber)
                    )
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the first entry of the customer that is not NotRegistered and whose deviceType
        /// array contains the value 512 at any position.
        /// </summary>
        internal static int FindVideoDevice(IGetDevicesData GetNodeArray, ILogger logger, int customerNumber)
        {
            IList<DeviceData> devicesList = GetNodeArray.DevicesData;
            for (int i = 0; i < devicesList.Count; i++)
            {
                if ((null != devicesList[i])
                    && (devicesList[i].customerNumber == (int)customerNumber)
                    && (DeviceState.NotRegistered != devicesList[i].State))
                {
                    foreach (MU.enDeviceTypeID tmpType in devicesList[i].deviceType)
                        if (tmpType == (MU.enDeviceTypeID)512) return i;
                }
            }

            return -1;
        }

		/// <summary>
		/// Works like FindVideoDevice but for a given type: the entry's whole deviceType array is
		/// checked, not only its first element.
		/// </summary>
		internal static int FindDeviceConnectionByType(IGetDevicesData GetNodeArray, int customerNumber, MU.enDeviceTypeID type)
		{
			IList<DeviceData> devicesList = GetNodeArray.DevicesData;
			for(int i=0;i<devicesList.Count;i++)
			{
				if((null != devicesList[i])
					&&(DeviceState.NotRegistered != devicesList[i].State)
					&& (devicesList[i].customerNumber == (int)customerNumber)
					)
				{
					for(int ii=0;ii<devicesList[i].deviceType.Length;ii++)
					{
						if(((MU.enDeviceTypeID)devicesList[i].deviceType[ii]) == type)
                        {
							return i;
                        }
					}	
				}
			}//for
			return -1;
		}//FindDeviceConnectionByType

        /// <summary>
        /// Ignores the customer number and, unlike the other searches, requires State to be exactly
        /// Registered.
        /// </summary>
        internal static int FindDeviceConnectionByType(IGetDevicesData GetNodeArray,string p)
        {
            IList<DeviceData> devicesList = GetNodeArray.DevicesData;
            for (int i = 0; i < devicesList.Count; i++)
            {
                if ((null != devicesList[i])
                    && (devicesList[i].State == DeviceState.Registered)
                    && (devicesList[i].deviceTypeStr == p)
                    )
                {
                    return i;
                }
            }//for

            return -1;
        }

        /// <summary>
        /// Remove invalid entries
        /// </summary>
        internal static void RemoveInvalidEntries(IGetDevicesData GetNodeArray, int connectionID)
        {
            // connectionID is used directly as an index, so it must lie within the list, and every
            // non-null entry compared needs at least one deviceType element.
            IList<DeviceData> devicesList = GetNodeArray.DevicesData;

            DeviceData devicesData = devicesList[connectionID];
            if (devicesData == null)
            {
                return;
            }

            // If this is a dead/reusable connection we must remove ghosts
            int customerNumber = devicesData.customerNumber;
            // Only the first device type is compared, so entries of the same customer with the
            // same first type count as duplicates even when their later types differ.
            MU.enDeviceTypeID deviceType = devicesData.deviceType[0];
            for (int i = 0; i < devicesList.Count; i++)
            {
                DeviceData updateDevicesData = devicesList[i];
                if ((null != updateDevicesData) &&
                    (updateDevicesData.customerNumber == customerNumber) &&
                    (updateDevicesData.deviceType[0] == deviceType) &&
                    (i != connectionID))
                {
                    // The entry at connectionID is left unchanged; each other match is marked
                    // reusable, and none is removed from the list.
                    updateDevicesData.reusable = true;
                }
            }
        }
    }
    /// @endcond SHOW_PRIVATE_CLASS
}
