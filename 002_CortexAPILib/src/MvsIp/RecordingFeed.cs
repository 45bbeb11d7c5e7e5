using System;
using System.Collections.Generic;
using System.Text;
using LorbeDex;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using System.Collections;

namespace MvsIp
{
	/// <summary>
	/// Singleton that records one customer:feed to a file with a header, plus a ".Raw" copy holding
	/// only the frame bytes. Frames are queued by the caller and written on a separate thread.
	/// </summary>
	public class RecordingFeed
	{//QD ViewerRecording 
		private const string JPBMAGICSTRING = "JPB FILE Ver 1.2";
		private static int recTimeMinutes = 240;

		private bool inProggress = false;
		private bool firstFrame = false;
		private int frameCount = 0;
		private DateTime recStartedAt;

		private string fileName = string.Empty;
		private FileStream fs = null;
		private FileStream fsRaw = null;
		private BinaryWriter bw = null;
		private Thread th = null;
		private Queue q = null;
		private int customerID = -1;
		private int feedID = -1;
		private int frameWidth = 0;
		private int frameHeight = 0;

		private int timeLimitBetweenFrames;
		private string driveName = string.Empty;

		private struct BuffData
		{
			internal byte[] buff;
			internal int lenght;
			internal int offset;
			internal BuffData(byte[] b, int offset, int len)
			{
				this.buff = b;
				this.lenght = len;
				this.offset = offset;
			}
		}

		private const int CORRUPT_FRAME_LIMIT = 10;
		private static RecordingFeed rec = new RecordingFeed();
		static RecordingFeed()
		{
			rec.q = new Queue();
			// 30 s: the writer thread ends the recording when no frame arrives within this time.
			rec.timeLimitBetweenFrames = 3000 * 10;
			object val;
			bool read = false;
			// The registry value replaces the 240-minute default only when it parses as an
			// integer.
			if (LorbeDex.MU.GetValueFromMateRegistery("ViewerRecordingLimit", out val))
			{
				int tmp;
				if (int.TryParse(val.ToString(), out tmp))
				{
					recTimeMinutes = tmp;
					read = true;
				}
			}

			if (!read)
				Trace.WriteLine("CV Recording - recording time limit registry key read error");
		}

		public static RecordingFeed Instance
		{
			get
			{
				return rec;
			}
		}

		public bool InProggress
		{
			get
			{
				return inProggress;
			}
		}

		public DialogResult FileDialog()
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.AddExtension = true;
			dlg.CheckFileExists = false;
			dlg.CheckPathExists = true;
			dlg.Multiselect = false;
			dlg.RestoreDirectory = true;
			dlg.Title = EvnoBex.Cortex.SelectFolderEnterFileNameRecording;
			DialogResult res;
			if ((res = dlg.ShowDialog()) == DialogResult.OK)
			{
				this.fileName = dlg.FileName;
				// The first three characters are taken as a drive root, e.g. "C:\". For a path
				// that is not a drive root the disk-space check is skipped.
				driveName = fileName.Substring(0, 3);
				if (!Directory.Exists(driveName))
					driveName = string.Empty;
			}

			return res;
		}

		/// <summary>
		/// Only arms the recording. The files are created when the first matching frame arrives,
		/// because the frame size and the codec extension come from that frame.
		/// </summary>
		public bool PrepareForRecording(int customerID, int feedID)
		{
			if (this.inProggress)
				return false;

			// The writer of the last recording may still be ending after its stop; its cleanup
			// resets the state set here, so it is let finish first.
			if (th != null && th.IsAlive)
				th.Join();
			this.inProggress = true;
			this.firstFrame = true;
			this.customerID = customerID;
			this.feedID = feedID;
			return true;
		}

		public void Stop()
		{
			this.customerID = this.feedID = -1;
			this.inProggress = false;
			// A BuffData with null buffer and -1 offset and length is the stop marker that run
			// checks for. Stop also clears the IDs, so no further frames get queued.
			BuffData bd = new BuffData(null, -1, -1);
			lock (q.SyncRoot)
			{
				q.Enqueue(bd);
				Monitor.Pulse(q.SyncRoot);
			}
		}

		public bool MatchID(int customerID, int feedID)
		{
			if (this.customerID == customerID && this.feedID == feedID)
				return true;
			return false;
		}

