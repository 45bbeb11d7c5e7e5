/*
 * Describes one MSF definition file and finds such files on disk. Scans read a working-directory
 * tree laid out as Msf\customer\feed\ with optional numeric preset subfolders, parse each *.msf
 * file through FromMsfFile, and return MsfInfo objects. Files directly in the feed folder get
 * preset -1, and files in a preset folder get that folder's number. Files that read but fail to
 * parse are deleted, while files that cannot be read are logged and kept. Equality and hashing use
 * the hex name, ID and preset, never the feed number or active flag. MSFInfoExtended is an
 * immutable record keyed by scanner, feed, category, name and, conditionally, preset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using LorbeDex;
using CortexAPILib;

namespace CortexAPILib.CrtxApiTypes
{
    public class MsfInfo
    {
        /// <summary>
        /// Set from MU.FromHexStr applied to msfHexName; when built by the public constructor it is
        /// also the last segment of Path.
        /// </summary>
        private string name;

        private string msfId = string.Empty;
        private string msfHexName = string.Empty;
        /// <summary>
        /// -1 until set; FromMsfNode takes it from its argument and FromMsfFile from the file's
        /// FeedNumber element.
        /// </summary>
        private int feedNumber = -1;
        private string msfPath = string.Empty;
        /// <summary>
        /// -1 marks a file read from the feed folder itself; 0 or more is a preset folder number
        /// and makes Category MultiPreset.
        /// </summary>
        private int presetNum = -1;

        private bool isActive = false;

        /// <summary>
        /// Used only by FromMsfNode, which fills the fields itself, leaving msfPath empty and
        /// isActive false.
        /// </summary>
        private MsfInfo()
        {
        }
        
        // the path includes the file name
        public MsfInfo(string msfId, string msfHexName, int feedNum, int presetNum, bool isActive)
        {
            this.isActive = isActive;
            this.msfId = msfId;
            this.feedNumber = feedNum;
            this.presetNum = presetNum;
            this.msfHexName = msfHexName;
            // Name is computed from msfHexName here, and Path below is built from that result, not
            // from the hex text.
            this.name = MU.FromHexStr(msfHexName, MU.EncodingType.UNICODE); 


			//if no preset, put the "legacy" directory structure of feedNum\msfName, otherwiase,
			//feedNunber\preset\msfName
			if (presetNum == -1)
			{
				// Example: feedNum 3, preset -1 and name A give \3\A; with preset 2 the result is
				// \3\2\A.
				msfPath = string.Format("\\{0}\\{1}", feedNum, name);
			}
			else
			{
				msfPath = string.Format("\\{0}\\{1}\\{2}", feedNum, presetNum, name);
			}

        }

        /// <summary>
        /// Reads the Preset, MsfID and MSFName children of nodeMsf. A missing child gives a null
        /// node and an exception, and a non-integer Preset fails in int.Parse. Any exception is
        /// logged and null is returned, so callers must check for null. The feed number comes from
        /// feedNum, not from the XML.
        /// </summary>
        public static MsfInfo FromMsfNode(int feedNum, System.Xml.XmlNode nodeMsf, ILogger logger)
        {
            MsfInfo msf = new MsfInfo();
            try
            {
                msf.feedNumber = feedNum;
                XmlNode node;

                node = nodeMsf.SelectSingleNode("Preset");
                msf.presetNum = int.Parse(node.InnerText);

                node = nodeMsf.SelectSingleNode("MsfID");
                msf.msfId = node.InnerText;

                node = nodeMsf.SelectSingleNode("MSFName");
                msf.msfHexName = node.InnerText;

                msf.name = MU.FromHexStr(msf.msfHexName, MU.EncodingType.UNICODE);
            }
            catch (Exception e)
            {
                logger.PrintString(null,string.Format("MsfInfo.Create, failed, ex={0}", e.Message));
                msf = null;

            }
            return msf;
        }

        /// <summary>
        /// The path is formed by plain concatenation, so workingDirectory must end in a separator:
        /// "W\" with customer 5 and feed 3 gives W\Msf\5\3\. A missing folder is created and an
        /// empty list returned. Otherwise the folder's *.msf files are read with preset -1. Then
        /// each subfolder whose name parses as an integer is read with that number as the preset,
        /// and other subfolders are skipped.
        /// </summary>
        public static List<MsfInfo> FromCustomerFeed(int customerID, int feedNum, int active, string workingDirectory,
            ILogger logger)
        {
            List<MsfInfo> vlList;
            vlList = new List<MsfInfo>();

            string path = string.Format("{0}Msf\\{1}\\{2}\\", workingDirectory, customerID, feedNum);
            // make sure that the folder exists
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);

				//After conversion to multi-preset, this directory should remain empty, so we can return what we've
				//done so far. Then inside will be directories for each preset enumerated, eventually using the
				//GetDirectories()
                return vlList;
            }

			//First, we should get all the files in the top-level directory, which is the preset 0, which is the 
			//"legacy" multi-preset.
			DirectoryInfo dinfo1;
			dinfo1 = new DirectoryInfo(path);
            FileInfo[] files = dinfo1.GetFiles("*.msf", SearchOption.TopDirectoryOnly);

            foreach (FileInfo file in files)
            {
                // Any file whose upper-cased name contains CURRENT is skipped, here and in every
                // scan below.
                if (file.Name.ToUpper().IndexOf("CURRENT") > -1)
                    continue;
                // The filtered catch comes first, so parse failures such as XmlException, a bad
                // FeedNumber or a missing element count as corruption. IOException, including
                // file-not-found, and access errors fall to the second catch.
                try
                {
					vlList.Add(FromMsfFile(file.FullName, -1));  
                }
                catch (Exception e) when (!(e is IOException || e is UnauthorizedAccessException))
                {
                    // A file that reads but does not parse is deleted; a delete that fails leaves
                    // it for the next scan.
                    logger.PrintString(null,string.Format("Msf file {0} corrupt, file will be deleted, ex={1}", file.FullName, e.Message));
                    // Delete failures are swallowed only for IO and access errors; any other
                    // exception from Delete leaves this method.
                    try { file.Delete(); } catch (IOException) { } catch (UnauthorizedAccessException) { }
                }
                catch (Exception e)
                {
                    // Locked or not readable now: the file is kept.
                    logger.PrintString(null,string.Format("Msf file {0} not read, ex={1}", file.FullName, e.Message));
                }
            }

			DirectoryInfo[] dInfo;
			// Only immediate subfolders are read; a preset folder's own subfolders are not
			// searched.
			dInfo = dinfo1.GetDirectories();
            int presetNum;

			foreach(DirectoryInfo dinfoTemp in dInfo)
			{
				// Example: a folder named 2 gives preset 2, while a folder named old is skipped.
				if(!int.TryParse(dinfoTemp.Name, out presetNum))
					continue;

				files= dinfoTemp.GetFiles("*.msf", SearchOption.TopDirectoryOnly);
				foreach (FileInfo file in files)
				{
					if (file.Name.ToUpper().IndexOf("CURRENT") > -1)
						continue;
					try
					{
						vlList.Add(FromMsfFile(file.FullName,presetNum));
					}
					catch (Exception e) when (!(e is IOException || e is UnauthorizedAccessException))
					{
						logger.PrintString(null,string.Format("Msf file {0} corrupt, file will be deleted, ex={1}", file.FullName, e.Message));
						try { file.Delete(); } catch (IOException) { } catch (UnauthorizedAccessException) { }
					}
					catch (Exception e)
					{
						logger.PrintString(null,string.Format("Msf file {0} not read, ex={1}", file.FullName, e.Message));
					}
				}
			}

            return vlList;
        }

        /// <summary>
        /// Walks every integer-named feed folder under Msf\customer\ and reads each one the same
        /// way FromCustomerFeed does, but logs through MU.OutputDebugString instead of an ILogger.
        /// A missing customer folder is created and an empty list returned. A file in folder 4
        /// whose content names feed 7 is reported as feed 7.
        /// </summary>
        public static List<MsfInfo> FromCustomer(int customerID, int active, string workingDirectory)
        {
            List<MsfInfo> vlList;
            vlList = new List<MsfInfo>();

            string path = string.Format("{0}Msf\\{1}\\", workingDirectory, customerID);
            // make sure that the folder exists
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                return vlList;
            }

            // go over all the folders in the customer folder
            DirectoryInfo dInfo = new DirectoryInfo(path);
            DirectoryInfo[] dInfoArray = dInfo.GetDirectories();

            foreach (DirectoryInfo dFeedsInfo in dInfoArray)
            {
                int feedNum;
                // A non-integer folder name is skipped together with everything under it.
                if (int.TryParse(dFeedsInfo.Name, out feedNum))
                {
					//First do all the files that we know for sure are at the root of the directory structure, 
					//corresponding to preset 0, aka "legacy" single preset.
					FileInfo[] files = dFeedsInfo.GetFiles("*.msf", SearchOption.TopDirectoryOnly);

                    foreach (FileInfo file in files)
                    {
                        if (file.Name.ToUpper().IndexOf("CURRENT") > -1)
                            continue;
                        try
                        {
                            vlList.Add(FromMsfFile(file.FullName,-1));
                        }
                        catch (Exception e) when (!(e is IOException || e is UnauthorizedAccessException))
                        {

                            MU.OutputDebugString(string.Format("Msf file {0} corrupt, file will be deleted, ex={1}", file.FullName, e.Message));
                            try { file.Delete(); } catch (IOException) { } catch (UnauthorizedAccessException) { }
                        }
                        catch (Exception e)
                        {
                            MU.OutputDebugString(string.Format("Msf file {0} not read, ex={1}", file.FullName, e.Message));
                        }
                    }

					//Now do yet another level down in the directory structure, using the integer for preset number
					DirectoryInfo[] dPresetsInfoArray = dFeedsInfo.GetDirectories();
					int presetNum;
					foreach (DirectoryInfo dPresetInfo in dPresetsInfoArray)
					{
						if(!int.TryParse(dPresetInfo.Name, out presetNum))
							continue;
						files= dPresetInfo.GetFiles("*.msf", SearchOption.TopDirectoryOnly);
						foreach (FileInfo file in files)
						{
							if (file.Name.ToUpper().IndexOf("CURRENT") > -1)
								continue;
							try
							{
								vlList.Add(FromMsfFile(file.FullName,presetNum));
							}
							catch (Exception e) when (!(e is IOException || e is UnauthorizedAccessException))
							{

								MU.OutputDebugString(string.Format("Msf file {0} corrupt, file will be deleted, ex={1}", file.FullName, e.Message));
								try { file.Delete(); } catch (IOException) { } catch (UnauthorizedAccessException) { }
							}
							catch (Exception e)
							{
								MU.OutputDebugString(string.Format("Msf file {0} not read, ex={1}", file.FullName, e.Message));
							}
						}
					}
                }
            } // for feeds in customer directory

            return vlList;
        }


        /// <summary>
        /// Throws if an element is missing, FeedNumber is not an integer, or the XML does not
        /// parse; callers treat any exception but a read error as a corrupt file. The feed number
        /// comes from the file, not the folder name.
        /// </summary>
        public static MsfInfo FromMsfFile(string path,int presetNum)
        {
            XmlDocument xDoc = new XmlDocument();
            // With a null resolver, external DTDs and entities referenced by the file are not
            // fetched while loading.
            xDoc.XmlResolver = null;
            xDoc.Load(path);

            // Expected shape: root MSFMsg holding MsfID, FeedID/FeedNumber, and MSF with MSFName
            // and Enabled.
            XmlNode msfNode = xDoc.SelectSingleNode("MSFMsg");

            XmlNode node = msfNode.SelectSingleNode("MsfID");
            string msfTemplateMsfId = node.InnerText;

            node = msfNode.SelectSingleNode("FeedID");
            node = node.SelectSingleNode("FeedNumber");
            int msfTemplateFeedID = int.Parse(node.InnerText);

            XmlNode msfBodyNode = msfNode.SelectSingleNode("MSF");

            node = msfBodyNode.SelectSingleNode("MSFName");
            string MSFName = node.InnerText;

            node = msfBodyNode.SelectSingleNode("Enabled");
            // Enabled is compared after upper-casing, so yes or Yes activates; any other text
            // gives an inactive result.
            if (node.InnerText.ToUpper() == "YES")
                return new MsfInfo(msfTemplateMsfId, MSFName, msfTemplateFeedID,presetNum, true);

            return new MsfInfo(msfTemplateMsfId, MSFName, msfTemplateFeedID,presetNum, false);

        }

        /// <summary>
        /// Empty for objects from FromMsfNode; otherwise the relative path built in the
        /// constructor, starting with a backslash.
        /// </summary>
        public string Path
        {
            get { return msfPath; }
        }

        public string ID
        {
            get { return msfId; }
        }

        public string NameHex
        {
            get { return msfHexName; }
        }
        public string Name
        {
            get
            {
                return name;
            }
        }

		public int Preset
		{
			get { return presetNum; }
		}

		/// <summary>
		/// Preset 0 counts as MultiPreset; only -1 and lower give SinglePreset.
		/// </summary>
		public MU.enMsfCategory Category
		{
			get
			{
				if (presetNum > -1)
				{
					return MU.enMsfCategory.MultiPreset;
				}
				else
				{
					return MU.enMsfCategory.SinglePreset;
				}
			}
		}

		/// <summary>
		/// Text form of the same choice as Category, via Enum.GetName.
		/// </summary>
		public string CategoryStr
		{
			get
			{
				if (presetNum > -1)
				{
					return Enum.GetName(typeof(MU.enMsfCategory), MU.enMsfCategory.MultiPreset);
				}
				else
				{
					return Enum.GetName(typeof(MU.enMsfCategory), MU.enMsfCategory.SinglePreset);
				}
			}
		}


        public int FeedNumber
        {
            get
            {
                return feedNumber;
            }
        }

        #region IEquatable Members

        /// <summary>
        /// XOR of the same three values that Equals compares, so equal objects hash alike;
        /// msfHexName and msfId must not be null here.
        /// </summary>
        public override int GetHashCode()
        {
			return msfHexName.GetHashCode() ^ msfId.GetHashCode() ^ presetNum.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			// A null or non-MsfInfo argument is unequal; feed number, name and active flag are not
			// compared.
			MsfInfo temp = obj as MsfInfo;

			if (temp == null)
			{
				return false;
			}
			else if (this.msfHexName == temp.msfHexName && this.msfId == temp.msfId && this.presetNum == temp.presetNum)
			{
				return true;
			}
			else
				return false;
		
		}

        #endregion

        public static bool operator == (MsfInfo msf1, MsfInfo msf2)
		{

			// Casting to object forces reference comparison, because using == on MsfInfo here
			// would call this operator again and recurse without end. Two nulls are equal by this
			// first check.
			if ((object)msf1 == (object)msf2)
			{
				return true;
			}

			// At this point exactly one side is null, which makes them unequal.
			if ((object)msf1 == null ||(object)msf2 == null)
			{
				return false;
			}

			if (msf1.msfHexName == msf2.msfHexName && msf1.msfId == msf2.msfId && msf1.presetNum == msf2.presetNum)
			{
				return true;
			}
			else
				return false;
		}

		public static bool operator !=(MsfInfo msf1, MsfInfo msf2)
		{
		   return !(msf1 == msf2);

		}
    }


    /// <summary>
    /// Immutable once built, but MSF and IMS return the stored XmlDocument and byte array
    /// themselves, so callers can still change their contents.
    /// </summary>
    public class MSFInfoExtended
    {
        private readonly int m_ScannerID;
        private readonly int m_FeedID;
        private readonly MU.enMsfCategory m_Category;
        private readonly string m_Name;
        private readonly XmlDocument m_Msf;
        private readonly byte[] m_Ims;

        /// <summary>
        /// Shorthand that leaves the preset at -1, MsfID empty, and MSF and IMS null.
        /// </summary>
        public MSFInfoExtended(int scannerID, int feedID, MU.enMsfCategory category, string name)
            : this(scannerID, feedID, category, -1, name, string.Empty, null, null)
        {
        }

		/// <summary>
		/// -1 means no preset; it turns off the preset parts of Equals and GetHashCode for this
		/// instance.
		/// </summary>
		private readonly int m_PresetNum = -1;
		private readonly string m_MsfID;

        public MSFInfoExtended(int scannerID, int feedID, MU.enMsfCategory category,int presetNum, string name, string msfID, XmlDocument msf, byte[] ims)
        {
            m_ScannerID = scannerID;
            m_FeedID = feedID;
            m_Category = category;
            m_Name = name;
            m_Msf = msf;
            m_Ims = ims;
			m_PresetNum = presetNum;
			m_MsfID = msfID;
        }

        public int ScannerID
        {
            get { return m_ScannerID; }
        }

        public int FeedID
        {
            get { return m_FeedID; }
        }

        public MU.enMsfCategory Category
        {
            get { return m_Category; }
        }

        public XmlDocument MSF
        {
            get { return m_Msf; }
        }

        public byte[] IMS
        {
            get { return m_Ims; }
        }

		public int PresetNum
		{
			get { return m_PresetNum; }
		}

        public string Name
        {
            get { return m_Name; }
        }

		public string MsfID
		{
			get { return m_MsfID; }
		}

        #region IEquatable Members

        public override int GetHashCode()
        {
            int retVal;

            // Scanner, feed, the name's hash and the category's integer value are XORed; the
            // preset joins only when it is not -1. m_Name must not be null here.
            retVal =  m_ScannerID.GetHashCode() ^ 
                      m_FeedID.GetHashCode() ^ 
                      m_Name.GetHashCode() ^ 
                      (int)m_Category;
	        if (m_PresetNum == -1)
		        return retVal;
	        return m_PresetNum ^ retVal;
        }

        public override bool Equals(object obj)
        {

            MSFInfoExtended temp = obj as MSFInfoExtended;

            if (temp == null)
            {
                return false;
            }

            // MsfID, MSF and IMS take no part in equality.
            bool equals = this.m_ScannerID == temp.m_ScannerID &&
                this.m_Category == temp.m_Category &&
                this.m_Name == temp.m_Name && this.m_FeedID == temp.m_FeedID;

	        // The preset check depends on this instance only: when its preset is -1, the other
	        // object's preset is ignored.
	        if (m_PresetNum == -1)
		        return equals;

			return (equals ) && m_PresetNum == temp.m_PresetNum;

        }

        #endregion
    }

}
