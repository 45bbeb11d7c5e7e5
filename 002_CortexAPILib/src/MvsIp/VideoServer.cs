/*
 * Keeps a static registry of video sources and shared memory positions keyed by customer and feed
 * number. Initialize must run first because it sets the position range, and Service refuses to
 * start without it. Service then allocates every table, listens for video connections on TCP port
 * 6970 and places each accepted socket into a free RcvVideoArray slot as a running VideoReceiver.
 * OnStartStopReceivingVideo reserves or frees one memory position per feed, creates or removes the
 * customer's VideoReceiverTable row and starts or stops the matching receiver, while
 * GetMemoryPosition looks a reserved position up again. StopAllVids stops every receiver and
 * releases every position at once.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;
using System.Management;
using System.Windows.Forms;
using System.Globalization;
using LorbeDex;
using EvnoBex;
using ManagedCqueue;

namespace MvsIp
{
    public class VideoServer
    {
        public const int VIDEO_RCV_TIMEOUT = 5000;    //in ms, receiving timeout on socket 
        public const int VIDEO_AVAILABLE_TIMEOUT = 1000;  //in ms
        public const int VIDEO_AVAILABLE_WAIT = 10;  //in video frame received

        /// <summary>
        /// Memory positions are handed out from m_RangeMemoryStart up to m_RangeMemoryStart +
        /// m_RangeMemorySize - 1. For example, start 10 and size 68 gives positions 10 to 77; the
        /// position tables are sized start + size so a position indexes them directly, and entries
        /// below the start stay unused.
        /// </summary>
        private static int m_RangeMemoryStart = 0; // initialize in Initialize
        private static int m_RangeMemorySize = 68; //how many supported client before restart with larger value, at this time max = 64 in ideal world
        private static bool m_initialized = false;
        public static int MaxServerIndexUsed = -1;
        public static CMqueue m_MvsQueue = null;

        public static bool[] MemQueueCreated = null; // [RangeMemoryStart + RangeMemorySize];
        public static IVideoReceiver[] RcvVideoArray = null;		//video source array
        public static VideoReceiverTable[] VideoReceiverArray = null;		/*MVS-iP also the QD can receive cameras from several video sources.
                                            * therefore the memory is free only if all cameras from this source were stoped.
                                            * this table contain a raw per video source     */
        public static bool[] MemoryPositionTable = null;
        /// <summary>
        /// Holds the "customer:feed" string of each reserved position's owner, which
        /// GetMemoryPosition compares before it trusts a stored position.
        /// </summary>
        public static string[] MemoryPositionDebugTable = null;
        private static TcpListener TcpSock = null;

        //****************************************

        // to be called before calling Service and OnStartStopReceivingVideo e.g. by CortexAPI.

        //****************************************
        internal static void Initialize(int memoryStart, int memoryRange)
        {
            // Service checks m_initialized and returns at once without it, so this call must come
            // before Service and before any start or stop request.
            m_RangeMemoryStart = memoryStart;
            m_RangeMemorySize = memoryRange;
            m_initialized = true;
        }

        //*******************************
        //	Handling Video Server
        //*******************************

        private static int GetFreeClientIndex(string IP)
        {
            char[] cArray = new char[1] { ':' };

            // First pass drops receivers whose IsAlive is false so their slots can be reused; an
            // exception on one entry is logged and the scan goes on.
            for (int i = 0; i < RcvVideoArray.Length; i++)
            {
                try
                {
                    if (RcvVideoArray[i] != null)
                    {
                        if (RcvVideoArray[i].IsAlive == false)
                        {
                            RcvVideoArray[i] = null;
                            LorbeDex.MU.DebugOut("GetFreeClientIndex RcvVideoArray[i].client == null ");
                        }
                    }

                }
                catch (Exception x)
                {
                    LorbeDex.MU.DebugOut("GetFreeClientIndex Exception " + x.Message + " at " + x.StackTrace, x);
                }
            }

            // Second pass returns the lowest empty slot, or -1 when every slot still holds a live
            // receiver.
            for (int i = 0; i < RcvVideoArray.Length; i++)
            {
                if (RcvVideoArray[i] == null)
                {
                    return i;
                }
            }
            return -1;

        }

        public static void FreeViewerPort()
        {
            // Stops the listener that Service created, which also ends the Pending polling it
            // depends on.
            TcpSock.Stop();
        }

        public static void Service()
        {
            if (m_initialized == false)
            {
                LorbeDex.MU.OutputDebugString("CortexAPI: Video server is not initialized. Please call Initialize method.");
                System.Diagnostics.Debug.Assert(false, "CortexAPI: Video server is not initialized. Please call Initialize method.");
                return;
            }
            // Every call allocates fresh tables and discards the old ones. The position tables get
            // start + size entries and the receiver arrays get size entries, one per possible
            // source.
            m_MvsQueue = new CMqueue();
            MemQueueCreated = new bool[m_RangeMemoryStart + m_RangeMemorySize];
            MemoryPositionTable = new bool[m_RangeMemoryStart + m_RangeMemorySize];
            MemoryPositionDebugTable = new string[m_RangeMemoryStart + m_RangeMemorySize];
            RcvVideoArray = new IVideoReceiver[m_RangeMemorySize];
            VideoReceiverArray = new VideoReceiverTable[m_RangeMemorySize];
            int end = m_RangeMemoryStart + m_RangeMemorySize;
            for (int i = m_RangeMemoryStart; i < end; i++)
            {
                MemoryPositionTable[i] = false;
            }

            int TcpPort;
            string myHostName;
            IPHostEntry myIPHost;
            IPAddress[] IPAddresses;

            TcpPort = 6970;

            myHostName = null;
            myHostName = Dns.GetHostName();
            myIPHost = Dns.GetHostEntry(myHostName);
            IPAddresses = myIPHost.AddressList;
            IPAddress activeIPaddress;
            // The first local IPv4 address only has to exist and parse; the listener itself binds
            // IPAddress.Any.
            string iPv4 = MU.GetFirstInCollection<string>(MU.GetMyIPV4s());
            if (string.IsNullOrEmpty(iPv4))
            {
                MU.OutputDebugString("Video server cannot start. No valid IPAddress found");
                return;
            }
            if (!IPAddress.TryParse(iPv4, out activeIPaddress))
            {
                MU.OutputDebugString(string.Format(CultureInfo.InvariantCulture, "Video server cannot start. Cannot convert '{0}' to valid IPAddress", iPv4));
                return;
            }
            try
            {
                // Address reuse is enabled before Start so the port can be bound even when another
                // socket already uses it.
                TcpSock = new TcpListener(IPAddress.Any, TcpPort);
                TcpSock.Server.ExclusiveAddressUse = false;
                TcpSock.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                TcpSock.Start();
            }
            catch (SocketException e)
            {
                // 10048 is the Winsock "address already in use" code. That case is logged and
                // Service returns without a listener; any other socket error is rethrown to the
                // caller.
                if (e.ErrorCode == 10048)
                {
                    MU.OutputDebugString("Video server received exception. It might be ok if RM standalone and viewer exist simultaneously", e);
                    return;
                }
                throw;
            }


            char[] cArray = new char[1] { ':' };
            // Pending is polled instead of blocking in AcceptSocket, so GotReset is checked at
            // least every 500 ms.
            while (!CortexAPILib.CortexAPI.GotReset)
            {

                if (TcpSock == null)
                {
                    Debug.Assert(true);

                    MU.OutputDebugString("Null TCPSock");
                    return;
                }
                if (TcpSock.Pending())
                {
                    Socket clientConnection = TcpSock.AcceptSocket();
                    MU.DebugOut("Connected!");
                    MU.OutputDebugString("CortexAPI - Video server :: Connected!");

                    string[] endPointParts = (clientConnection.RemoteEndPoint.ToString()).Split(cArray, 2);
                    string strIP = endPointParts[0];
                    int indexVideo = GetFreeClientIndex(strIP);
                    // With no free slot, the connection is shut down and closed at once and never
                    // gets a receiver.
                    if (indexVideo == -1)
                    {
                        try
                        {
                            clientConnection.Shutdown(SocketShutdown.Both);
                            clientConnection.Close();
                            MU.OutputDebugString("CortexAPI - VideoServer found no free entry in RcvVideoArray");
                        }
                        catch (Exception e)
                        {
                            MU.OutputDebugString("CortexAPI - VideoServer Exception closing socket - " + e.Message, e);
                        }
                    }
                    else
                    {
                        // The receiver takes its slot index and the socket. InitThread runs before
                        // RestartVideo is set to VIDEO_AVAILABLE_WAIT (10), and StartThread runs
                        // last.
                        RcvVideoArray[indexVideo] = new VideoReceiver(indexVideo, ref clientConnection);

                        RcvVideoArray[indexVideo].InitThread(0);
                        RcvVideoArray[indexVideo].RestartVideo = VIDEO_AVAILABLE_WAIT;
                        RcvVideoArray[indexVideo].StartThread(0);


                    }
                }
                else
                    try { Thread.Sleep(500); } catch (ThreadInterruptedException) { return; } // CrtxApiStop interrupts this thread to end it

            }


        }

        /// <summary>
        /// Returns the position reserved for a customer's 1-based feed. For example, customer 7
        /// feed 2 reads iMemoryPosition[1]; if that is 12 and MemoryPositionDebugTable[12] is
        /// "7:2", it returns 12. A mismatched owner string or a stored -1 returns -1.
        /// </summary>
        public static int GetMemoryPosition(int customerNumber, int feednumber)
        {

            for (int i = 0; i < VideoReceiverArray.Length; i++)
            {
                if (VideoReceiverArray[i] != null)
                {
                    if (VideoReceiverArray[i].CustomerNumber == customerNumber)
                    {
                        // The bound check admits 1 to the length, matching the 1-based feed
                        // number. Any other feed fails the check and falls through to the first
                        // slot the customer holds.
                        if (feednumber >= 1 && feednumber <= VideoReceiverArray[i].iMemoryPosition.Length)
                        {
                            int pos = VideoReceiverArray[i].iMemoryPosition[feednumber - 1];
                            if (pos == -1)
                                return -1;

							if (MemoryPositionDebugTable[pos] != customerNumber.ToString() + ":" + feednumber.ToString())
							{
								MU.OutputDebugString("CortexAPI MVSIP GetMemoryPosition- mem position " + i.ToString() + "works both with " + MemoryPositionDebugTable[pos] + " and " + customerNumber.ToString() + ":" + feednumber.ToString());
								return -1;
							}
							return (VideoReceiverArray[i].iMemoryPosition[feednumber - 1]);
                        }
                        else
                        {
                            MU.OutputDebugString("CortexAPI MVSIP GetMemoryPosition - " + customerNumber.ToString() + ":" + feednumber.ToString() + " MemoryPosition.Length = " + VideoReceiverArray[i].iMemoryPosition.Length.ToString());
                            for (int j = 0; j < VideoReceiverArray[i].iMemoryPosition.Length; j++)
                            {
                                if (VideoReceiverArray[i].iMemoryPosition[j] >= 0)
                                {
                                    return (VideoReceiverArray[i].iMemoryPosition[j]);
                                }
                            }
                        }
                    }
                }
            }
            // Reached when no table row belongs to the customer, or when the out-of-range fallback
            // finds no reserved slot.
            return -1;
        }

        /// <summary>
        ///  search the receiver index by customer number.
        /// </summary>
        /// <param name="customerNumber"></param>
        /// <returns> the receiver index, -1 otherwise</returns>

        private static int GetRcvVideoIndex(int customerNumber)
        {
            // Returns the row that already belongs to the customer, or else the first empty row
            // seen. For example, with rows [null, customer 5, null], customer 5 gives 1 and
            // customer 9 gives 0. The result is -1 only when every row is held by another
            // customer.
            int indexRcv = -1;
            checked
            {
                for (int i = 0; i < VideoReceiverArray.Length; i++)
                {
                    if (VideoReceiverArray[i] != null)
                    {

                        if (VideoReceiverArray[i].CustomerNumber == customerNumber)
                        {
                            indexRcv = i;
                            break;
                        }
                    }
                    else if (indexRcv == -1)// correct a bug that was when array was empty and i wasn't 0 and you get 2
                        indexRcv = i;


                }
            }
            return indexRcv;
        }



		/// <summary>
		/// On start, returns the feed's memory position, or a negative index when no table row is
		/// free. On stop, and after any caught exception, it returns 0.
		/// </summary>
		static public int OnStartStopReceivingVideo(int customerNumber, int feedNumber, bool bStart, 
			int width, int height, bool IsRTSPEnabled, string ipAddress, string rtspUrlFeed)
        {
			string s = "CortexAPI MVSIP - OnStartStopReceivingVideo customerNumber = " +
                customerNumber.ToString() + "  feednumber = " + feedNumber.ToString() +
                    " Start = " + bStart.ToString();
            MU.OutputDebugString(s);

            try
            {
                int indexRcv = GetRcvVideoIndex(customerNumber);
                // Reached when all rows of VideoReceiverArray belong to other customers.
                if (indexRcv < 0)
                {
                    //startVideo end with error;
                    return indexRcv;
                }
                //creating new video source
                if (bStart == true)
                {
					try
                    {
                        // The customer's first feed creates its row, and later feeds of the same
                        // customer reuse it.
                        if (VideoReceiverArray[indexRcv] == null)//new customer
                        {
                            VideoReceiverArray[indexRcv] = new VideoReceiverTable();
                            VideoReceiverArray[indexRcv].CustomerNumber = customerNumber;
                        }
						
						//Memory Position always enter, it might be the first feed in second source
						if (VideoReceiverArray[indexRcv].iMemoryPosition[feedNumber - 1] == -1)
                        {
							// First fit: the lowest free position in the range is taken and tagged
							// with its owner. If the range is full, iMemoryPosition stays -1 and
							// that value is returned below.
							for (int i = m_RangeMemoryStart; i < m_RangeMemoryStart + m_RangeMemorySize; i++)
                            {
                                if (MemoryPositionTable[i] == false)
                                {

                                    MemoryPositionTable[i] = true;
									MemoryPositionDebugTable[i] = customerNumber.ToString() + ":" + feedNumber.ToString();
                                    VideoReceiverArray[indexRcv].iMemoryPosition[feedNumber - 1] = i;

                                    break;
                                }


                            }
                        }

						// An existing receiver for the customer, whether a TCP connection or an
						// earlier RTSP source, only gets the new feed initialised. Otherwise, with
						// RTSP enabled, a source goes into the first empty RcvVideoArray slot.
						// Without either, only the position is reserved.
						IVideoReceiver rvr = FindReceiver(customerNumber);
						if (rvr != null)
						{
							rvr.InitFeed(feedNumber, width, height);
						}
						else if (IsRTSPEnabled)
						{
							for (int i = 0; i < RcvVideoArray.Length; i++)
							{
								if (RcvVideoArray[i] == null)
								{
									RTSPSource rtsp_source;
									// Without a per-feed URL the source is addressed by the
									// customer's IP; with one, a single-feed source is built from
									// that URL.
									if (string.IsNullOrEmpty(rtspUrlFeed))
									{
										rtsp_source = new RTSPSource(customerNumber);
										rtsp_source.SourceIP = ipAddress;
									}
									else
									{
										rtsp_source = new RTSPSourceSingleFeed(customerNumber, rtspUrlFeed);
									}

									RcvVideoArray[i] = rtsp_source;
									rtsp_source.InitFeed(feedNumber, width, height);
									break;
								}
							}
						}
                        int MemoryPosition = VideoReceiverArray[indexRcv].iMemoryPosition[feedNumber - 1];

                        MU.OutputDebugString("CortexAPI MVSIP - Returning position " + MemoryPosition.ToString() +
                                 " For Customer number " + customerNumber.ToString() + " Feed number " +
                                 feedNumber.ToString() + " \n");
                        return MemoryPosition;
                    }
                    catch (Exception e)
                    {
                        // The exception is only logged, so control falls through to the final
                        // return 0 rather than a position.
                        MU.OutputDebugString("CortexAPI MVSIP - Exception in prepare " + e.Message, e);
                    }
                }

                else//stoping source
                {
                    // Stopping a customer that has no table row is reported as success.
                    if (VideoReceiverArray[indexRcv] == null)
                        return 0;
                    int MemoryPosition = VideoReceiverArray[indexRcv].iMemoryPosition[feedNumber - 1];
                    // The range check keeps a stored -1 or a foreign value from indexing the
                    // position tables.
                    if (MemoryPosition >= m_RangeMemoryStart && MemoryPosition < m_RangeMemoryStart + m_RangeMemorySize)
                    {
                        MemoryPositionTable[MemoryPosition] = false; //free it
						MemoryPositionDebugTable[MemoryPosition] = "";
                    }
                    VideoReceiverArray[indexRcv].iMemoryPosition[feedNumber - 1] = -1;


                    // The row, and the customer's receiver, stay alive while any other feed of the
                    // customer still holds a position.
                    bool keepVideoReceiver = false;
                    for (int i = 0; i < VideoReceiverArray[indexRcv].iMemoryPosition.Length; i++)
                    {
                        if (VideoReceiverArray[indexRcv].iMemoryPosition[i] != -1)
                        {//still have a feed, can't free the memory and source
                            keepVideoReceiver = true;
                            break;
                        }
                    }
                    if (!keepVideoReceiver)
                    {
                        VideoReceiverArray[indexRcv] = null;
                    }

					// Each receiver of the customer gets StopThread for this feed when its last
					// feed is gone or when RTSP is enabled. Only when the last feed is gone is it
					// also removed and disposed.
					for (int i = 0; i < RcvVideoArray.Length; i++)
					{
						if (RcvVideoArray[i] != null && RcvVideoArray[i].CustomerNumber == customerNumber)
						{
							if (!keepVideoReceiver || IsRTSPEnabled)
							{
								RcvVideoArray[i].StopThread(feedNumber);
							}

							if (!keepVideoReceiver)
							{
								// The slot is cleared before Dispose runs, so lookups in
								// RcvVideoArray no longer see the disposed receiver.
								IDisposable disp = RcvVideoArray[i] as IDisposable;
								RcvVideoArray[i] = null;
								if (disp != null)
								{
									disp.Dispose();
								}
							}

						}
					}

                    return 0; //OK
                }

            }
            catch (Exception e)
            {
                MU.DebugOut("CortxAPI MVSIP OnStartStopReceivingVideo exception "  + e.Message , e);
            }

            return 0;

        }

		/// <summary>
		/// Returns the first receiver whose customer number matches, or null when none does.
		/// </summary>
		private static IVideoReceiver FindReceiver(int customerNumber)
		{
			IVideoReceiver found_item = null;
			for (int i = 0; i < RcvVideoArray.Length; i++)
			{
				if (RcvVideoArray[i] != null && RcvVideoArray[i].CustomerNumber == customerNumber)
				{
					found_item = RcvVideoArray[i];
					break;
				}
			}

			return found_item;
		}

        /// <summary>
        /// Each array is skipped while still null, so this can run even if Service never allocated
        /// them. Rows of VideoReceiverArray are kept, but all their feed positions are set to -1.
        /// </summary>
        internal static void StopAllVids()
        {
            try
            {
                if (RcvVideoArray != null)
                {
                    for (int i = 0; i < RcvVideoArray.Length; i++)
                    {
                        if (RcvVideoArray[i] != null)
                        {
                            RcvVideoArray[i].StopAll();
                            RcvVideoArray[i] = null;
                        }
                    }
                }
                if (VideoReceiverArray != null)
                {
                    for (int i = 0; i < VideoReceiverArray.Length; i++)
                    {
                        if (VideoReceiverArray[i] == null)
                            continue;
                        for (int y = 0; y < VideoReceiverArray[i].iMemoryPosition.Length; y++)
                        {
                            VideoReceiverArray[i].iMemoryPosition[y] = -1;
                        }
                    }
                }
                // Service allocates MemoryPositionDebugTable together with MemoryPositionTable, so
                // both are cleared in the same loop.
                if (MemoryPositionTable != null)
                {
                    for (int i = 0; i < MemoryPositionTable.Length; i++)
                    {
                        MemoryPositionTable[i] = false;
						MemoryPositionDebugTable[i] = "";
					}
                }

            }
            catch (Exception e)
            {
                MU.DebugOut("CortxAPI MVSIP StopAllVids " + e.Message, e);
            }
        }

    }
}
