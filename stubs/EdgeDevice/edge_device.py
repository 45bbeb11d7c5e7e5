#!/usr/bin/python3
# Stand-in for an edge device (scanner) that a rules manager reaches directly, with no manager in
# between (RulesManagerConnectorDirectEdgeDevice). It listens on 127.0.0.1 and speaks the Cortex
# framing of LorbeDex.MU.PrepareMessage (32-byte header, ASCII XML, binary part). Once a client is
# connected it sends its StatusMsg (device, feeds with presets, relays) every few seconds, answers
# the MSF list and MSF get requests, and applies set, remove, remove-all and multi-preset commands
# to the rule files it keeps in its data file (written back after each change).
# usage: edge_device.py DATAFILE [PORT] [--silent-after SECONDS]
#   PORT 0 picks a free port; the port is printed on the first line of output.
#   --silent-after: stop sending anything after that many seconds (the connection stays open).
import base64
import json
import re
import socket
import struct
import sys
import threading
import time
import xml.etree.ElementTree as ET

# Message types, as MU's MSG_* constants name them (CortexMessageType SETUP, CFG_SENSOR_NUM and
# SCANNER_MODULE_MSG: what the client hands to the direct connector).
MSG_UNIT_SETUP = 19         # the StatusMsg
MSG_DEVICE_MSF_LIST = 89
MSG_SET_MSF = 101           # e_MsgType_SetMSFMsg: also the type of the MSF sent back

args = [a for a in sys.argv[1:] if not a.startswith('--')]
silent_after = None
if '--silent-after' in sys.argv:
    silent_after = float(sys.argv[sys.argv.index('--silent-after') + 1])
    args.remove(sys.argv[sys.argv.index('--silent-after') + 1])
data_file = args[0]
port = int(args[1]) if len(args) > 1 else 0
with open(data_file, encoding='utf-8') as f:
    device = json.load(f)
lock = threading.Lock()
started = time.time()


def save():
    with open(data_file, 'w', encoding='utf-8') as f:
        json.dump(device, f, indent=1, ensure_ascii=False)


def silent():
    return silent_after is not None and time.time() - started > silent_after


def frame(msg_type, xml, binary=b''):
    body = xml.encode('ascii', 'replace')
    header = struct.pack('<4BIHHHHBBHHHH2xI', 2, 7, 1, 1, 32 + len(body) + len(binary),
                         0, device['CustomerNumber'], msg_type, len(body) & 0xFFFF, 0, 0,
                         0, 0, 0, len(body) >> 16, 0)
    return header + body + binary


def read_exact(conn, n):
    data = b''
    while len(data) < n:
        part = conn.recv(n - len(data))
        if not part:
            raise ConnectionError('closed')
        data += part
    return data


def text(element, tag, default=''):
    found = element.find('.//' + tag)
    return found.text.strip() if found is not None and found.text else default


def status_xml():
    feeds = ''.join(
        '<Feed><FeedNumber>%d</FeedNumber><FeedNickname>%s</FeedNickname><Status>%s</Status>'
        '<NumberOfSceneSwitchSupported>%d</NumberOfSceneSwitchSupported>'
        '<MultiPresetEnabled>%s</MultiPresetEnabled></Feed>'
        % (f['FeedNumber'], f['FeedNickname'], f['Status'], f['NumberOfPresets'], f['MultiPresetEnabled'])
        for f in device['Feeds'])
    relays = ''.join('<RelayOut><Number>%d</Number><RelayStatus>%s</RelayStatus></RelayOut>'
                     % (r['Number'], r['RelayStatus']) for r in device['Relays'])
    return ('<?xml version="1.0" encoding="utf-8"?><StatusMsg><DeviceType>%s</DeviceType>'
            '<DeviceName>%s</DeviceName><CustomerNumber>%d</CustomerNumber><VersionNumber>%s</VersionNumber>'
            '<MSFListSupport>Yes</MSFListSupport><NumberOfFeeds>%d</NumberOfFeeds>%s'
            '<RelayActive>%s</RelayActive><NumOfRelays>%d</NumOfRelays>%s</StatusMsg>'
            % (device['DeviceType'], device['DeviceName'], device['CustomerNumber'], device['VersionNumber'],
               len(device['Feeds']), feeds, 'Yes' if device['Relays'] else 'No', len(device['Relays']), relays))


def msf_list_xml():
    feeds = ''
    for f in device['Feeds']:
        msfs = ''.join('<MSF><MSFName>%s</MSFName><MsfID>%s</MsfID><Preset>%d</Preset></MSF>'
                       % (r['MSFName'], r['MsfID'], r['Preset'])
                       for r in device['RuleFiles'] if r['FeedNumber'] == f['FeedNumber'])
        feeds += ('<Feed><FeedID><CustomerNumber>%d</CustomerNumber><FeedNumber>%d</FeedNumber></FeedID>%s</Feed>'
                  % (device['CustomerNumber'], f['FeedNumber'], msfs))
    return '<?xml version="1.0" encoding="utf-8"?><DeviceMSFListMsg><SessionID>0</SessionID>%s</DeviceMSFListMsg>' % feeds


