/*
 * Defining DEBUG here keeps calls marked Conditional("DEBUG") compiled in this file. The interface
 * adds to ISender connection control, status and server-address calls, an OnDataIn entry for
 * received messages, and setters for the incoming-message and event queues.
 */
#define DEBUG

using MessageQueue;
using EdgeDeviceConnection;

namespace CortexAPILib
{
    public interface ICommunicationProvider : ISender
    {
        int Connect();
        int Disconnect();
        bool SendStatusMessage();
        bool IsConnected { get; }

        void OnDisonnected(int connectonID, string strDescription);
        string localIP();
        string localSubnet();

        string RemoteServerIP { get; }

        int SetServerIP(string ip);

        void OnDataIn(LorbeDex.MU.CORTEX_MSG_TYPE hdr, int msgType,
                int seconderyMsgType, int senderCustomerNumber, string xmlMsg,
                byte[] BinData);

        void SetEnqueueIncomingMessage(IEnqueuable<TCPMessage> inQ);

        void SetEnqueueEvent(IEnqueuable<TCPMessage> eventQ);
    }
}
