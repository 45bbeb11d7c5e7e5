#!/usr/bin/python3
# Stand-in for the JPB downloader program that CortexAPI.GetJpb hands "ip;pathOnScanner;localPath"
# with WM_COPYDATA. Its "window" is a unix socket named after its title (this program's name,
# AVCDownloader) in /tmp/win32-windows-<uid>/, where the user32 stand-in (stubs/Win32) finds it and
# writes the message: dwData (8 bytes), cbData (4 bytes), then the zero-terminated UTF-8 text.
# For each message it fetches the file from the scanner, whose files are the folder
# SCANNERS_ROOT/<ip>/ on this machine, to the local path (first to a temporary name, then renamed,
# so the file appears whole), and answers one byte (1 = handled).
# GetJpb starts <WorkingDirectory>AVCDownloader.exe when no such window is open: a link of that name
# to this file does, and SCANNERS_ROOT is then the folder scanners beside the link. A program that
# started it (with no SCANNERS_ROOT) ends it by ending.
# usage: AVCDownloader.py [SCANNERS_ROOT]
import os
import shutil
import socket
import struct
import sys


def local(path):
    return path.replace('\\', '/')


def fetch(text):
    ip, path_on_scanner, local_path = text.split(';')
    source = os.path.join(root, ip, local(path_on_scanner).replace(':', '').lstrip('/'))
    target = local(local_path)
    os.makedirs(os.path.dirname(target) or '.', exist_ok=True)
    shutil.copyfile(source, target + '.part')
    os.replace(target + '.part', target)
    print('fetched %s from %s to %s' % (path_on_scanner, ip, target), flush=True)


def read_exact(conn, n):
    data = b''
    while len(data) < n:
        part = conn.recv(n - len(data))
        if not part:
            raise ConnectionError('closed')
        data += part
    return data


title = os.path.splitext(os.path.basename(sys.argv[0]))[0]
root = sys.argv[1] if len(sys.argv) > 1 else os.path.join(os.path.dirname(os.path.abspath(sys.argv[0])), 'scanners')
parent = os.getppid()
folder = '/tmp/win32-windows-%d' % os.getuid()
os.makedirs(folder, exist_ok=True)
address = os.path.join(folder, title)
if os.path.exists(address):
    # A window of this title that answers is another instance's: that one serves the messages.
    try:
        with socket.socket(socket.AF_UNIX, socket.SOCK_STREAM) as other:
            other.connect(address)
        print('window %s already open' % title, flush=True)
        sys.exit(0)
    except OSError:
        os.remove(address)
window = socket.socket(socket.AF_UNIX, socket.SOCK_STREAM)
window.bind(address)
window.listen(4)
window.settimeout(1)
print('window %s open' % title, flush=True)
try:
    while len(sys.argv) > 1 or os.getppid() == parent:
        try:
            conn, _ = window.accept()
        except socket.timeout:
            continue
        conn.settimeout(None)
        with conn:
            try:
                # FindWindow only connects and closes: no message follows.
                dw_data, cb_data = struct.unpack('<qi', read_exact(conn, 12))
                text = read_exact(conn, cb_data).rstrip(b'\0').decode('utf-8')
            except (OSError, ConnectionError):
                continue
            try:
                fetch(text)
                answer = b'\1'
            except (OSError, ValueError) as error:
                print('message not handled: %s' % error, flush=True)
                answer = b'\0'
            try:
                conn.sendall(answer)
            except OSError:
                pass
finally:
    os.remove(address)
