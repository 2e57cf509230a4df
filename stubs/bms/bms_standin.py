#!/usr/bin/env python3
"""Stand-in for the battery management system (a device), not part of the tool.

It opens a pseudo-terminal, links its slave side at the path given on the command line and
answers there as one BMS over Modbus RTU: function 0x03 reads and 0x10 writes on its register
map, 0x14 reads of the event log, and the firmware-upgrade conversation that starts when 1 is
written to 0x790C. What the tool writes it keeps and reads back.

    bms_standin.py /tmp/ttyBMS [--address 1] [--type 77] [--events 25] [--garble N]

It prints each upgrade line it receives with its answer, and each frame it could not read.
"""
import argparse
import datetime
import os
import select
import signal
import sys
import time
import tty

GAP = 0.02  # a frame ends after this many seconds of silence


def crc16(data):
    crc = 0xFFFF
    for b in data:
        crc ^= b
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return crc


def with_crc(body):
    crc = crc16(body)
    return bytes(body) + bytes([crc & 0xFF, crc >> 8])


def srecord_ok(line):
    """An S-record is valid when its bytes after the type, checksum included, sum to 0xFF."""
    line = line.strip()
    if len(line) < 4 or line[0] != "S" or len(line) % 2:
        return False
    try:
        raw = bytes.fromhex(line[2:])
    except ValueError:
        return False
    return raw[0] == len(raw) - 1 and sum(raw) & 0xFF == 0xFF


class Bms:
    def __init__(self, address, vtype, events, garble=0):
        self.address = address
        self.garble = garble
        self.regs = {}
        self.upgrading = False
        self.upgrade_lines = []
        ov = {0: 1, 1: 5234, 2: 10150, 3: 87, 5: 5760, 6: 1000, 7: 1500, 16: 1, 17: 2, 19: 0x1021, 37: 75}
        for i in range(39):
            self.regs[0x0001 + i] = ov.get(i, 0)
        self.regs[0x0100] = (2 << 8) | vtype
        self.regs[0x0101] = 7
        faults = [(5, 3, 0, 1, 36500), (9, 2, 0, 2, 110), (0x11, 1, 10, 0, 0)]
        for i in range(60):
            self.regs[0x0200 + i] = 0
        for n, (code, level, dev, csc, value) in enumerate(faults):
            self.regs[0x0200 + 3 * n] = (code << 8) | level
            self.regs[0x0201 + 3 * n] = (dev << 8) | csc
            self.regs[0x0202 + 3 * n] = value
        for i in range(32):
            self.regs[0x1000 + i] = 32000 + 37 * ((i * 7) % 16)
            self.regs[0x2000 + i] = 70 + (i * 5) % 9
        for i in range(2):
            self.regs[0x3000 + i] = 80 + i
            self.regs[0x4000 + i] = 72 + i
        for a in range(0x7000, 0x7A00):
            self.regs[a] = 100 + (a & 0xFF)
        for a in range(0x7200, 0x73A4):
            self.regs[a] = (a - 0x7200) % 100
        now = datetime.datetime.now()
        for i, v in enumerate((now.year, now.month, now.day, now.hour, now.minute, now.second)):
            self.regs[0x7900 + i] = v
        self.events = []
        for n in range(events):
            code = (5, 9, 3, 0x11, 0x20, 1)[n % 6]
            self.events.append(bytes([24, 1 + n % 12, 1 + n % 28, n % 24, n % 60, (n * 7) % 60,
                                      code, n % 4, (n % 10) + 1, n % 16 + 1, 0x0E, 0x42]))

    def handle(self, frame):
        """Answers one received frame; returns the bytes to send, or a list of (delay, bytes)."""
        if self.upgrading:
            line = frame.decode("ascii", "replace").strip()
            self.upgrade_lines.append(line)
            ok = srecord_ok(line) and len(self.upgrade_lines) != self.garble
            print("upgrade %s %s" % (line, "*" if ok else "E"), flush=True)
            if not ok:
                return b"E\r\n"
            if line.startswith("S9"):
                self.upgrading = False
            return b"*\r\n"
        if len(frame) < 4 or crc16(frame[:-2]) != frame[-2] | (frame[-1] << 8):
            print("noise %s" % frame.decode("ascii", "replace"), flush=True)
            return None
        if frame[0] != self.address:
            return None
        code = frame[1]
        if code == 0x03 and len(frame) == 8:
            start = (frame[2] << 8) | frame[3]
            count = (frame[4] << 8) | frame[5]
            body = bytearray([self.address, 0x03, count * 2])
            for a in range(start, start + count):
                v = self.regs.get(a, 0)
                body += bytes([v >> 8, v & 0xFF])
            return with_crc(body)
        if code == 0x10 and len(frame) >= 9:
            start = (frame[2] << 8) | frame[3]
            count = (frame[4] << 8) | frame[5]
            data = frame[7:7 + 2 * count]
            for i in range(count):
                self.regs[start + i] = (data[2 * i] << 8) | data[2 * i + 1]
            reply = with_crc(frame[:6])
            if start <= 0x790C < start + count and self.regs[0x790C] == 1:
                self.regs[0x790C] = 0
                self.upgrading = True
                self.upgrade_lines = []
                print("upgrade mode", flush=True)
                return [(0, reply), (0.3, b"u\r\n")]
            return reply
        if code == 0x14 and len(frame) == 12:
            record = (frame[6] << 8) | frame[7]
            first = record // 6
            body = bytearray([self.address, 0x14, 122, 121, 6])
            for n in range(first, first + 10):
                if n < len(self.events):
                    body += self.events[n]
                else:
                    body += bytes([0xFF] * 12)
            return with_crc(body)
        return with_crc(bytes([self.address, code | 0x80, 0x01]))


def main():
    ap = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    ap.add_argument("path")
    ap.add_argument("--address", type=int, default=1)
    ap.add_argument("--type", type=int, default=77)
    ap.add_argument("--events", type=int, default=25)
    ap.add_argument("--garble", type=int, default=0, help="answer E once to the Nth upgrade line, as line noise would")
    args = ap.parse_args()

    bms = Bms(args.address, args.type, args.events, args.garble)
    master, slave = os.openpty()
    tty.setraw(slave)
    name = os.ttyname(slave)
    if os.path.lexists(args.path):
        os.unlink(args.path)
    os.symlink(name, args.path)

    def stop(*_):
        if os.path.islink(args.path) and os.readlink(args.path) == name:
            os.unlink(args.path)
        sys.exit(0)

    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)
    print("BMS stand-in on %s (%s), address %d, type %d" % (args.path, name, args.address, args.type), flush=True)

    buf = b""
    while True:
        ready, _, _ = select.select([master], [], [], GAP if buf else None)
        if ready:
            buf += os.read(master, 4096)
            continue
        frame, buf = buf, b""
        answer = bms.handle(frame)
        if answer is None:
            continue
        if isinstance(answer, bytes):
            answer = [(0, answer)]
        for delay, data in answer:
            time.sleep(delay)
            os.write(master, data)


if __name__ == "__main__":
    main()
