#!/usr/bin/python3
# Stand-in for an RTSP camera: serves the MPEG-4 (part 2) video of an MP4 file (e.g. made with
# `ffmpeg -loop 1 -i picture.png -t 20 -r 10 -c:v mpeg4 stream.mp4`) over RTSP on 127.0.0.1, in
# real time, with GStreamer's RTSP server (Debian: gir1.2-gst-rtsp-server-1.0, python3-gi,
# gstreamer1.0-plugins-good). Each client gets the stream from its start.
# usage: rtsp_camera.py STREAM.mp4 [PORT] [PATH]   ->   rtsp://127.0.0.1:PORT/PATH
import sys
import gi
gi.require_version('Gst', '1.0')
gi.require_version('GstRtspServer', '1.0')
from gi.repository import Gst, GstRtspServer, GLib

stream = sys.argv[1]
port = sys.argv[2] if len(sys.argv) > 2 else '8554'
path = sys.argv[3] if len(sys.argv) > 3 else 'cam'

Gst.init(None)
server = GstRtspServer.RTSPServer()
server.set_address('127.0.0.1')
server.set_service(port)
factory = GstRtspServer.RTSPMediaFactory()
# The payloader repeats the stream configuration (VOS/VOL) every second.
factory.set_launch('( filesrc location="%s" ! qtdemux ! rtpmp4vpay name=pay0 pt=96 config-interval=1 )'
                   % stream.replace('"', ''))
server.get_mount_points().add_factory('/' + path, factory)
server.attach(None)
print('rtsp://127.0.0.1:%s/%s' % (port, path), flush=True)
GLib.MainLoop().run()
