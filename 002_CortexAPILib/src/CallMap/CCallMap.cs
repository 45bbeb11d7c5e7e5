/*
 * Tracks pending calls by numeric id so one thread can wait for a result that another thread
 * supplies. AddCall creates an entry with a fresh id and its own event, and the waiter blocks in
 * WaitCall. A producer stores the result with SetCallReturnData and then SignalCall, and the
 * waiter collects it with GetCallReturnData, which removes the entry. Every table access holds a
 * Monitor on the Hashtable's SyncRoot, but WaitCall releases it before blocking so that signals
 * can get in. WakeUpAll releases all waiters with null data, while Clear and RemoveCall drop
 * entries without signaling.
 */
namespace CallMap
{
    internal class CCallMap
    {
        private System.Collections.Hashtable mCallHash;

        public CCallMap()
        {
            mCallHash = new System.Collections.Hashtable();
        }


        /// <summary>
        /// The id comes from the entry's shared counter, and the entry is added under the table
        /// lock before the id is returned to the caller.
        /// </summary>
        public int AddCall(int callType)
        {
            LorbeDex.MateEvent eventHandler = new LorbeDex.MateEvent(false);
            CallMapEntry entry = new CallMapEntry(callType, eventHandler);

            int callID = entry.CallID;

            System.Threading.Monitor.Enter(mCallHash.SyncRoot);
            try
            {
                mCallHash.Add(callID, entry);
            }
            finally
            {
                System.Threading.Monitor.Exit(mCallHash.SyncRoot);
            }

            return callID;
        }


        /// <summary>
        /// Unknown ids yield callType -1 and notDefined.
        /// </summary>
        public enReturnCode GetCallType(int callId, out int callType)
        {
            System.Threading.Monitor.Enter(mCallHash.SyncRoot);

            callType = -1;

            if (mCallHash.ContainsKey(callId))
            {
                callType = ((CallMapEntry)mCallHash[callId]).CallType;
            }
            else
            {
                System.Threading.Monitor.Exit(mCallHash.SyncRoot);
                return enReturnCode.notDefined;
            }

            System.Threading.Monitor.Exit(mCallHash.SyncRoot);

            return enReturnCode.success;
        }


        /// <summary>
        /// A one-shot read: the entry is removed after its data is taken, so a second call for the
        /// same id returns notDefined with null data and an empty string.
        /// </summary>
        public enReturnCode GetCallReturnData(int callId, out byte[] returnData, out string returnString)
        {
            System.Threading.Monitor.Enter(mCallHash.SyncRoot);
            returnData = null;
            returnString = "";
            if (mCallHash.ContainsKey(callId))
            {
                returnData = ((CallMapEntry)mCallHash[callId]).CallReturnData;
                returnString = ((CallMapEntry)mCallHash[callId]).CallReturnString;
                ((CallMapEntry)mCallHash[callId]).CallReturnData = null;
                ((CallMapEntry)mCallHash[callId]).CallReturnString = "";

                mCallHash.Remove(callId);
            }
            else
            {
                System.Threading.Monitor.Exit(mCallHash.SyncRoot);
                return enReturnCode.notDefined;
            }

            System.Threading.Monitor.Exit(mCallHash.SyncRoot);

            return enReturnCode.success;
        }


        /// <summary>
        /// Overwrites any earlier result and does not signal; the caller follows up with SignalCall
        /// to wake the waiter.
        /// </summary>
        public enReturnCode SetCallReturnData(int callId, byte[] data, string str)
        {
            System.Threading.Monitor.Enter(mCallHash.SyncRoot);

            if (mCallHash.ContainsKey(callId))
            {
                ((CallMapEntry)mCallHash[callId]).CallReturnData = data;
                ((CallMapEntry)mCallHash[callId]).CallReturnString = str;
            }
            else
            {
                System.Threading.Monitor.Exit(mCallHash.SyncRoot);
                return enReturnCode.notDefined;
            }

            System.Threading.Monitor.Exit(mCallHash.SyncRoot);

            return enReturnCode.success;
        }


