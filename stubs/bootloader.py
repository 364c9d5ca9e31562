#!/usr/bin/env python3
"""Stand-in for the controller board's serial boot loader (the device that TCUpdater `flash` programs
through FirmwareInterface.BootInterface/SerialPortBootInterface).

ROM stage: waits for the auto-baud byte 0x61 and echoes it, then echoes every byte of the boot image
while reading it as a boot table (key word 0x08AA, 8 reserved words, entry point, blocks of
size/address/data, size 0 ends), each word low byte first.
Kernel stage: commands 1F 23 <cmd>, each byte acknowledged with FF; replies 1F 23 <status> <code>
(status 0x10 = success, 0x01 = error). Echo 0x18; Prepare 0xF0 erases the flash; Load 0x33 takes a
4-byte address, a 2-byte word count, the words (high byte first) and 4 more address bytes, each
byte acknowledged; Program 0x0F writes the loaded words into erased flash. After each Program the
programmed words are written to WORDS_FILE, one "AAAAAAAA WWWW" line (hex word address, word) each.

usage: bootloader.py DEVICE WORDS_FILE [--silent]
--silent: never answer auto-baud (a board that does not respond).
"""
import os
import sys

ACK, SUCCESS, ERROR = 0xFF, 0x10, 0x01
ECHO, PREPARE, LOAD, PROGRAM = 0x18, 0xF0, 0x33, 0x0F
# error codes in the reply's 4th byte
UNKNOWN_COMMAND, NOT_ERASED, NOTHING_LOADED = 1, 2, 3


class Device:
    def __init__(self, path, words_file):
        self.fd = os.open(path, os.O_RDWR | os.O_NOCTTY)
        self.words_file = words_file
        self.flash = None   # word address -> word; None until Prepare erases it
        self.loaded = None  # (address, words) from the last Load

    def read(self):
        b = os.read(self.fd, 1)
        if not b:
            raise EOFError
        return b[0]

    def write(self, *data):
        os.write(self.fd, bytes(data))

    def echo(self):
        b = self.read()
        self.write(b)
        return b

    def acked(self):
        b = self.read()
        self.write(ACK)
        return b

    def word(self):
        return self.echo() | self.echo() << 8

    def boot(self):
        """ROM: auto-baud, then the boot table, echoing every byte; returns the kernel's entry point."""
        while self.read() != 0x61:
            pass
        self.write(0x61)
        key = self.word()
        if key != 0x08AA:
            sys.exit("bootloader: boot table key 0x%04X, not 0x08AA" % key)
        for i in range(8):
            self.word()
        entry = self.word() << 16 | self.word()
        size = self.word()
        while size:
            self.word()
            self.word()
            for i in range(size):
                self.word()
            size = self.word()
        return entry

    def reply(self, status, code=0):
        self.write(0x1F, 0x23, status, code)

    def kernel(self):
        while True:
            if self.read() != 0x1F:
                continue
            self.write(ACK)
            if self.acked() != 0x23:
                continue
            command = self.acked()
            if command == ECHO:
                self.reply(SUCCESS)
            elif command == PREPARE:
                self.flash = {}
                self.reply(SUCCESS)
            elif command == LOAD:
                address = 0
                for i in range(4):
                    address = address << 8 | self.acked()
                count = self.acked() << 8 | self.acked()
                words = [self.acked() << 8 | self.acked() for i in range(count)]
                for i in range(4):
                    self.acked()
                self.loaded = (address, words)
                self.reply(SUCCESS)
            elif command == PROGRAM:
                self.program()
            else:
                self.reply(ERROR, UNKNOWN_COMMAND)

    def program(self):
        if self.loaded is None:
            return self.reply(ERROR, NOTHING_LOADED)
        address, words = self.loaded
        if self.flash is None or any(address + i in self.flash for i in range(len(words))):
            return self.reply(ERROR, NOT_ERASED)
        for i, w in enumerate(words):
            self.flash[address + i] = w
        self.loaded = None
        with open(self.words_file, "w") as f:
            for a in sorted(self.flash):
                f.write("%08X %04X\n" % (a, self.flash[a]))
        self.reply(SUCCESS)


def main():
    device = Device(sys.argv[1], sys.argv[2])
    if "--silent" in sys.argv[3:]:
        while True:
            device.read()
    entry = device.boot()
    print("bootloader: kernel loaded, entry 0x%08X" % entry, flush=True)
    device.kernel()


if __name__ == "__main__":
    try:
        main()
    except (EOFError, OSError):  # the link closed
        pass
