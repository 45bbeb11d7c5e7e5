/*
 * Relays events raised inside CortexAPILib to handlers that client code registers, with one
 * delegate field per event. Each public Register method stores the caller's handler when active is
 * true, or a do-nothing lambda when active is false. Each internal On method invokes whatever is
 * stored, and the constructor seeds the fields so an event that arrives before registration does
 * nothing. A few On methods catch handler exceptions and pass them to MU.OutputDebugString; the
 * rest let them reach the library's caller. OnFrameReady converts frames between JPEG and RGB so
 * the selected frame handler gets the format it registered for.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using LorbeDex;


namespace CortexAPILib
{
  /// <summary>
  /// "flow callbacks" triggered by CortexAPI 
  /// normal operation would be to invoke the appropriate registered delefate (call back function)
  /// and to save the method info if have not saved yet for the instance of that type of object 
  /// That gives CortexServer the ability to call the corresponding method of the instance of that class
  /// that owns that object type  
  /// </summary>
  /// 
  public class CrtxApiEvents
  {
    /// <summary>
    /// Holds EventDone wrapped as an AsyncCallback; the constructor builds it once.
    /// </summary>
    AsyncCallback EventDoneDelegateInstance;

    void EventDone(IAsyncResult ar)
    {

    }

    /// <summary>
    /// Internal, so only code inside the library creates the instance. Seeding each field with an
    /// empty lambda lets the On methods invoke the field directly without a null check. Passing
    /// null as the method with active set to true would still store null, and the next matching On
    /// call would then throw.
    /// </summary>
    internal CrtxApiEvents()
    {
      EventDoneDelegateInstance = new AsyncCallback(EventDone);

      delegateOnStartPlayingFileInstance = (a) => { };
      delegateOnAlarmEventInstance = (a, b) => { };
      delegateOnAlarmSendInstance = (a) => { };
      delegateOnAlarmStopEventInstance = (a) => { };
      delegateOnAlarmEventExInstance = (a, b, c) => { };
      delegateOnAlarmEventInstance = (a, b) => { };
      delegateOnCountingEventInstance = (a) => { };
      delegateOnAlarmAcceptedInstance = (a) => { };
      delegateOnConnectInstance = (a) => { };
      delegateOnDisconnectInstance = (a) => { };
      delegateOnIOInEventInstance = (a, b) => { };
      delegateOnIOOutEventInstance = (a, b) => { };
      delegateOnScannerAddRemovedInstance = (a, b, c, h, p) => { };
      delegateOnScannerAddRemovedExInstance = (a, b) => { };
      delegateOnFeedAddRemovedInstance = (a, b, c, h) => { };
      dlgtOnFrameReadyJpgInst = (a, b, c, h) => { };
      dlgtOnFrameReadyRGBInst = (a, b, c, h) => { };


      // These two events return an int to the library, so an empty lambda is not used for them.
      // They get named default methods that return a fixed value when no handler is registered.
      delegateOnStartStopSendingVideoInstance = defaultOnStartStopSendingVideo;
      delegateOnStartStopReceivingVideoInstance = defaultOnStartStopReceivingVideo;

      // Until one of the RegisterOnFrameReady methods runs, OnFrameReady calls none of the frame
      // handlers.
      registered2OnFrameReadyRGB = false;
      registered2OnFrameReadyJPG = false;

      delegateOnReceiveDVRAlarmIDMsgInstance = (a, b, c, h, p, q, t) => { };
      delegateOnDirectMsgInstance =  (a, b, c, h) => { };
      delegateOnActiveMsfChangedInstance = (a, b, c) => { };
      delegateOnRelayChangedInstance = (a, b, c) => { };
      delegateOnXMLMessageFromDeviceInstance = (a, b, c) => { };
      delegateOnAudioChannelStatusChangedInstance = (a, b, c) => { };
      delegateOnVideoSourceReqInstance = (string a) => { };
      delegateOnFaceSpotEventInstance = (a, b) => { };
      delegateOnAlarmConfirmEventInstance = (a) => { };
      delegateOnDeleteDeviceEventInstance = (a, b) => { };
      delegateOnFeedNameChangeInstance = (a, b, c, h) => { };
      delegateOnVideoSourceCommonFuncInstance = (string a) => { };
      delegateOnOCScannerCommonFuncInstance = (string a, byte[] b) => { };
      delegateOnViewerCommonFuncInstance = (string a) => { };
    }

    /// <summary>
    /// The pattern for every event below is the same: a delegate field, an internal On method the
    /// library calls, and a public Register method that swaps the field.
    /// </summary>
    private CrtxApiTypes.delegateOnAlarmStopEvent delegateOnAlarmStopEventInstance;
    internal void OnAlarmStopEvent(string alarmXml)
    {
      delegateOnAlarmStopEventInstance(alarmXml);
    }
    /// <summary>
    /// active=false puts back a no-op lambda instead of null, so OnAlarmStopEvent can keep invoking
    /// the field without a null check.
    /// </summary>
    public void RegisterOnAlarmStopEvent(CrtxApiTypes.delegateOnAlarmStopEvent method, bool active)
    {
      if (active) delegateOnAlarmStopEventInstance = method;
      else delegateOnAlarmStopEventInstance = (a) => { };
    }



    /// <summary>
    /// Carries the alarm XML together with a thumbnail byte array, passed through to the handler as
    /// received.
    /// </summary>
    private CrtxApiTypes.delegateOnFaceSpotEvent delegateOnFaceSpotEventInstance;
    internal void OnFaceSpotEvent(string alarmXml, byte[] thumbnail)
    {
      delegateOnFaceSpotEventInstance(alarmXml, thumbnail);
    }
    public void RegisterOnFaceSpotEvent(CrtxApiTypes.delegateOnFaceSpotEvent method, bool active)
    {
      if (active) delegateOnFaceSpotEventInstance = method;
      else delegateOnFaceSpotEventInstance = (a, b) => { };
    }






    private CrtxApiTypes.delegateOnAlarmEventEx delegateOnAlarmEventExInstance;
    internal void OnAlarmEventEx(string alarmXml, byte[] thumbnail)
    {
    }
    /// <summary>
    /// The stored Ex handler takes three arguments, one more than the two-argument OnAlarmEventEx
    /// receives.
    /// </summary>
    public void RegisterOnAlarmEventEx(CrtxApiTypes.delegateOnAlarmEventEx method, bool active)
    {
      if (active) delegateOnAlarmEventExInstance = method;
      else delegateOnAlarmEventExInstance = (a, b, c) => { };
    }

    private CrtxApiTypes.delegateOnAlarmEvent delegateOnAlarmEventInstance;
    /// <summary>
    /// Calls the two-argument handler first, then passes the same XML and thumbnail to
    /// OnAlarmEventEx. If the first handler throws, the second step is not reached.
    /// </summary>
    internal void OnAlarmEvent(string alarmXml, byte[] thumbnail)
    {
      
      delegateOnAlarmEventInstance(alarmXml, thumbnail);
      // changes for 3.1
      OnAlarmEventEx(alarmXml, thumbnail);
    }
    public void RegisterOnAlarmEvent(CrtxApiTypes.delegateOnAlarmEvent method, bool active)
    {
      if (active) delegateOnAlarmEventInstance = method;
      else delegateOnAlarmEventInstance = (a, b) => { };
    }

    private CrtxApiTypes.delegateOnAlarmSend delegateOnAlarmSendInstance;
    /// <summary>
    /// There is no try/catch here, so an exception thrown by the handler reaches the library code
    /// that raised the alarm.
    /// </summary>
    internal void OnAlarmSend(string alarm)
    {
      
      delegateOnAlarmSendInstance(alarm);
    }

    public void RegisterOnAlarmSend(CrtxApiTypes.delegateOnAlarmSend method, bool active)
    {
      if (active) delegateOnAlarmSendInstance = method;
      else delegateOnAlarmSendInstance = (a) => { };
    }


    /// <summary>
    /// Has no access modifier, so it is private. It is seeded in the constructor and replaced by
    /// RegisterOnAlarmConfirmEvent.
    /// </summary>
    CrtxApiTypes.delegateOnAlarmConfirmEvent delegateOnAlarmConfirmEventInstance;
    internal void AlarmConfirmEvent( int alarmId)
    {
      delegateOnAlarmConfirmEventInstance(alarmId);
    }

    private CrtxApiTypes.delegateOnDeleteDeviceEvent delegateOnDeleteDeviceEventInstance;
    /// <summary>
    /// Passes the customer number and feed number straight to the handler, with no validation or
    /// logging.
    /// </summary>
    internal void DeleteDeviceEvent(int customerNumber, int FeedNumber)
    {
      delegateOnDeleteDeviceEventInstance(customerNumber, FeedNumber );
    }

    public void RegisterOnAlarmConfirmEvent(CrtxApiTypes.delegateOnAlarmConfirmEvent method, bool active)
    {
      if (active) delegateOnAlarmConfirmEventInstance = method;
      else delegateOnAlarmConfirmEventInstance = (a) => { };
    }

    public void RegisterOnDeleteDeviceEvent(CrtxApiTypes.delegateOnDeleteDeviceEvent method, bool active)
    {
      if (active) delegateOnDeleteDeviceEventInstance = method;
      else delegateOnDeleteDeviceEventInstance = (a, b) => { };
    }

    /// <summary>
    /// Unlike the other event fields, this one starts as null and is never replaced by a no-op
    /// lambda, so OnGeneralInfoMessage has to check for null before invoking it.
    /// </summary>
    CrtxApiTypes.delegateOnAlarmStopEvent onGeneralMessage = null;
    internal void OnGeneralInfoMessage ( string xmlMsg)
    {
      if (onGeneralMessage != null)  onGeneralMessage(xmlMsg);

    }
    
    /// <summary>
    /// This has no active flag: the last delegate passed wins, and passing null turns the
    /// general-info messages off. It reuses the string-only alarm-stop delegate type.
    /// </summary>
    public void  RegisterGeneralInfoMessage (CrtxApiTypes.delegateOnAlarmStopEvent deleg)
    {
      
      onGeneralMessage = deleg;
    }

    CrtxApiTypes.delegateOnIOEvent delegateOnIOInEventInstance;
    /// <summary>
    /// The In and Out events share the delegateOnIOEvent signature but are kept in separate fields,
    /// so each can be registered or cleared on its own.
    /// </summary>
    internal void OnIOInEvent(int customerNumber, int feedNumber)
    {
      delegateOnIOInEventInstance(customerNumber, feedNumber);
    }
    public void RegisterOnIOInEvent(CrtxApiTypes.delegateOnIOEvent method, bool active)
    {
      if (active) delegateOnIOInEventInstance = method;
      else delegateOnIOInEventInstance = (a, b) => { };
    }

    CrtxApiTypes.delegateOnIOEvent delegateOnIOOutEventInstance;
    internal void OnIOOutEvent(int customerNumber, int feedNumber)
    {
      delegateOnIOOutEventInstance(customerNumber, feedNumber);
    }
    public void RegisterOnIOOutEvent(CrtxApiTypes.delegateOnIOEvent method, bool active)
    {
      if (active) delegateOnIOOutEventInstance = method;
      else delegateOnIOOutEventInstance = (a, b) => { };
    }

    //file video source event fired
    public void RegisterOnStartPlayingFile(CrtxApiTypes.delegateOnStartPlayingFile method, bool active)
    {
      if (active) delegateOnStartPlayingFileInstance = method;
      else delegateOnStartPlayingFileInstance = (a) => { };
    }

    /// <summary>
    /// Seeded in the constructor. It receives the path string exactly as the library passes it.
    /// </summary>
    CrtxApiTypes.delegateOnStartPlayingFile delegateOnStartPlayingFileInstance;
    internal void OnStartPlayingFile(string strPath)
    {
      delegateOnStartPlayingFileInstance(strPath);
    }



    //counting scanner event fired
    public void RegisterOnCountingEvent(CrtxApiTypes.delegateOnCountingEvent method, bool active)
    {
      if (active)
      {
        delegateOnCountingEventInstance = method;
      }
      else
      {
        delegateOnCountingEventInstance = (a) => { };
      }
    }
    CrtxApiTypes.delegateOnCountingEvent delegateOnCountingEventInstance;
    /// <summary>
    /// Handler exceptions are caught and sent, with their stack trace, to MU.OutputDebugString, so
    /// a faulty handler cannot break the counting flow that raised the event.
    /// </summary>
    internal void OnCountingEvent(CrtxApiTypes.CountingEventDescription desc)
    {
      try
      {
        delegateOnCountingEventInstance(desc);
      }
      catch (Exception ex)
      {
        MU.OutputDebugString("CortexAPI - exception executing viewer's OnCountingEvent delegate " + ex.Message + " location " + ex.StackTrace, ex );
      }
    }

    // new connect and disconnect events
    //
    public void RegisterOnConnect(CrtxApiTypes.delegateOnConnect method, bool active)
    {

      if (active) delegateOnConnectInstance = method;
      else delegateOnConnectInstance = (a) => { };
    }

    CrtxApiTypes.delegateOnConnect delegateOnConnectInstance;
    internal void OnConnect(string strDescription)
    {
      try
      {
        delegateOnConnectInstance(strDescription);
      }
      catch (Exception ex)
      {
        MU.OutputDebugString("CortexAPI - OnConnect delegate exception " + ex.Message, ex);
      }
    }

    public void RegisterOnDisconnect(CrtxApiTypes.delegateOnDisconnect method, bool active)
    {
      if (active) delegateOnDisconnectInstance = method;
      else delegateOnDisconnectInstance = (a) => { };
    }

    CrtxApiTypes.delegateOnDisconnect delegateOnDisconnectInstance;
    /// <summary>
    /// The debug messages before and after the call mark whether the handler returned normally. An
    /// exception skips the second message and goes to the catch block instead.
    /// </summary>
    internal void OnDisconnect(string strDescription)
    {
      try
      {
        MU.OutputDebugString("CortexAPI - calling disconnect delegate for reason "+strDescription);
        delegateOnDisconnectInstance(strDescription);
        MU.OutputDebugString("CortexAPI - returning from disconnect delegate for reason " + strDescription);
      }
      catch (Exception ex)
      {
        MU.OutputDebugString("CortexAPI - OnDisconnect delegate exception " + ex.Message, ex);
      }
    }


    // scanner types changed or removed
    public void RegisterOnScannerAddRemoved(CrtxApiTypes.delegateOnScannerAddRemoved method, bool active)
    {
      if (active) delegateOnScannerAddRemovedInstance = method;
      else delegateOnScannerAddRemovedInstance = (a, b, c, h, p) => { };
    }
    CrtxApiTypes.delegateOnScannerAddRemoved delegateOnScannerAddRemovedInstance;
    /// <summary>
    /// Feeds a single ScannerDesc to two handlers. The plain one receives the fields unpacked as
    /// numberOfFeeds, ScannerID, ScannerType, ScannerName and active. The Ex one receives the whole
    /// desc.
    /// </summary>
    internal void OnScannerAddRemoved(CrtxApiTypes.ScannerDesc desc, bool active)
    {
      // who counts the handlers that finished. In the log, 0 means the unpacked handler threw and
      // the Ex handler never ran, and 1 means the Ex handler threw.
      int who = 0;
      try
      {
        MU.OutputDebugString("CortexAPI - calling OnScannerAddRemoved for  scanner:" + desc.ScannerID.ToString() + " name:" + desc.ScannerName + " type:" + desc.ScannerType + " numberOfFeeds:" + desc.numberOfFeeds.ToString() + " active=" + active.ToString());
        delegateOnScannerAddRemovedInstance(desc.numberOfFeeds, desc.ScannerID, desc.ScannerType, desc.ScannerName, active);
        who++;
        delegateOnScannerAddRemovedExInstance(desc, active);
        who++;
      }
      catch (Exception ex)
      {
        MU.OutputDebugString("exception in OnScannerAddRemoved " + ex.Message +" i = "+who.ToString(), ex);
      }
    }


    public void RegisterOnScannerAddRemovedEx(CrtxApiTypes.delegateOnScannerAddRemovedEx method, bool active)
    {
      if (active) delegateOnScannerAddRemovedExInstance = method;
      else delegateOnScannerAddRemovedExInstance = (a, b) => { };
    }
    CrtxApiTypes.delegateOnScannerAddRemovedEx delegateOnScannerAddRemovedExInstance;

    // feed name changed
    public  void RegisterOnFeedNameChange(CrtxApiTypes.delegateOnFeedNameChange method, bool active)
    {
      if ( active) delegateOnFeedNameChangeInstance = method;
      else delegateOnFeedNameChangeInstance = (a, b, c, h) => { };
    }
    CrtxApiTypes.delegateOnFeedNameChange delegateOnFeedNameChangeInstance;
    /// <summary>
    /// The debug line reads desc.ScannerName and desc.NickName before the handler runs, so a null
    /// desc throws here instead of inside the handler.
    /// </summary>
    internal void OnFeedNameChange(int scannerCustomerNumber, int feedNumber, CrtxApiTypes.FeedDesc desc, bool active)
    {
      MU.OutputDebugString("CortexAPI - calling OnFeedNameChange for scanner" + scannerCustomerNumber.ToString() + " - " + desc.ScannerName + " feed number " + feedNumber.ToString() + " feed name " + desc.NickName + " active = " + active.ToString());
      delegateOnFeedNameChangeInstance(scannerCustomerNumber, feedNumber, desc, active);
    }

    // register for feed added /removed event
    public void RegisterOnFeedAddRemoved(CrtxApiTypes.delegateOnFeedAddRemoved method, bool active)
    {
      if (active) delegateOnFeedAddRemovedInstance = method;
      else delegateOnFeedAddRemovedInstance = (a, b, c, h) => { };
    }
    CrtxApiTypes.delegateOnFeedAddRemoved delegateOnFeedAddRemovedInstance;
    /// <summary>
    /// Built the same way as OnFeedNameChange. The active flag tells the handler whether the feed
    /// was added or removed.
    /// </summary>
    internal void OnFeedAddRemoved(int scannerCustomerNumber, int feedNumber, CrtxApiTypes.FeedDesc desc, bool active)
    {
      MU.OutputDebugString("CortexAPI - calling OnFeedAddRemoved for scanner" + scannerCustomerNumber.ToString() + " - " + desc.ScannerName + " feed number " + feedNumber.ToString() + " feed name " + desc.NickName + " active = " + active.ToString());
      delegateOnFeedAddRemovedInstance(scannerCustomerNumber, feedNumber, desc, active);
    }

    // video source req
    public void RegisterOnVideoSourceReq(CrtxApiTypes.delegateOnVideoSourceReq method, bool active)
    {
      if (active) delegateOnVideoSourceReqInstance = method;
      else delegateOnVideoSourceReqInstance = (string a) => { };
    }
    CrtxApiTypes.delegateOnVideoSourceReq delegateOnVideoSourceReqInstance;
    /// <summary>
    /// Logs the request string, then hands it to the handler unchanged.
    /// </summary>
    internal void OnVideoSourceReq(string strDescription)
    {
      MU.OutputDebugString("CortexAPI - calling OnVideoSourceReq:" + strDescription);
      delegateOnVideoSourceReqInstance(strDescription);
    }

    // common video source functions
    public void RegisterOnVideoSourceCommonFunc(CrtxApiTypes.delegateOnVideoSourceCommonFunc method, bool active)
    {
      if (active) delegateOnVideoSourceCommonFuncInstance = method;
      else delegateOnVideoSourceCommonFuncInstance = (string a) => { };
    }
    CrtxApiTypes.delegateOnVideoSourceCommonFunc delegateOnVideoSourceCommonFuncInstance;
    internal void OnVideoSourceCommonFunction(string strDescription)
    {
      MU.OutputDebugString("CortexAPI - calling OnVideoSourceCommonFunction:" + strDescription);
      delegateOnVideoSourceCommonFuncInstance(strDescription);
    }

    // common viewer functions
    public void RegisterOnViewerCommonFunc(CrtxApiTypes.delegateOnViewerCommonFunc method, bool active)
    {
      if (active) delegateOnViewerCommonFuncInstance = method;
      else delegateOnViewerCommonFuncInstance = (string a) => { };
    }
    CrtxApiTypes.delegateOnViewerCommonFunc delegateOnViewerCommonFuncInstance;
    /// <summary>
    /// The description is logged even when it is null. The handler runs only for a non-null
    /// description.
    /// </summary>
    internal void OnViewerCommonFunction(string strDescription)
    {
      MU.OutputDebugString("CortexAPI - calling OnViewerCommonFunction:" + strDescription);
      if (strDescription != null)
      {
        delegateOnViewerCommonFuncInstance(strDescription);
      }
    }

    // common OC scanner functions
    public void RegisterOnOCScannerCommonFunc(CrtxApiTypes.delegateOnOCScannerCommonFunc method, bool active)
    {
      if (active) delegateOnOCScannerCommonFuncInstance = method;
      else delegateOnOCScannerCommonFuncInstance = (string a, byte[] b) => { };
    }
    CrtxApiTypes.delegateOnOCScannerCommonFunc delegateOnOCScannerCommonFuncInstance;
    /// <summary>
    /// The byte array goes to the handler as received, with no length or null check.
    /// </summary>
    internal void OnOCScannerCommonFunction(string strDescription, byte[] beff)
    {
      MU.OutputDebugString("CortexAPI - calling OnOCScannerCommonFunction:" + strDescription);
      delegateOnOCScannerCommonFuncInstance(strDescription, beff);
    }

    // alarm accepted
    public  void RegisterOnAlarmAccepted(CrtxApiTypes.delegateOnAlarmAccepted method, bool active)
    {
      if (active) delegateOnAlarmAcceptedInstance = method;
      else delegateOnAlarmAcceptedInstance = (a) => { };
    }
    CrtxApiTypes.delegateOnAlarmAccepted delegateOnAlarmAcceptedInstance;
    /// <summary>
    /// Exceptions from the handler are caught and logged, so a failing handler does not stop the
    /// library's processing of the accepted alarm.
    /// </summary>
    internal void OnFeedAlarmAccepted(int alarmID)
    {
      try
      {
        delegateOnAlarmAcceptedInstance(alarmID);
      }
      catch (Exception ex)
      {
        MU.OutputDebugString("CortexAPI - OnFeedAlarmAccepted delegate exception " + ex.Message, ex);
      }
    }

    CrtxApiTypes.delegateOnStartStopReceivingVideo delegateOnStartStopReceivingVideoInstance;
    /// <summary>
    /// Returned to the library as the result whenever no receiving-video handler is registered or
    /// after it has been cleared.
    /// </summary>
    int defaultOnStartStopReceivingVideo(int customerNumber, int feednumber, bool start)
    {
      return -1;
    }
    /// <summary>
    /// Returns the handler's int result directly, so the library sees whatever value the client
    /// handler returns.
    /// </summary>
    internal int OnStartStopReceivingVideo(int customerNumber, int feednumber, bool start)
    {
      return delegateOnStartStopReceivingVideoInstance(customerNumber, feednumber, start);
    }
    public void RegisterOnStartStopReceivingVideo(CrtxApiTypes.delegateOnStartStopReceivingVideo method, bool active)
    {
      if (active) delegateOnStartStopReceivingVideoInstance = method;
      else delegateOnStartStopReceivingVideoInstance = defaultOnStartStopReceivingVideo;
    }




    CrtxApiTypes.delegateOnStartStopSendingVideo delegateOnStartStopSendingVideoInstance;
    /// <summary>
    /// The sending default returns (int)MU.FormTypes.NVRViewerMulti, where the receiving default
    /// returns -1.
    /// </summary>
    int defaultOnStartStopSendingVideo(int feednumber, string IP, bool start, MU.enVideoSize vs )
    {
      return (int)MU.FormTypes.NVRViewerMulti;
    }
    internal int OnStartStopSendingVideo(int feednumber, string IP, bool start, MU.enVideoSize vs)
    {
      return delegateOnStartStopSendingVideoInstance(feednumber, IP, start, vs);
    }

    public void RegisterOnStartStopSendingVideo(CrtxApiTypes.delegateOnStartStopSendingVideo method, bool active)
    {
      if (active) delegateOnStartStopSendingVideoInstance = method;
      else delegateOnStartStopSendingVideoInstance = defaultOnStartStopSendingVideo;
    }

    /// <summary>
    /// Only one of the three frame handlers is active at a time; the registered2 flags below choose
    /// which one OnFrameReady calls.
    /// </summary>
    CrtxApiTypes.delegateOnFrameReady dlgtOnFrameReadyJpgInst;
    CrtxApiTypes.delegateOnFrameReady dlgtOnFrameReadyRGBInst;
    CrtxApiTypes.delegateOnFrameReady dlgtOnFrameReadyAnyInst;

    /// <summary>
    /// Calls the JPEG handler with the buffer as given, skipping the flag checks and conversions
    /// done in OnFrameReady.
    /// </summary>
    internal void OnFrameReadyJpg(int memPosition, bool tracks, byte[] jpgBuff, ManagedFrameHeader stFrameHeader)
    {
      dlgtOnFrameReadyJpgInst(memPosition, tracks, jpgBuff, stFrameHeader);
    }

    /// <summary>
    /// At most one flag is true after any Register call, because activating one handler clears the
    /// other two flags. Deactivating clears only its own flag.
    /// </summary>
    bool registered2OnFrameReadyRGB = false;
    bool registered2OnFrameReadyJPG = false;
    bool registered2OnFrameReadyAny = false;

    /// <summary>
    /// Choosing RGB turns off JPEG and Any delivery. The JPEG and Any delegates are left in their
    /// fields, but their flags are now false.
    /// </summary>
    public void RegisterOnFrameReadyRGB(CrtxApiTypes.delegateOnFrameReady method, bool active)
    {
      if (active)
      {
        dlgtOnFrameReadyRGBInst = method;
        registered2OnFrameReadyRGB = true;
        registered2OnFrameReadyJPG = false;
        registered2OnFrameReadyAny = false;
      }
      else
      {

        dlgtOnFrameReadyRGBInst = (a, b, c, h) => { };   // for dotnet 4.0 this is the equivalent of a null dlgt
        registered2OnFrameReadyRGB = false;
      }
    }

    /// <summary>
    /// Mirrors RegisterOnFrameReadyRGB: JPEG becomes the only active frame format.
    /// </summary>
    public void RegisterOnFrameReadyJpg(CrtxApiTypes.delegateOnFrameReady method, bool active)
    {
      if (active)
      {
        registered2OnFrameReadyJPG = true;
        registered2OnFrameReadyRGB = false;
        registered2OnFrameReadyAny = false;
        dlgtOnFrameReadyJpgInst = method;
      }
      else
      {
        registered2OnFrameReadyJPG = false;
        dlgtOnFrameReadyJpgInst = (a, b, c, h) => { };
      }
    }


    /// <summary>
    /// The Any handler receives every frame unconverted, whatever its Format, and turns off the RGB
    /// and JPEG handlers.
    /// </summary>
    public void RegisterOnFrameReadyAny(CrtxApiTypes.delegateOnFrameReady method, bool active)
    {
      if (active)
      {
        registered2OnFrameReadyRGB = false;
        registered2OnFrameReadyJPG = false;
        registered2OnFrameReadyAny = true;
        dlgtOnFrameReadyAnyInst = method;
      }
      else
      {
        registered2OnFrameReadyAny = false;
        dlgtOnFrameReadyAnyInst = (a, b, c, h) => { };
      }
    }
    /// <summary>
    /// Each branch compares stFrameHeader.Format against MU.VideoFrameFormat. A frame whose format
    /// has no branch is simply not delivered to the JPEG or RGB handler.
    /// </summary>
    internal unsafe void OnFrameReady(int memPosition, bool tracks, byte[] buff, ManagedFrameHeader stFrameHeader)
    {
      int layoutSize = stFrameHeader.LayoutSize;
      // Marshal.SizeOf gives the unmanaged byte size of the header. The conversions below use it
      // when the header is serialized into, or counted out of, the frame buffer.
      int stFrameHeaderSize = Marshal.SizeOf(stFrameHeader);
      if ( registered2OnFrameReadyAny)  dlgtOnFrameReadyAnyInst(memPosition, tracks, buff, stFrameHeader);
      if (registered2OnFrameReadyJPG)
      {
        if (stFrameHeader.Format == (int)MU.VideoFrameFormat.JPEG || stFrameHeader.Format == (int)MU.VideoFrameFormat.MJPEG)
        {
          // already jpeg; sent straight through
          dlgtOnFrameReadyJpgInst(memPosition, tracks, buff, stFrameHeader);
        }

        // FrameFits with 3 bytes per pixel rejects RGB buffers shorter than width*height*3 before
        // the converter reads them.
        if (stFrameHeader.Format == (int)MU.VideoFrameFormat.RGB && FrameFits(buff, stFrameHeader.nWidth, stFrameHeader.nHeight, 3))
        {
          // need to convert to Jpg first
          int destLength = 100000;
          byte[] DestBuff = new byte[100000];
          // destLength goes in as 100000, the size of DestBuff, and is passed by ref. The code
          // after this call treats its new value as the number of JPEG bytes at the start of
          // DestBuff.
          ImageDll.BGRRGB2JPEG(stFrameHeader.nHeight, stFrameHeader.nWidth, buff, 75, DestBuff, ref destLength);
          // The JPEG bytes, layout block and serialized header must all fit in the 100000-byte
          // DestBuff. For example, 60000 JPEG bytes plus a 500-byte layout plus the header size
          // must not exceed 100000, otherwise the frame is dropped with no callback.
          if (stFrameHeader.LayoutSize < 0 || destLength < 0 || (long)destLength + stFrameHeader.LayoutSize + stFrameHeaderSize > DestBuff.Length) return;
          // The layout block is read from the end of the source frame at uLsize - LayoutSize, and
          // is only copied when LayoutSize is above 68.
          if (stFrameHeader.LayoutSize > 68)
          {
            // verify white layout aware frames have the layout data in both the beginning and the end of the frame
            int superFrameBegin = stFrameHeader.uLsize - stFrameHeader.LayoutSize;
            // This range check keeps the copy and the two 30-byte reads inside buff.
            if (superFrameBegin < 0 || superFrameBegin > buff.Length - stFrameHeader.LayoutSize) return;
            // Puts the layout block right after the JPEG data, so DestBuff reads as the JPEG
            // bytes, then the layout, then the header appended below.
            Array.Copy(buff, superFrameBegin, DestBuff, destLength, stFrameHeader.LayoutSize); // concatenate
            // Compares the first 30 and last 30 bytes of the layout block, first in the source
            // frame and then in its copy in DestBuff.
            string layoutBegin = Encoding.ASCII.GetString(buff, superFrameBegin, 30);
            string layoutEnd = Encoding.ASCII.GetString(buff, superFrameBegin + stFrameHeader.LayoutSize - 30, 30);
            if (layoutBegin != layoutEnd) superFrameBegin = 0;  // cannot have superframe if layout info not found in both beginning and end
            layoutBegin = Encoding.ASCII.GetString(DestBuff, destLength, 30);
            layoutEnd = Encoding.ASCII.GetString(DestBuff, destLength + stFrameHeader.LayoutSize - 30, 30);
            if (layoutBegin != layoutEnd) superFrameBegin = 0;  // cannot have superframe if layout info not found in both beginning and end
          }
          // The header is serialized with this size, which leaves out the header itself. XmlSize
          // is zeroed because no XML is carried into the JPEG buffer.
          stFrameHeader.uLsize = destLength + stFrameHeader.LayoutSize; // do not include the size of the stFrameHeader structure itself
          stFrameHeader.XmlSize = 0;
          stFrameHeader.Format = (int)MU.VideoFrameFormat.JPEG;
          // StructureToPtr writes the header's current field values into rawdatas through the
          // pinned pointer, so the uLsize change on the next statement is not part of the
          // serialized copy.
          Byte[] rawdatas = new Byte[stFrameHeaderSize];
          fixed (Byte* pbS = &rawdatas[0])
          {
            IntPtr pS = new IntPtr(pbS);
            System.Runtime.InteropServices.Marshal.StructureToPtr(stFrameHeader, pS, false);
          }
          // After this line uLsize counts the header too, and uLsize - stFrameHeaderSize is the
          // offset right after the layout. For example, 20000 JPEG bytes with no layout and a
          // 64-byte header put the header at offset 20000 and make uLsize 20064.
          stFrameHeader.uLsize += stFrameHeaderSize;
          Array.Copy(rawdatas, 0, DestBuff, stFrameHeader.uLsize - stFrameHeaderSize, stFrameHeaderSize);
          dlgtOnFrameReadyJpgInst(memPosition, tracks, DestBuff, stFrameHeader);
        }

        // YUY2 uses 2 bytes per pixel, so FrameFits needs at least width*height*2 bytes.
        if (stFrameHeader.Format == (int)MU.VideoFrameFormat.YUY2 && FrameFits(buff, stFrameHeader.nWidth, stFrameHeader.nHeight, 2))
        {
          try
          {
            // need to convert to Jpg first
            byte[] DestBuff = new byte[100000];
            // The length returned by YUY2JPEG becomes uLsize. XmlSize and LayoutSize keep their
            // source values, and no header is appended to DestBuff.
            int destlenth = ImageDll.YUY2JPEG(stFrameHeader.nHeight, stFrameHeader.nWidth, buff, 75, DestBuff);
            stFrameHeader.uLsize = destlenth; // do not include the size of the stFrameHeader structure itself
            MU.OutputDebugString("CortexAPI - jpgFrame ulsize = " + stFrameHeader.uLsize.ToString() + " XmlSize = " + stFrameHeader.XmlSize.ToString() + " LayoutSize = " + stFrameHeader.LayoutSize.ToString());
            MU.OutputDebugString("CortexAPI - jpgFrame total size = " + DestBuff.Length.ToString());
            dlgtOnFrameReadyJpgInst(memPosition, tracks, DestBuff, stFrameHeader);
          }
          catch (Exception ex)
          {
            // Conversion or handler exceptions on this path are passed with an empty message, and
            // the frame is not delivered.
            MU.OutputDebugString(string.Empty, ex);
          }
        }
      }

      if (registered2OnFrameReadyRGB)
      {
        // YCBCR422 frames go to the RGB handler unconverted, like RGB frames.
        if (stFrameHeader.Format == (int)MU.VideoFrameFormat.RGB || stFrameHeader.Format == (int)MU.VideoFrameFormat.YCBCR422)
        {
          // already RGB; sent straight through
          dlgtOnFrameReadyRGBInst(memPosition, tracks, buff, stFrameHeader);
        }

        if (stFrameHeader.Format == (int)MU.VideoFrameFormat.JPEG || stFrameHeader.Format == (int)MU.VideoFrameFormat.MJPEG)
        {
          // need to convert to RGB first
          int ALL_FRAMES_LENGTH = stFrameHeader.uLsize;
          // The lengths are read before any header field changes, because the trailing XML and
          // layout bytes are located from the original uLsize.
          int ALL_XML_LENGTH = stFrameHeader.XmlSize;
          layoutSize = stFrameHeader.LayoutSize;
          int width = stFrameHeader.nWidth;
          int height = stFrameHeader.nHeight;

          // Image.FromStream decodes the JPEG from the start of buff; the metadata after the image
          // is left for the copy further down.
          MemoryStream ms = new MemoryStream(buff); // extra stuff after jpg image file will be ignored
          System.Drawing.Image img = System.Drawing.Image.FromStream(ms);
          Bitmap bmp = new Bitmap(img);

          int rgbbytes = 3;
          // Drops the frame when the decoded size differs from the header, Bpp is outside 3 to 4,
          // or the lengths do not fit inside buff. The image, bitmap and stream are released
          // before returning.
          if (width != bmp.Width || height != bmp.Height || stFrameHeader.Bpp < rgbbytes || stFrameHeader.Bpp > 4 ||
              ALL_XML_LENGTH < 0 || layoutSize < 0 || ALL_FRAMES_LENGTH > buff.Length ||
              (long)ALL_FRAMES_LENGTH - ALL_XML_LENGTH - layoutSize - stFrameHeaderSize < 0)
          {
            bmp.Dispose();
            img.Dispose();
            ms.Close();
            return;
          }

          // For example, uLsize 50000, XmlSize 200, LayoutSize 300 and a 64-byte header give 50000
          // - 200 - 300 - 64 = 49436 bytes of JPEG data.
          int JpgFrameLength = stFrameHeader.uLsize - ALL_XML_LENGTH - layoutSize- stFrameHeaderSize; // xml and layout data is appended after both picture frames 
          int RGBFrameLength = stFrameHeader.nWidth * stFrameHeader.nHeight * stFrameHeader.Bpp;
          // The RGB buffer has room for width*height*Bpp pixel bytes plus the tail of the source
          // frame. With 640x480 at Bpp 3 and the numbers above, that is 921600 + 564 = 922164
          // bytes.
          byte[] rgb = new byte[RGBFrameLength + ALL_FRAMES_LENGTH - JpgFrameLength]; // xml and layout data is appended after both picture frames 

          // Locks the bitmap as 24bpp RGB, so the copy below reads three bytes per pixel
          // regardless of the header's Bpp.
          BitmapData bmd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);


          IntPtr ptr = bmd.Scan0;
          // Copies width*height*3 bytes from Scan0. Any room left for a fourth byte per pixel when
          // Bpp is 4 stays zero.
          Marshal.Copy(ptr, rgb, 0, bmp.Width * bmp.Height * rgbbytes);
          bmp.UnlockBits(bmd);

          // Only frames with layout data get the XML and layout tail copied after the pixels and a
          // new uLsize. When LayoutSize is 0, the tail bytes of rgb stay zero and the header keeps
          // its original uLsize.
          if (layoutSize > 0)
          {
            stFrameHeader.uLsize = RGBFrameLength + layoutSize + ALL_XML_LENGTH; // do not include the size of the stFrameHeader structure itself
            Array.Copy(buff, JpgFrameLength, rgb, RGBFrameLength, ALL_FRAMES_LENGTH - JpgFrameLength); //add layout and xml data back
          }

          // The bitmap, image and stream are released before the handler runs; the handler only
          // receives the copied rgb array.
          bmp.Dispose();
          img.Dispose();
          ms.Close();
          dlgtOnFrameReadyRGBInst(memPosition, tracks, rgb, stFrameHeader);
        }

        if (stFrameHeader.Format == (int)MU.VideoFrameFormat.YUY2 && FrameFits(buff, stFrameHeader.nWidth, stFrameHeader.nHeight, 2))
        {
          // The output size uses the header's Bpp, while the input check above uses 2 bytes per
          // pixel for YUY2.
          int rgbFrameLength = stFrameHeader.nWidth * stFrameHeader.nHeight * stFrameHeader.Bpp;
          byte[] rgb = new byte[rgbFrameLength];
          ImageDll.Yuy2ToRgb(buff, rgb); // all the metadata (xml) is discarded
          // uLsize now covers only the pixel bytes, since no XML or layout data is carried over on
          // this path.
          stFrameHeader.uLsize = rgbFrameLength; // do not include the size of the stFrameHeader structure itself
          dlgtOnFrameReadyRGBInst(memPosition, tracks, rgb, stFrameHeader);
        }
      }
    }




    /// <summary>
    /// Checks that buff holds at least width*height*bytesPerPixel bytes. The product is computed as
    /// a long so large sizes cannot overflow int: 50000*50000*3 would wrap in int arithmetic but
    /// compares correctly here.
    /// </summary>
    private static bool FrameFits(byte[] buff, int width, int height, int bytesPerPixel)
    {
      return buff != null && width > 0 && height > 0 && (long)width * height * bytesPerPixel <= buff.Length;
    }

    CrtxApiTypes.delegateOnReceiveDVRAlarmIDMsg delegateOnReceiveDVRAlarmIDMsgInstance;
    /// <summary>
    /// Passes all seven values to the handler unchanged.
    /// </summary>
    internal void OnReceiveDVRAlarmIDMsg(int scannerCustomerNumber, int feedNum, int ScannerAlarmID, string IDVRAlarmID, string jpbPath, string VideoSourceIP, int VideoSourceChanNum)
    {
      try
      {
        delegateOnReceiveDVRAlarmIDMsgInstance(scannerCustomerNumber, feedNum, ScannerAlarmID, IDVRAlarmID, jpbPath, VideoSourceIP, VideoSourceChanNum);
      }
      catch (Exception ex)
      {
        // The exception message is read into a local and not logged or rethrown, so a handler
        // failure here is silent to the library.
        string excessage = ex.Message;
      }
    }

    public void RegisterOnReceiveDVRAlarmIDMsg(CrtxApiTypes.delegateOnReceiveDVRAlarmIDMsg method, bool active)
    {
      if (active)
      {
        delegateOnReceiveDVRAlarmIDMsgInstance = method;
      }
      else delegateOnReceiveDVRAlarmIDMsgInstance = (a, b, c, h, p, q, t) => { };
    }


    public void RegisterOnDirectMsg(CrtxApiTypes.delegateOnDirectMsg method, bool active)
    {
      if (active) delegateOnDirectMsgInstance = method;
      else delegateOnDirectMsgInstance = (a, b, c, h) => { };
    }
    CrtxApiTypes.delegateOnDirectMsg delegateOnDirectMsgInstance;
    /// <summary>
    /// No try/catch, so exceptions thrown by the handler propagate to the caller. The string and
    /// byte array are passed through unchanged.
    /// </summary>
    internal void OnDirectMsg(int senderCustomerNumber, int seconderymsgType, string str, byte[] bin)
    {
      delegateOnDirectMsgInstance(senderCustomerNumber, seconderymsgType, str, bin);
    }

    public void RegisterOnActiveMsfChanged(CrtxApiTypes.delegateOnActiveMsfChanged method, bool active)
    {

      if (active) delegateOnActiveMsfChangedInstance = method;
      else delegateOnActiveMsfChangedInstance = (a, b, c) => { };
    }
    CrtxApiTypes.delegateOnActiveMsfChanged delegateOnActiveMsfChangedInstance;
    internal void OnActiveMsfChanged(int scannerID, int feedNumber, CrtxApiTypes.MsfDesc desc)
    {
      delegateOnActiveMsfChangedInstance(scannerID, feedNumber, desc);
    }

    public void RegisterOnRelayChanged(CrtxApiTypes.delegateOnRelayChanged method, bool active)
    {

      if (active) delegateOnRelayChangedInstance = method;
      else delegateOnRelayChangedInstance = (a, b, c) => { };
    }
    CrtxApiTypes.delegateOnRelayChanged delegateOnRelayChangedInstance;
    internal void OnRelayChanged(int scannerID, int relayNumber, CrtxApiTypes.enRelayStatus newStatus)
    {
      delegateOnRelayChangedInstance(scannerID, relayNumber, newStatus);
    }

    CrtxApiTypes.delegateOnXMLMessageFromDevice delegateOnXMLMessageFromDeviceInstance;
    public void RegisterOnXMLMessageFromDevice(CrtxApiTypes.delegateOnXMLMessageFromDevice method, bool active)
    {
      if (active)
      {
        delegateOnXMLMessageFromDeviceInstance = method;
      }
      else
      {
        delegateOnXMLMessageFromDeviceInstance = (a, b, c) => { };
      }
    }
    /// <summary>
    /// The debug line substitutes "(null)" when the document or its OuterXml is null, so logging
    /// does not throw. The handler still receives the null document.
    /// </summary>
    internal void OnXMLMessageFromDevice(int scannerID, System.Xml.XmlDocument xmlDoc, byte[] buff)
    {
      MU.OutputDebugString(string.Format(CultureInfo.InvariantCulture, "OnXMLMessageFromDevice Received from scannerID: {0} xmlDoc: {1}", scannerID, xmlDoc == null || xmlDoc.OuterXml == null ? "(null)" : xmlDoc.OuterXml));
      delegateOnXMLMessageFromDeviceInstance(scannerID, xmlDoc, buff);
    }

    CrtxApiTypes.delegateOnAudioChannelStatusChanged delegateOnAudioChannelStatusChangedInstance;
    /// <summary>
    /// Public, unlike the other On methods, so code outside the library can invoke the registered
    /// audio handler directly.
    /// </summary>
    public void OnAudioChannelStatusChanged(int scannerID, int ChannelNumber, CrtxApiTypes.AudioChanDesc desc)
    {
      delegateOnAudioChannelStatusChangedInstance(scannerID, ChannelNumber, desc);
    }
    public void RegisterOnAudioChannelStatusChanged(CrtxApiTypes.delegateOnAudioChannelStatusChanged method, bool active)
    {
      if (active) delegateOnAudioChannelStatusChangedInstance = method;
      else delegateOnAudioChannelStatusChangedInstance = (a, b, c) => { };
    }

  }
}