        /// <summary>
        /// The lock is released before waiting so SignalCall and other operations can take it; the
        /// entry reference stays held, so the wait continues even if the entry is removed
        /// meanwhile.
        /// </summary>
        public enReturnCode WaitCall(int callId, int timeout)
        {
            LorbeDex.MU.OutputDebugString(string.Format("[API]#160 WaitCall callId= {0}", callId));
            System.Threading.Monitor.Enter(mCallHash.SyncRoot);

            if (!mCallHash.ContainsKey(callId))
            {
                System.Threading.Monitor.Exit(mCallHash.SyncRoot);
                LorbeDex.MU.OutputDebugString(string.Format("[API]#166 WaitCall  出错 enReturnCode.notDefined callId= {0}", callId));
                return enReturnCode.notDefined;
            }

            CallMapEntry call = (CallMapEntry)mCallHash[callId];
            System.Threading.Monitor.Exit(mCallHash.SyncRoot);
            LorbeDex.MU.OutputDebugString(string.Format("[API]#171 WaitCall  等待 call.WaitCallEvent(timeout) callId= {0}", callId));
            return call.WaitCallEvent(timeout);
        }


        public enReturnCode SignalCall(int callId)
        {
            System.Threading.Monitor.Enter(mCallHash.SyncRoot);

            if (!mCallHash.ContainsKey(callId))
            {
                System.Threading.Monitor.Exit(mCallHash.SyncRoot);
                return enReturnCode.notDefined;
            }

            ((CallMapEntry)mCallHash[callId]).SignalCallEvent();

            System.Threading.Monitor.Exit(mCallHash.SyncRoot);

            return enReturnCode.success;
        }


        /// <summary>
        /// Removal does not signal, so a thread already in WaitCall keeps waiting on its event
        /// until its timeout.
        /// </summary>
        public enReturnCode RemoveCall(int callId)
        {
            System.Threading.Monitor.Enter(mCallHash.SyncRoot);
            if (mCallHash.ContainsKey(callId))
            {
                mCallHash.Remove(callId);
            }
            else
            {
                System.Threading.Monitor.Exit(mCallHash.SyncRoot);
                return enReturnCode.notDefined;
            }
            System.Threading.Monitor.Exit(mCallHash.SyncRoot);

            return enReturnCode.success;
        }


        /// <summary>
        /// Only the data is set to null and the string is kept; woken waiters can then find the
        /// entry through GetCallReturnData with null data.
        /// </summary>
        public enReturnCode WakeUpAll()
        {
            System.Threading.Monitor.Enter(mCallHash.SyncRoot);

            foreach (System.Collections.DictionaryEntry item in mCallHash)
            {
                CallMapEntry call = (CallMapEntry)item.Value;
                call.CallReturnData = null;
                call.SignalCallEvent();
            }

            System.Threading.Monitor.Exit(mCallHash.SyncRoot);

            return enReturnCode.success;
        }


        public enReturnCode Clear()
        {
            System.Threading.Monitor.Enter(mCallHash.SyncRoot);
            mCallHash.Clear();
            System.Threading.Monitor.Exit(mCallHash.SyncRoot);

            return enReturnCode.success;
        }


        class CallMapEntry
        {
            LorbeDex.MateEvent mEventHandler;
            byte[] mReturnData;
            string mReturnString;
            int mCallID;
            int mCallType;

            /// <summary>
            /// Shared ID counter; the lock inside the constructor is on the type, so
            /// concurrent constructors are serialized against each other.
            /// </summary>
            static int gCallID = 1;


            /// <summary>
            /// The checked increment throws OverflowException when the counter is int.MaxValue; the
            /// entry then takes id 1 and the counter moves to 2, so ids restart from 1.
            /// </summary>
            public CallMapEntry(int callType, LorbeDex.MateEvent eventHandler)
            {
                lock (typeof(CallMapEntry))
                {
                    try
                    {
                        this.mCallID = checked(CallMapEntry.gCallID++);
                    }
                    catch
                    {
                        this.mCallID = 1;
                        CallMapEntry.gCallID = 2;
                    }
                }

                this.mCallType = callType;
                this.mEventHandler = eventHandler;
            }


            public int CallID
            {
                get
                {
                    return this.mCallID;
                }
            }


            public int CallType
            {
                get
                {
                    return this.mCallType;
                }
            }


            public byte[] CallReturnData
            {
                get
                {
                    return this.mReturnData;
                }
                set
                {
                    this.mReturnData = value;
                }
            }

            public string CallReturnString
            {
                get
                {
                    return this.mReturnString;
                }
                set
                {
                    this.mReturnString = value;
                }
            }

            /// <summary>
            /// A false result from the event's Wait is reported as timeout, and a true result as
            /// success.
            /// </summary>
            public enReturnCode WaitCallEvent(int timeout)
            {
                if (!this.mEventHandler.Wait(timeout))
                {
                    return enReturnCode.timeout;
                }
                return enReturnCode.success;
            }


            public enReturnCode SignalCallEvent()
            {
                this.mEventHandler.SetEvent();

                return enReturnCode.success;
            }
        }
    }
}
