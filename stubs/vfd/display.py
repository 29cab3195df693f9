#!/usr/bin/env python3
"""Stand-in for the VFD customer display (a device) at the far end of a serial port (a socat pty pair).

It answers the status query 1B EC with "F" (the display is working) and appends every other byte it receives
(the clear command 1B EB, text, hex bytes) to a record file, where a test or a person can read it.
Usage: display.py PEER_PTY RECORD_FILE
"""
import os
import sys

STATUS = b"\x1b\xec"


def main(peer, record):
    fd = os.open(peer, os.O_RDWR | os.O_NOCTTY)
    pending = b""
    while True:
        pending += os.read(fd, 1024)
        received = b""
        while pending:
            if pending.startswith(STATUS):
                os.write(fd, b"F")
                pending = pending[len(STATUS):]
            elif pending == STATUS[:1]:
                break  # an ESC whose next byte has not arrived yet
            else:
                received += pending[:1]
                pending = pending[1:]
        if received:
            with open(record, "ab") as out:
                out.write(received)


if __name__ == "__main__":
    main(sys.argv[1], sys.argv[2])
