using System;
using System.Net.Sockets;
using System.Threading;
using System.Security.Cryptography;
using System.Collections;
using System.Xml;

using LorbeDex;
using EvnoBex;
using EdgeDeviceConnection;

namespace MessageQueue
{
	// This class encapsulates a message queue using C#'s internal Queue mMsgQ
	public class TCPMessage
	{
		private byte[] mBuff;
		private int mType;
		private int mMsgID;
		private XmlDocument mXmlDoc;
		
		public TCPMessage()
		{
			mType = 0;
		}

		public TCPMessage(int type, int msgID, byte[] binaryBuff, XmlDocument xmlDoc)
		{
			mType = type;
			mMsgID = msgID;
			mBuff = binaryBuff;
			mXmlDoc = xmlDoc;
		}

		public byte[] Buff
		{
			get { return mBuff; }
		}
		public int Type
		{
			get { return mType; }
		}
		public int MsgID
		{
			get { return mMsgID; }
		}
		public XmlDocument XmlDoc
		{
			get { return mXmlDoc; }
		}
	}
	/// <summary>
	/// Thread-safe FIFO of TCPMessage. Consumers wait on the queue's SyncRoot until Enqueue sends a
	/// pulse.
	/// </summary>
	public class CMessageQ : IEnqueuable<TCPMessage>
	{
		bool mEmpty;
		Queue mMsgQ;

		public CMessageQ()
		{
			mMsgQ = new Queue();
			mEmpty = true;
		}

		public void Clear()
		{
			lock (mMsgQ.SyncRoot)
			{
				// Clear the entire queue
				mMsgQ.Clear();
				mEmpty = true;
			}
		}

		public bool IsEmpty()
		{
			return mEmpty;
		}


		// Add a message to the queue
		public void Enqueue(TCPMessage tcpMessage)
		{
			lock (mMsgQ.SyncRoot)
			{
				mMsgQ.Enqueue(tcpMessage);
				LorbeDex.MU.OutputDebugString("#84 Enqueue 加入Queue队列msgID=" + tcpMessage.MsgID);
				mEmpty = false;

				// Signal any thread waiting for messages
				Monitor.Pulse(mMsgQ.SyncRoot);
			}
		}

		// Get one message from the queue (may be empty)
		private void GetMessage(out int type, out int sessionID, out byte[] buff, out XmlDocument xmlDoc)
		{
			TCPMessage tcpMessage = null;
			try
			{
				tcpMessage = (TCPMessage)mMsgQ.Dequeue();
				LorbeDex.MU.OutputDebugString("#96 Dequeue 移除返回Queue队列msgID=" + tcpMessage.MsgID);
			}
			catch (Exception)
			{
				tcpMessage = new TCPMessage();
			}
			buff = tcpMessage.Buff;
			xmlDoc = tcpMessage.XmlDoc;
			type = tcpMessage.Type;
			sessionID = tcpMessage.MsgID;
			mEmpty = (mMsgQ.Count == 0);
		}

		// Remove a message from the queue (possibly waits a long period of time, until a message has been received
		public enum eReturnCodes
		{
			Success,
			Empty,
			Timeout,
			failed,
		} ;

		public eReturnCodes DequeueMessage(out int type, out int sessionID, out byte[] buff, out XmlDocument xmlDoc)
		{
			return DequeueMessage(out type, out sessionID, out buff, out xmlDoc, 0);
		}

		/// <summary>
		/// A timeout of 0 returns Empty at once if nothing is queued. A wake-up that finds the
		/// queue empty still returns Success, with a type 0 message.
		/// </summary>
		public eReturnCodes DequeueMessage(out int type, out int sessionID, out byte[] buff, out XmlDocument xmlDoc, int timeout)
		{
			type = -1;
			sessionID = -1; // Do really bad things in case we're wrong
			buff = null;
			xmlDoc = null;

			lock (mMsgQ.SyncRoot)
			{
				if (IsEmpty())
				{
					// If the queue is empty, wait until signaled there's an available message, unless it timeouts
					if (Monitor.Wait(mMsgQ.SyncRoot, timeout))
					{
						GetMessage(out type, out sessionID, out buff, out xmlDoc);
					}
					else
					{
						// Not continue cycling, just stop now
						return eReturnCodes.Empty;
					}
				}
				else
				{
					// Assumes it has the lock and a message is ready to take from the queue
					GetMessage(out type, out sessionID, out buff, out xmlDoc);
				}
			}
			return eReturnCodes.Success;
		}
	}
}