def feed_of(number):
    return next((f for f in device['Feeds'] if f['FeedNumber'] == number), None)


def handle(conn, send, xml, binary):
    doc = ET.fromstring(re.sub(r'^<\?xml[^>]*\?>', '', xml.strip()))
    root = doc.tag
    if root == 'GetDeviceMSFListMsg':
        send(MSG_DEVICE_MSF_LIST, msf_list_xml())
    elif root == 'GetMSFMsg':
        feed, preset, name = int(text(doc, 'FeedNumber')), int(text(doc, 'Preset', '-1')), text(doc, 'MSFName')
        for r in device['RuleFiles']:
            if r['FeedNumber'] == feed and r['Preset'] == preset and r['MSFName'] == name:
                category = '<MsgCategory>%s</MsgCategory>' % text(doc, 'MsgCategory')
                reply = re.sub(r'(<MSFMsg[^>]*>)', r'\1' + category, r['Xml'], count=1)
                send(MSG_SET_MSF, reply, base64.b64decode(r['Ims']))
    elif root == 'MSFMsg':
        rule = {'FeedNumber': int(text(doc.find('FeedID'), 'FeedNumber')), 'Preset': int(text(doc, 'Preset', '-1')),
                'MSFName': text(doc, 'MSFName'), 'MsfID': text(doc, 'MsfID'), 'Xml': xml,
                'Ims': base64.b64encode(binary).decode('ascii')}
        device['RuleFiles'] = [r for r in device['RuleFiles'] if not (
            r['FeedNumber'] == rule['FeedNumber'] and r['Preset'] == rule['Preset'] and r['MSFName'] == rule['MSFName'])]
        device['RuleFiles'].append(rule)
        save()
    elif root == 'DeleteMsfMsg':
        feed, preset, msf_id, name = int(text(doc, 'FeedNumber')), int(text(doc, 'Preset', '-1')), text(doc, 'MsfID'), text(doc, 'MSFName')
        device['RuleFiles'] = [r for r in device['RuleFiles'] if not (
            r['FeedNumber'] == feed and r['Preset'] == preset and (r['MsfID'] == msf_id or r['MSFName'] == name))]
        save()
    elif root == 'DeleteAllMsfMsg':
        feed, preset = int(text(doc, 'FeedNumber')), int(text(doc, 'Preset', '-1'))
        device['RuleFiles'] = [r for r in device['RuleFiles'] if not (r['FeedNumber'] == feed and r['Preset'] == preset)]
        save()
    elif root == 'MultiPresetMsg':
        feed = feed_of(int(text(doc, 'FeedNumber')))
        if feed:
            feed['MultiPresetEnabled'] = 'Yes' if text(doc, 'Enabled').lower() == 'yes' else 'No'
            save()
    elif root == 'MultiPresetResetMsg':
        # A reset turns multi-preset off and drops the feed's per-preset rule files.
        number = int(text(doc, 'FeedNumber'))
        feed = feed_of(number)
        if feed:
            feed['MultiPresetEnabled'] = 'No'
            device['RuleFiles'] = [r for r in device['RuleFiles'] if not (r['FeedNumber'] == number and r['Preset'] >= 0)]
            save()
    elif root in ('DisconnectMSG', 'Disconnect'):
        conn.close()


def serve(conn):
    send_lock = threading.Lock()
    open_ = [True]

    def send(msg_type, xml, binary=b''):
        if silent():
            return
        with send_lock:
            conn.sendall(frame(msg_type, xml, binary))

    def status_loop():
        while open_[0]:
            try:
                with lock:
                    xml = status_xml()
                send(MSG_UNIT_SETUP, xml)
            except OSError:
                break
            time.sleep(device.get('StatusSeconds', 3))

    threading.Thread(target=status_loop, daemon=True).start()
    try:
        while True:
            header = read_exact(conn, 32)
            if header[:4] != b'\x02\x07\x01\x01':
                break
            length = struct.unpack_from('<I', header, 4)[0]
            offset = struct.unpack_from('<H', header, 14)[0] | struct.unpack_from('<H', header, 24)[0] << 16
            body = read_exact(conn, length - 32)
            with lock:
                handle(conn, send, body[:offset].decode('ascii', 'replace'), body[offset:])
    except (OSError, ConnectionError):
        pass
    finally:
        open_[0] = False
        conn.close()


server = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
server.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
server.bind(('127.0.0.1', port))
server.listen(4)
print(server.getsockname()[1], flush=True)
while True:
    connection, _ = server.accept()
    threading.Thread(target=serve, args=(connection,), daemon=True).start()
