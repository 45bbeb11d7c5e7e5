// Live video and audio requests of the Cortex manager stand-in (see Program.cs), apart from
// Handlers.cs and added to its table when the stand-in starts (AlarmsRulesMaps.cs).
// StartLiveVideoMsg is passed on to the viewer as REQ_LIVE_VIDEO (PrepareForLiveVideo, with the
// feed's size and, when its Feed has RTSPSupported="1", the stream's FeedVideoURL); the viewer's
// acknowledgement, with the channel it accepts the video on, answers the request.
// StopLiveVideoMsg goes back as STOP_RECEIVING_VIDEO. Overlay, video size and frame rate are kept
// on the Feed (Overlay, VideoSize, DFR of MaxDFR); audio sessions and channels are answered from the
// Device (AudioBitsPerSample, AudioSamplesPerSecond, AudioChannel elements).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using LorbeDex;

namespace CortexManager
{
    partial class Program
    {
        static readonly Dictionary<string, Handler> LiveVideoHandlers = new Dictionary<string, Handler>
        {
            { "StartLiveVideoMsg", OnStartLiveVideo },
            { "AckMsg", OnViewerAck },
            { "StopLiveVideoMsg", OnStopLiveVideo },
            { "HideShowOverlayMsg", (s, r, b) => SetFeed(s, r, r, "Overlay", (string)r.Element("ShowOverlay")) },
            { "SetVideoSize", (s, r, b) => SetFeed(s, r, r.Element("FeedID"), "VideoSize", (string)r.Element("VideoSize")) },
            { "ChangeFrameRateMsg", OnChangeFrameRate },
            { "AudioSessionStart", OnAudioSession },
            { "AudioSessionStop", OnAudioSession },
            { "GetAudioChansMsg", OnGetAudioChannels },
        };

        // PrepareForLiveVideo session ID -> the viewer's StartLiveVideoMsg it answers.
        static readonly Dictionary<string, XElement> sPendingLiveVideo = new Dictionary<string, XElement>();
        static int sLiveVideoSessionID = 1000;

        static void OnStartLiveVideo(Session session, XElement request, byte[] bin)
        {
            XElement feed = Feed(request.Element("FeedID"));
            if (feed == null)
            {
                Reply(session, request, MU.API_ERR_NO_SUCH_FEED);
                return;
            }
            string id = (++sLiveVideoSessionID).ToString();
            sPendingLiveVideo[id] = request;
            session.Send(MU.MSG_PREPARE_FOR_VIDEO, new XElement("PrepareForLiveVideoMsg",
                new XElement("SessionID", id),
                new XElement("CustomerNumber", (string)feed.Parent.Attribute("CustomerNumber")),
                new XElement("FeedNumber", (string)feed.Attribute("FeedNumber")),
                new XElement("Width", (string)feed.Attribute("VideoSizeX")),
                new XElement("Height", (string)feed.Attribute("VideoSizeY")),
                new XElement("RTSPSupported", (string)feed.Attribute("RTSPSupported") ?? "0"),
                new XElement("IP", (string)feed.Parent.Attribute("IP")),
                new XElement("FeedVideoURL", (string)feed.Attribute("FeedVideoURL") ?? ""),
                new XElement("FrameSize", (string)request.Element("FrameSize"))));
        }

        static void OnViewerAck(Session session, XElement ack, byte[] bin)
        {
            XElement request;
            string id = (string)ack.Element("SessionID") ?? "";
            if ((string)ack.Element("MessageType") != MU.XML_START_RECEIVING_LIVE_VIDEO || !sPendingLiveVideo.TryGetValue(id, out request))
            {
                Log("acknowledgement of nothing asked: " + ack.ToString(SaveOptions.DisableFormatting));
                return;
            }
            sPendingLiveVideo.Remove(id);
            string channel = (string)ack.Element("AcceptingChannel");
            SetAttribute(Feed(request.Element("FeedID")), "LiveVideoChannel", channel);
            Reply(session, request, 0, new XElement("AcceptingChannel", channel));
        }

        static void OnStopLiveVideo(Session session, XElement request, byte[] bin)
        {
            XElement feed = Feed(request.Element("FeedID"));
            if (SetAttribute(feed, "LiveVideoChannel", null) == null)
                return;
            session.Send(MU.MSG_STOP_RECEIVING_VIDEO, new XElement("StopReceivingVideoMsg",
                new XElement("CustomerNumber", (string)feed.Parent.Attribute("CustomerNumber")),
                new XElement("FeedNumber", (string)feed.Attribute("FeedNumber")),
                new XElement("RTSPSupported", (string)feed.Attribute("RTSPSupported") ?? "0"),
                new XElement("FeedVideoURL", (string)feed.Attribute("FeedVideoURL") ?? "")));
        }

        static void OnChangeFrameRate(Session session, XElement request, byte[] bin)
        {
            XElement feed = Feed(request.Element("FeedID"));
            if (feed == null)
            {
                Reply(session, request, MU.API_ERR_NO_SUCH_FEED);
                return;
            }
            int max = (int?)feed.Attribute("MaxDFR") ?? 25;
            int dfr = ((int?)feed.Attribute("DFR") ?? max) + ((string)request.Element("Change") == "increase" ? 1 : -1);
            dfr = System.Math.Max(1, System.Math.Min(max, dfr));
            SetAttribute(feed, "DFR", dfr.ToString());
            Reply(session, request, 0, new XElement("CurrentDFR", dfr), new XElement("MaxDFR", max));
        }

        static void OnAudioSession(Session session, XElement request, byte[] bin)
        {
            XElement device = Device(request);
            if (device == null)
            {
                Reply(session, request, 1);
                return;
            }
            SetAttribute(device, "AudioSession" + (string)request.Element("SessionType"), request.Name == "AudioSessionStart" ? (string)request.Element("ViewerIP") : null);
            Reply(session, request, 0,
                new XElement("IP", (string)device.Attribute("IP")),
                new XElement("BitsPerSample", (string)device.Attribute("AudioBitsPerSample") ?? "16"),
                new XElement("SamplesPerSecond", (string)device.Attribute("AudioSamplesPerSecond") ?? "8000"));
        }

        static void OnGetAudioChannels(Session session, XElement request, byte[] bin)
        {
            XElement device = Device(request);
            if (device == null)
            {
                Reply(session, request, 1);
                return;
            }
            Reply(session, request, 0, device.Elements("AudioChannel").Select(c =>
                new XElement((string)c.Attribute("Type") == "Speaker" ? "AudioDeviceSpeakerChannel" : "AudioDeviceMicChannel",
                    new XElement("AudioChannelNumber", (string)c.Attribute("Number")),
                    new XElement("AudioChannelNickname", (string)c.Attribute("Nickname")),
                    new XElement("AudioChannelStatus", (string)c.Attribute("Status")))));
        }
    }
}
