/*
 * Keeps the server connection up and turns queued replies into completed calls. Each pass
 * reconnects if needed, then sends a status message once more than nine seconds have passed since
 * the last one, when that is enabled. It then takes one reply from the inbound queue and stores
 * its binary and XML data in mCallMap under the reply's message id. Only after that does it signal
 * the id, so a caller waiting on it can read the result. The loop stops when CortexAPI.GotReset is
 * set.
 */
using System;
using System.Linq;
using System.Xml;

namespace CortexAPILib
{
    /// <summary>
    /// This thread handles messages to (and shuts down) the Cortex server
    /// </summary>
    class CrtxApiPrimThread : MyThread.CThread
    {
        MessageQueue.CMessageQ mInMsqQ;
        ICommunicationProvider mComm;
        /// <summary>
        /// Public so other code can reach the same call map; each instance creates its own.
        /// </summary>
        public CallMap.CCallMap mCallMap;
        private CortexAPI mCrtxApi;
        /// <summary>
        /// When false, no periodic status messages are sent; the three-argument constructor passes
        /// true.
        /// </summary>
        private bool m_SendStatusMessage;
        
        /// <summary>
        /// The constructor             
        /// </summary>
        /// <param name="inMsqQ"></param>
        /// <param name="comm"></param>
        public CrtxApiPrimThread(MessageQueue.CMessageQ inMsqQ, ICommunicationProvider comm, CortexAPI crtxApi)
            : this(inMsqQ, comm, crtxApi, true)
        { }

        public CrtxApiPrimThread(MessageQueue.CMessageQ inMsqQ, ICommunicationProvider comm, CortexAPI crtxApi, bool sendStatusMessage)
        {
            mInMsqQ     = inMsqQ;
            mCallMap    = new CallMap.CCallMap();
            mComm       = comm;
            mCrtxApi    = crtxApi;
            mRunning    = false;
            m_SendStatusMessage = sendStatusMessage;
        }

        /// <summary>
        /// This loop takes care of the connection with the Cortex server and sends messages to it
        /// </summary>
        protected override void ThreadMain()
        {
            try
            {
                DateTime now = DateTime.Now;
                int type, msgID;
                byte[] binData = new byte[6291456];
                XmlDocument displayXmldoc;
                TimeSpan    elapsedTime;
                // The status interval is nine seconds, measured from the last connect attempt or
                // the last status sent.
                TimeSpan    sendStatusTime = new TimeSpan(0, 0, 9);

                while (!CortexAPI.GotReset)
                {
                    if (!mComm.IsConnected)
                    {
                        mComm.Connect();
                        // Restarting the timer on each connect attempt delays the first status
                        // message until a full interval after connecting.
                        now = DateTime.Now;
                    }

                    if (!mComm.IsConnected)
                    {
                        // Still not connected, so the loop waits and retries without reading the
                        // queue; queued replies stay put until a connection exists.
                        System.Threading.Thread.Sleep(200);
                        continue;
                    }

                    // send a status message every so often
                    elapsedTime = (DateTime.Now - now);
                    if (elapsedTime > sendStatusTime && m_SendStatusMessage)
                    {
                        mComm.SendStatusMessage();
                        LorbeDex.MU.OutputDebugString("CortexAPI - sending status");
                        now = DateTime.Now;
                    }

                    if (mInMsqQ.DequeueMessage(out type, out msgID, out binData, out displayXmldoc, 1000) != MessageQueue.CMessageQ.eReturnCodes.Empty)
                    {
                            try
                            {
                                LorbeDex.MU.OutputDebugString(DateTime.Now.ToString() + " #86 - XML read "+ displayXmldoc.DocumentElement.LocalName +" from CMessageQ");

                                if (binData != null)
                                    LorbeDex.MU.OutputDebugString(string.Format("#88 XML 返回{0}, byte[] lenght is {1}", displayXmldoc.InnerXml, binData.Length));
                                else
                                    LorbeDex.MU.OutputDebugString(string.Format("#88 XML 返回{0}, byte[] lenght is {1}",displayXmldoc.InnerXml, 0));

                                // A null payload becomes a one-byte array, so the call map is
                                // never handed null.
                                if(binData == null)
                                    binData = new byte[1];

                                // Data is stored before the signal so that a woken waiter finds it
                                // already set.
                                mCallMap.SetCallReturnData(msgID, binData, displayXmldoc.InnerXml);
                                mCallMap.SignalCall(msgID);
                            }
                            catch (Exception exp)
                            {
                                // A failure here, such as a document with no root element, drops
                                // that reply without signalling its id; the loop continues.
                                LorbeDex.MU.OutputDebugString("CortexAPI - prim thread problem - " + exp.Message, exp);
                            }
                    }
                    System.Threading.Thread.Sleep(5);
                }
            }
            catch (Exception exp)
            {
                // An exception reaching this catch, for example from Connect, has left the while
                // loop, so the thread's main method returns.
                LorbeDex.MU.WriteDebugString(exp.StackTrace, exp.Message, "CortexAPI", false, "in primary thread", "CortexAPI");
            }
        }      
    }
}
