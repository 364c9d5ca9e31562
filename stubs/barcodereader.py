#!/usr/bin/env python3
"""Stand-in for the barcode reader over the chuck (a device) on a pty: on each trigger
(SYN 'T' CR, sent by ZaltaDex.BarcodeReader.GetBarcode) it answers the barcode of the chip placed
in it, ended by CR LF, and nothing when no chip is placed. A chip is placed by writing its barcode
into CHIPFILE and taken away by removing the file (or emptying it).
usage: barcodereader.py PTY CHIPFILE
"""
import os
import sys

TRIGGER = b'\x16T\r'


def main():
    fd = os.open(sys.argv[1], os.O_RDWR | os.O_NOCTTY)
    received = b''
    while True:
        try:
            data = os.read(fd, 256)
        except OSError:
            return
        if not data:
            return
        received = (received + data)[-len(TRIGGER):]
        if received == TRIGGER:
            received = b''
            try:
                with open(sys.argv[2]) as f:
                    barcode = f.read().strip()
            except OSError:
                barcode = ''
            if barcode:
                os.write(fd, barcode.encode('ascii') + b'\r\n')


if __name__ == '__main__':
    main()