		private void Start()
		{
			this.inProggress = true;
			if (th != null && th.IsAlive)
				th.Interrupt();

			q.Clear();
			frameCount = 0;
			recStartedAt = DateTime.Now;
			fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);
			fsRaw = new FileStream(fileName + ".Raw", FileMode.Create, FileAccess.Write);
			bw = new BinaryWriter(fs);
			writeFileHeader();
			th = new Thread(new ThreadStart(run));
			th.Name = "Viewer Recording";
			Trace.WriteLine(string.Format("CV Recording - start recording, time limit {0} minutes", recTimeMinutes));
			th.Start();
		}

		public void AddFrame(int customerID, int feedID, byte[] buff,int offset, int lenght, int rows, int cols, bool mpge4)
		{
			if (!this.InProggress || customerID != this.customerID || feedID != this.feedID)
				return;

			if (firstFrame)
			{
				frameHeight = rows;
				frameWidth = cols;
				// The extension is added to the chosen name, e.g. "cam" becomes "cam.mm4" or
				// "cam.AVC".
				if (mpge4)
					fileName += ".mm4";
				else
					fileName += ".AVC";
				Start();
				firstFrame = false;
			}
			lock (q.SyncRoot)
			{
				q.Enqueue(new BuffData(buff,offset, lenght));
				Monitor.Pulse(q.SyncRoot);
			}
		}

		private bool hasDiskSpace()
		{
			if (driveName != string.Empty && Directory.Exists(driveName))
			{
				DriveInfo di = new DriveInfo(driveName);
				if (di.AvailableFreeSpace < 500000) //less then 500KB free
					return false;
			}

			return true;
		}

		private void run()
		{
			BuffData item;
			bool firstFrame = true;
			try
			{
				while (this.inProggress)
				{
					lock (q.SyncRoot)
					{
						if (q.Count == 0)
						{
							// Checking the count before waiting means that a pulse sent before
							// this thread took the lock is not lost.
							if (!Monitor.Wait(q.SyncRoot, this.timeLimitBetweenFrames))
							{
								Debug.WriteLine(string.Format("CV Recording - waiting for frame timed out"));
								break;
							}
						}
						item = (BuffData)q.Dequeue();
					}

                    if (item.buff == null && item.lenght == -1 && item.offset == -1) //STOP
						break;

					if (firstFrame)
					{
						writeFirstFrame(item.buff, item.offset, item.lenght);
						firstFrame = false;
					}
					writeFrame(item.buff, item.offset, item.lenght);

					frameCount++;
					// The time limit and the disk space are checked every 1000 frames, not on
					// every frame.
					if (frameCount % 1000 == 0)
					{
						TimeSpan span = DateTime.Now.Subtract(recStartedAt);
						if (span.TotalMinutes > recTimeMinutes)
						{
							Trace.WriteLine(string.Format("CV Recording - ended by time limit"));
							break;
						}
						if (!hasDiskSpace())
						{
							Trace.WriteLine(string.Format("CV Recording - ended, Low disk space"));
							break;
						}
					}
				}
			}
			catch (ThreadAbortException)
			{
				Trace.WriteLine(string.Format("CV Recording - ended by user"));
			}
			finally
			{
				this.inProggress = false;
				this.customerID = -1;
				this.feedID = -1;
				if (fs != null)
				{
					fs.Close();
					fsRaw.Close();
				}
			}
		}

		private void writeFileHeader()
		{
			checked
			{
				// 4 + 17 + 8 + 16 = 45, every byte written here: the first frame starts there.
				int len = 4 /*header len*/ + JPBMAGICSTRING.Length + 1 /*JPBMAGICSTRING and its end*/ + 8 /*height + width*/ + 16 /* for 4 more 32bits ints (headerSizeOrg,version,frameTime,flags) */;
				bw.Write(len);
				byte[] b = System.Text.Encoding.ASCII.GetBytes(JPBMAGICSTRING);
				bw.Write(b, 0, b.Length);
				bw.Write((byte)0); // end of string
				// Height is written before width. The trailing comments on these two lines have
				// the labels swapped.
				bw.Write(frameHeight);  //frame original width
				bw.Write(frameWidth);  //frame original height
				bw.Write(0);	//header Version
				bw.Write(0);  //file Version
				bw.Write(0);  //Timestamp
				bw.Write(0);  //Flags
							  // this is the open file process, the data needed in this function .proc open_file (id mname, res rbuf) returns (ret_code retc)
							  //recordingtype = type of data: mpeg2/mpeg4/Still/other
							  //HeaderSizeDuringOpen,          is dataOffset
							  //FileVersionDuringOpen &
							  //HeaderVersionDuringOpen
			}
		}
		private int getTotalSecsFrom1970()
		{
			DateTime jan_1_1970 = new DateTime(1970, 01, 01);
			TimeSpan span = DateTime.UtcNow.Subtract(jan_1_1970);
			return checked((int)span.TotalSeconds);
		}
		private void writeFrame(byte[] buff, int offset, int lenght)
		{
			checked
			{
				// 46 is the number of bytes written before the payload: 4+4+4+8+2+8+8+8.
				bw.Write(lenght + 46);   //Frame Size
				bw.Write(lenght);	//Frame
				int x = getTotalSecsFrom1970();
				bw.Write(x);  // Frame Time
				bw.Write(new byte[8], 0, 8);// Frame id
				bw.Write((short)0);			//typeExp control or still
				bw.Write((long)0);			//Frame System  Missing -1 and 176640512 so i have no Idea what its the default value
				bw.Write((long)0);
				layoutWrite();
				bw.Write(buff, offset, lenght);
				fsRaw.Write(buff, offset, lenght);
			}
		}

		private void writeFirstFrame(byte[] buff, int offset, int lenght)
		{
			checked
			{
				// 126 is 46 plus 80 extra bytes: a 64-byte name field and four ints.
				bw.Write(lenght + 126);   //Frame Size
				bw.Write(lenght);	//Frame
				int x = getTotalSecsFrom1970();
				bw.Write(x);  // Frame Time
				bw.Write(new byte[8], 0, 8);// Frame id
				bw.Write((short)1);			//typeExp control or still
				bw.Write((long)0);			//Frame System  Missing -1 and 176640512 so i have no Idea what its the default value
				bw.Write((long)0);

				byte[] b = System.Text.Encoding.ASCII.GetBytes("Viewer Recording");
				bw.Write(b, 0, b.Length);
				// The name is zero-padded to a fixed 64 bytes, so it must stay shorter than 64
				// ASCII characters.
				bw.Write(new byte[64 - b.Length], 0, 64 - b.Length);
				bw.Write((int)0);  //frame width
				bw.Write((int)1);  //frame height
				bw.Write((int)0);//Log Answers   this field MUST not be 0 on the first frame etc.....
				bw.Write((int)0);// reg audio   
				layoutWrite();
				bw.Write(buff, offset, lenght);

			}
		}

		private void layoutWrite()
		{
			bw.Write((int)0);
			bw.Write((int)0);
		}
	}


}
