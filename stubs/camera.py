#!/usr/bin/env python3
"""Stand-in for one camera of the rig, for machines without the real devices.

    python3 stubs/camera.py ADDRESS NAME SERIAL     e.g. python3 stubs/camera.py 127.0.0.2 CamA SN-A

It answers each Cam_Finder scan request (262 bytes, mode 1) broadcast to UDP port 7701 with a
scan response (262 bytes, mode 11) sent from ADDRESS to the requester's port 7711. The packet is
laid out as MainForm.DataPacketIPv4: packed, ushorts little-endian.
"""
import socket
import struct
import sys

SCAN_PORT = 7701
REPLY_PORT = 7711
# mode, packet_id, mac_addr, ip_addr, subnetmask, gateway, password, reserved1, port, status,
# device_name, reserved2, http/device/tcp/udp/upload/multicast ports, network_mode, ddns_url,
# reserved3
PACKET = struct.Struct("<B18s18s16s16s16s20sBHB10sBHHHHHHB128sB")
SCAN_REQUEST, SCAN_RESPONSE = 1, 11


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


if __name__ == "__main__":
    if len(sys.argv) != 4:
        sys.exit(__doc__)
    answer_scans(*sys.argv[1:])
