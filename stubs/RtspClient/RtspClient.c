/* Replacement for the RtspClient library that MvsIp.RTSPSource imports (Run, Stop, GetCodecName),
 * for running under Mono on Linux (mapped by 002_CortexAPILib/CortexAPILib.dll.config). It reads
 * the RTSP stream with libavformat and hands each encoded frame of the first video stream to the
 * caller's callback, as FrameArrivalCallBackParam (MvsIp/IVideoReceiver.cs). MPEG-4 key frames get
 * the stream's configuration (VOS/VOL, from the SDP) in front when they do not carry it, so that a
 * decoder can start on them. */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/time.h>
#include <libavformat/avformat.h>

typedef struct {
    void *FrameData;
    unsigned int FrameSize;
    int Seconds;
    int Microseconds;
    char URL[1024];
    char CodecName[64];
} FrameArrivalCallBackParam;

typedef void (*FrameArrivedFunc)(FrameArrivalCallBackParam *frameParam);

typedef struct RtspSession {
    volatile int stop;
    char codecName[64];
    struct RtspSession *next;
} RtspSession;

/* The sessions of the Runs going on: Stop and GetCodecName may come with parameters whose Run has
 * just ended, so they touch only a session still listed. */
static RtspSession *sessions = NULL;
static pthread_mutex_t sessionsLock = PTHREAD_MUTEX_INITIALIZER;

static RtspSession *Listed(void *parameters)
{
    RtspSession *session = sessions;
    while (session != NULL && session != parameters)
        session = session->next;
    return session;
}

static int Interrupted(void *opaque)
{
    return ((RtspSession *)opaque)->stop;
}

static void Report(char *buffer, int bufferSize, const char *text)
{
    if (buffer != NULL && bufferSize > 0) {
        strncpy(buffer, text, bufferSize - 1);
        buffer[bufferSize - 1] = '\0';
    }
}

/* An MPEG-4 frame carries the configuration when it starts with a visual object sequence (B0),
 * visual object (B5), video object or video object layer (00..2F) start code. */
static int StartsWithConfig(const uint8_t *data, int size)
{
    return size >= 4 && data[0] == 0 && data[1] == 0 && data[2] == 1 &&
           (data[3] == 0xB0 || data[3] == 0xB5 || data[3] <= 0x2F);
}

/* Reads url until the stream ends, Stop is called or a read fails; *params holds the session
 * meanwhile (for Stop and GetCodecName) and is cleared before Run returns. rtcpTimeOut, in seconds,
 * bounds the wait for data when it is above 0. */
void Run(const char *url, char *buffer, int bufferSize, void **params, FrameArrivedFunc framesCallback, int rtcpTimeOut)
{
    RtspSession *session = calloc(1, sizeof(RtspSession));
    AVFormatContext *format = avformat_alloc_context();
    AVDictionary *options = NULL;
    FrameArrivalCallBackParam frameParam;
    AVPacket *packet = av_packet_alloc();
    uint8_t *frame = NULL;
    int frameCapacity = 0;
    int video, ret;

    Report(buffer, bufferSize, "");
    format->interrupt_callback.callback = Interrupted;
    format->interrupt_callback.opaque = session;
    pthread_mutex_lock(&sessionsLock);
    session->next = sessions;
    sessions = session;
    pthread_mutex_unlock(&sessionsLock);
    *params = session;

    av_dict_set(&options, "rtsp_transport", "tcp", 0);
    if (rtcpTimeOut > 0)
        av_dict_set_int(&options, "timeout", (int64_t)rtcpTimeOut * 1000000, 0);
    ret = avformat_open_input(&format, url, NULL, &options);
    av_dict_free(&options);
    if (ret < 0) {
        Report(buffer, bufferSize, av_err2str(ret));
        goto done;
    }
    if ((ret = avformat_find_stream_info(format, NULL)) < 0 ||
        (ret = av_find_best_stream(format, AVMEDIA_TYPE_VIDEO, -1, -1, NULL, 0)) < 0) {
        Report(buffer, bufferSize, av_err2str(ret));
        goto done;
    }
    video = ret;
    AVCodecParameters *codec = format->streams[video]->codecpar;
    pthread_mutex_lock(&sessionsLock);
    snprintf(session->codecName, sizeof(session->codecName), "%s", avcodec_get_name(codec->codec_id));
    pthread_mutex_unlock(&sessionsLock);

    memset(&frameParam, 0, sizeof(frameParam));
    snprintf(frameParam.URL, sizeof(frameParam.URL), "%s", url);
    snprintf(frameParam.CodecName, sizeof(frameParam.CodecName), "%s", session->codecName);

    while (!session->stop && av_read_frame(format, packet) >= 0) {
        if (packet->stream_index == video && packet->size > 0) {
            int configSize = (codec->codec_id == AV_CODEC_ID_MPEG4 && (packet->flags & AV_PKT_FLAG_KEY) &&
                              !StartsWithConfig(packet->data, packet->size)) ? codec->extradata_size : 0;
            int size = configSize + packet->size;
            struct timeval now;
            if (size > frameCapacity) {
                frameCapacity = size;
                frame = realloc(frame, frameCapacity);
            }
            if (configSize > 0)
                memcpy(frame, codec->extradata, configSize);
            memcpy(frame + configSize, packet->data, packet->size);
            gettimeofday(&now, NULL);
            frameParam.FrameData = frame;
            frameParam.FrameSize = size;
            frameParam.Seconds = (int)now.tv_sec;
            frameParam.Microseconds = (int)now.tv_usec;
            framesCallback(&frameParam);
        }
        av_packet_unref(packet);
    }

done:
    *params = NULL;
    pthread_mutex_lock(&sessionsLock);
    RtspSession **link = &sessions;
    while (*link != session)
        link = &(*link)->next;
    *link = session->next;
    pthread_mutex_unlock(&sessionsLock);
    av_packet_free(&packet);
    avformat_close_input(&format);
    free(frame);
    free(session);
}

/* Ends the Run that handed out parameters. */
void Stop(void *parameters)
{
    pthread_mutex_lock(&sessionsLock);
    RtspSession *session = Listed(parameters);
    if (session != NULL)
        session->stop = 1;
    pthread_mutex_unlock(&sessionsLock);
}

/* Copies the stream's codec name (e.g. "mpeg4"); false until Run has found the video stream. */
int GetCodecName(void *parameters, char *codecName, int bufferSize)
{
    int found = 0;
    pthread_mutex_lock(&sessionsLock);
    RtspSession *session = Listed(parameters);
    if (session != NULL && session->codecName[0] != '\0' && codecName != NULL && bufferSize > 0) {
        Report(codecName, bufferSize, session->codecName);
        found = 1;
    }
    pthread_mutex_unlock(&sessionsLock);
    return found;
}
