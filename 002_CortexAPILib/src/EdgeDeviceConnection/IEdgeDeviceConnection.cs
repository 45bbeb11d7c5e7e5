/*
 * Declares small contracts for device connections: handlers that react to scanner, relay, audio
 * channel and feed changes, generic enqueue and dequeue roles, device identification properties,
 * indexed device lookup and stopping, and a sender with four Send overloads that each return an
 * int.
 */
using CortexAPILib.CrtxApiTypes;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace EdgeDeviceConnection
{
    public interface ICortexHandler
    {
        void HandleScannerAddedRemovedEvent(DeviceData deviceData, int connectionID, bool added, bool delay);
        void HandleRelayChanged(DeviceData deviceData, int connectionID, int relayNumber, enRelayStatus status);
        void SendAudioChannelChanged(int customerNumber, int channelNumber, enFeedStatus status, string nickname, string direction);
        void HandleFeedAddedRemovedEvent(DeviceData deviceData, FeedData feed);
        /// <summary>
        /// IMVSHandler declares the same OnUnregistr signature, so a class implementing both
        /// interfaces can satisfy both with one public method.
        /// </summary>
        bool OnUnregistr(int connectionID, string str);
    }

    public interface IDequeuable<T>
    {
        T Dequeue();
    }

    public interface IEdgeDeviceIdentification
    {
        string ManagerIP { get; }

        string Type { get; }

        string IP { get; }

        int Port { get; }

        string MAC { get; }

        string Version { get; }

        string Name { get; }

        bool IsStandAloneDevice { get; }
    }

    public interface IEnqueuable<T>
    {
        void Enqueue(T t);
    }

    public interface IGetDeviceAtIndex
    {
        DeviceData GetDeviceDataAtIndex(int connectionID, bool checkConnectionID);
    }

    /// <summary>
    /// ComVisible(false) keeps this interface out of COM type libraries, even when the assembly is
    /// otherwise exposed to COM.
    /// </summary>
    [ComVisible(false)]
    public interface IGetDevicesData : IGetDeviceAtIndex
    {
        IList<DeviceData> DevicesData { get; }
    }

    public interface IMVSHandler
    {
        bool OnUnregistr(int connectionID, string str);
    }

    public interface ISender
    {
        int Send(byte[] Msg);

        int Send(string msg);

        int Send(int callType, string xml);

        int Send(int callType, string xml, ref byte[] bin);
    }

    /// <summary>
    /// IGetDeviceAtIndex is already inherited through IGetDevicesData, so implementers still
    /// provide GetDeviceDataAtIndex only once.
    /// </summary>
    [ComVisible(false)]
    public interface IStopDeviceDataAtIndex : IGetDevicesData, IGetDeviceAtIndex
    {
        void StopServiceAtConnectionID(int connectionID, bool verifyConnectionID);
    }
}
