#!/usr/bin/env python3
"""Stand-in for one camera of the rig, for machines without the real devices.

    python3 stubs/camera.py ADDRESS NAME SERIAL     e.g. python3 stubs/camera.py 127.0.0.2 CamA SN-A

It answers each Cam_Finder scan request (262 bytes, mode 1) broadcast to UDP port 7701 with a
scan response (262 bytes, mode 11) sent from ADDRESS to the requester's port 7711. The packet is
laid out as MainForm.DataPacketIPv4: packed, ushorts little-endian.

It also serves its video on ADDRESS, TCP port 554, over RTSP (OPTIONS, DESCRIBE, SETUP, PLAY,
TEARDOWN) for any URL: on PLAY it starts ffmpeg, which sends its moving test pattern as MPEG-TS in
RTP to the client port given in SETUP, and it ends ffmpeg on TEARDOWN or when the connection
closes.
"""
import ctypes
import re
import signal
import socket
import socketserver
import struct
import subprocess
import sys
import threading

SCAN_PORT = 7701
REPLY_PORT = 7711
# mode, packet_id, mac_addr, ip_addr, subnetmask, gateway, password, reserved1, port, status,
# device_name, reserved2, http/device/tcp/udp/upload/multicast ports, network_mode, ddns_url,
# reserved3
PACKET = struct.Struct("<B18s18s16s16s16s20sBHB10sBHHHHHHB128sB")
SCAN_REQUEST, SCAN_RESPONSE = 1, 11
RTSP_PORT = 554
PR_SET_PDEATHSIG = 1
prctl = ctypes.CDLL(None).prctl


def field(text, size):
    # One byte is kept for the zero terminator that the program reads up to.
    return text.encode("ascii")[:size - 1]


def scan_response(address, name, serial):
    mac = "00:00:" + ":".join("%02x" % int(part) for part in address.split("."))
    return PACKET.pack(SCAN_RESPONSE, field(serial, 18), field(mac, 18), field(address, 16),
                       b"255.0.0.0", b"", b"", 0, 0, 0, field(name, 10), 0,
                       0, 0, 0, 0, 0, 0, 0, b"", 0)


def answer_scans(address, name, serial):
    listener = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
    # Several stand-ins bind the port at once, and each gets the broadcast.
    listener.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    listener.bind(("", SCAN_PORT))
    sender = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
    sender.bind((address, 0))
    response = scan_response(address, name, serial)
    print(f"{name} ({serial}) answering scans on {address}", flush=True)
    while True:
        data, (requester, _) = listener.recvfrom(2048)
        if len(data) == PACKET.size and data[0] == SCAN_REQUEST:
            sender.sendto(response, (requester, REPLY_PORT))


class RtspSession(socketserver.StreamRequestHandler):
    """One RTSP connection: each request is answered in turn, with its CSeq."""

    def handle(self):
        self.stream = None
        try:
            while True:
                request = self.rfile.readline().decode("ascii", "replace").split()
                if not request:
                    break
                headers = {}
                for line in iter(self.rfile.readline, b"\r\n"):
                    if not line:
                        return
                    key, _, value = line.decode("ascii", "replace").partition(":")
                    headers[key.strip().lower()] = value.strip()
                if not self.answer(request[0], request[1], headers):
                    break
        finally:
            self.stop_stream()

    def answer(self, method, url, headers):
        extra, body = [], ""
        if method == "OPTIONS":
            extra.append("Public: OPTIONS, DESCRIBE, SETUP, PLAY, TEARDOWN")
        elif method == "DESCRIBE":
            body = (f"v=0\r\no=- 0 0 IN IP4 {self.server.address}\r\ns={self.server.name}\r\n"
                    "c=IN IP4 0.0.0.0\r\nt=0 0\r\nm=video 0 RTP/AVP 33\r\n"
                    "a=rtpmap:33 MP2T/90000\r\na=control:*\r\n")
            extra += ["Content-Type: application/sdp", f"Content-Base: {url}"]
        elif method == "SETUP":
            port = re.search(r"client_port=(\d+)", headers.get("transport", ""))
            if not port:
                return self.reply(headers, "461 Unsupported Transport")
            self.client_port = int(port.group(1))
            extra += ["Session: %08x;timeout=60" % id(self),
                      f"Transport: RTP/AVP;unicast;client_port={self.client_port}-{self.client_port + 1}"]
        elif method == "PLAY":
            if not hasattr(self, "client_port"):
                return self.reply(headers, "455 Method Not Valid in This State")
            self.stop_stream()
            client = self.client_address[0]
            self.stream = subprocess.Popen(
                ["ffmpeg", "-nostdin", "-loglevel", "error", "-re", "-f", "lavfi",
                 "-i", "testsrc=size=640x360:rate=15", "-c:v", "mpeg2video", "-f", "rtp_mpegts",
                 f"rtp://{client}:{self.client_port}?localaddr={self.server.address}"],
                # ffmpeg ends with the thread that started it, so with the connection, even
                # when the stand-in itself is killed.
                preexec_fn=lambda: prctl(PR_SET_PDEATHSIG, signal.SIGTERM))
            extra.append("Session: %08x" % id(self))
        elif method == "TEARDOWN":
            self.stop_stream()
            self.reply(headers, "200 OK")
            return False
        else:
            return self.reply(headers, "405 Method Not Allowed")
        return self.reply(headers, "200 OK", extra, body)

    def reply(self, headers, status, extra=(), body=""):
        lines = [f"RTSP/1.0 {status}", "CSeq: " + headers.get("cseq", "0"), *extra]
        if body:
            lines.append(f"Content-Length: {len(body)}")
        self.wfile.write(("\r\n".join(lines) + "\r\n\r\n" + body).encode("ascii"))
        return True

    def stop_stream(self):
        if self.stream:
            self.stream.terminate()
            self.stream.wait()
            self.stream = None


class RtspServer(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def serve_stream(address, name):
    server = RtspServer((address, RTSP_PORT), RtspSession)
    server.address, server.name = address, name
    threading.Thread(target=server.serve_forever, daemon=True).start()


if __name__ == "__main__":
    if len(sys.argv) != 4:
        sys.exit(__doc__)
    serve_stream(*sys.argv[1:3])
    answer_scans(*sys.argv[1:])
