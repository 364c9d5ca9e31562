#!/usr/bin/env python3
"""Stand-in for the thermal cycler's controller board (a device): speaks the message format of
003_FirmwareInterface/src/FirmwareInterface/Message.cs (`#id type name params\\r`) on a pty and
answers every command of MicrocontrollerDevice from a simulated board:
- echo, getconf (1 setup, firmware version), fans (getraw F: lid fan follows `cal F`, heat sink and
  chassis fans run), ADC calibration and raw readings (getraw C/R/T);
- vacuum (vac): about 14.7 psi; with the pump on and the valve closed it falls toward 2 psi
  (below 7 within a second), with the valve open it rises back to ambient;
- temperatures (temp): with power on (temp O) in a closed-loop mode (4, or 10 = Full/Regulate)
  the controller's set point moves toward the target (temp T) at the ramp rate (temp H) and the
  chuck follows it; in mode 0 (Off/External/NONE) the TEC and heater ring follow the host's duty
  (tec, ring); mode 7 (Burn/SET_TEC_1) heats at full TEC duty; otherwise (mode 1, power off) the
  chuck drifts to ambient (23 C). temp R answers chuck, well and the controller's set point;
- EEPROM words (ee) kept in memory, erased (0xFFFF) at start, read/written between ee B and ee E;
- `rtd` messages while a display mode >= 0 is on (temp D mode [decimation]), every
  decimation x 125 ms;
- the chuck temperature written to the file chuck.txt in the working directory at every tick (the
  temperature test fixture, stubs/ftd2xx.c, reads it);
- an unsolicited `error` message (IntParameter errno) when the file board-error appears in the
  working directory (its content is the errno, 30 when empty); the file is then removed.
Commands are answered Ack then Done; an unknown name gets Nack UnknownName, a malformed message or
missing parameters Nack with the MessageErrorCodes number.
usage: controllerboard.py PTY
"""
import os
import select
import sys
import time

ACK, DONE, ERROR, NACK = 100, 101, 102, 110
UNKNOWN_NAME, INVALID_FORMAT, PARAMETER_MISSING, INVALID_PARAMETER = 10, 15, 20, 19
AMBIENT, PRESSURE, PUMPED = 23.0, 14.7, 2.0
FIRMWARE_VERSION = 112
TICK = 0.125


class Board:
    def __init__(self, send):
        self.send = send
        self.t = time.monotonic()
        self.power = False
        self.mode = 0
        self.target = 25.0
        self.setpoint = self.chuck = self.well = AMBIENT
        self.heat_rate = self.cool_rate = 2.0
        self.tec = self.ring = 0.0
        self.pump = self.valve = False
        self.vacuum = PRESSURE
        self.lid_fan = 320
        self.display, self.decimation, self.next_rtd = -1, 1, 0.0
        self.eeprom = {}
        self.ee_open = False
        self.settings = {}

    # the simulation, advanced to now before every answer and on every tick
    def advance(self):
        now = time.monotonic()
        dt, self.t = now - self.t, now
        if self.pump and not self.valve:
            self.vacuum = PUMPED + (self.vacuum - PUMPED) * pow(2.718, -dt / 0.8)
        elif self.valve:
            self.vacuum = PRESSURE + (self.vacuum - PRESSURE) * pow(2.718, -dt / 0.4)
        regulating = self.power and self.mode in (4, 10)
        if regulating:
            step = (self.heat_rate if self.target > self.setpoint else self.cool_rate) * dt
            if abs(self.target - self.setpoint) <= step:
                self.setpoint = self.target
            else:
                self.setpoint += step if self.target > self.setpoint else -step
            self.chuck += (self.setpoint - self.chuck) * min(1.0, dt / 0.5)
        else:
            duty = 0.0
            if self.power and self.mode == 0:
                duty = self.tec + 0.5 * self.ring
            elif self.power and self.mode == 7:
                duty = 1.0 + 0.5 * self.ring
            self.chuck += (4.0 * duty - (self.chuck - AMBIENT) / 20.0) * dt
            self.setpoint = self.chuck
        self.well += (self.chuck - self.well) * min(1.0, dt / 2.0)

    def duty(self):
        if self.power and self.mode in (4, 10):
            return max(-1.0, min(1.0, (self.setpoint - self.chuck) / 2.0 + (self.chuck - AMBIENT) / 80.0))
        return self.tec if self.power and self.mode == 0 else (1.0 if self.power and self.mode == 7 else 0.0)

    def tick(self):
        self.advance()
        with open('chuck.tmp', 'w') as f:
            f.write('%.3f\n' % self.chuck)
        os.replace('chuck.tmp', 'chuck.txt')
        if self.display >= 0 and self.t >= self.next_rtd:
            self.next_rtd = self.t + TICK * max(1, self.decimation)
            if self.display == 2:
                values = (self.chuck, self.well, self.chuck + 2.0 * abs(self.duty()), 0.0)
            else:
                values = (self.chuck, AMBIENT + 5.0 * abs(self.duty()), self.duty(), self.ring)
            self.send(0, 0, 'rtd', [dec(self.t)] + [dec(v) for v in values])
        if os.path.exists('board-error'):
            with open('board-error') as f:
                text = f.read().strip()
            os.remove('board-error')
            self.send(0, 0, 'error', ['i' + (text or '30')])

    # one command: returns (type, parameters)
    def command(self, name, p):
        self.advance()
        sub = p[0] if p and isinstance(p[0], str) else None
        if name == 'echo':
            return DONE, None
        if name == 'getconf':
            return DONE, ['i1', 'i%d' % FIRMWARE_VERSION]
        if name == 'fan':
            self.settings['fan%d' % p[0]] = p[1]
            return DONE, []
        if name == 'ring':
            self.ring = float(p[0])
            return DONE, []
        if name == 'tec':
            self.tec = float(p[0])
            return DONE, []
        if name == 'getraw':
            if sub == 'F':
                return DONE, ['i%d' % self.lid_fan, 'i%d' % 45, 'i%d' % 40]
            if sub == 'C':
                return DONE, ['i%d' % 1024, 'i%d' % 3]
            if sub == 'R':
                return DONE, [dec(1000.0 * (1 + 0.00385 * t)) for t in (self.chuck, self.well)]
            if sub == 'T':
                return DONE, [dec(t) for t in (self.chuck, self.well, AMBIENT)]
        if name == 'cal' and sub in ('F', 'H', 'L', 'A'):
            if sub == 'F':
                self.lid_fan = p[1]
            self.settings['cal %s %s' % (sub, p[1] if sub in 'HL' else '')] = p[1:]
            return DONE, []
        if name == 'vac':
            if sub == 'R':
                return DONE, [dec(self.vacuum)]
            if sub in ('P', 'V'):
                if sub == 'P':
                    self.pump = p[1] != 0
                else:
                    self.valve = p[1] != 0
                return DONE, []
        if name == 'ee':
            if sub == 'B':
                self.ee_open = True
                return DONE, []
            if sub == 'E':
                self.ee_open = False
                return DONE, []
            if sub in ('R', 'W'):
                if not self.ee_open or not 0 <= p[1] < 1024:
                    return ERROR, ['i1']
                if sub == 'R':
                    return DONE, ['i%d' % self.eeprom.get(p[1], 0xFFFF)]
                self.eeprom[p[1]] = p[2] & 0xFFFF
                return DONE, []
        if name == 'temp':
            if sub == 'R':
                return DONE, [dec(self.chuck), dec(self.well), dec(self.setpoint)]
            if sub == 'A':
                return DONE, [dec(AMBIENT)]
            if sub in ('O', 'S'):
                self.power = sub == 'O'
                return DONE, []
            if sub == 'T':
                self.target = float(p[1])
                return DONE, []
            if sub == 'H':
                self.heat_rate, self.cool_rate = float(p[1]), float(p[2])
                return DONE, []
            if sub == 'M':
                self.mode = p[1]
                return DONE, []
            if sub == 'D':
                self.display = p[1]
                self.decimation = p[2] if len(p) > 2 else 1
                self.next_rtd = 0.0
                return DONE, []
            if sub in ('B', 'X', 'W', 'U', 'K', 'P'):
                self.settings['temp' + sub] = p[1:]
                return DONE, []
        if name in ('echo', 'getconf', 'fan', 'ring', 'tec', 'getraw', 'cal', 'vac', 'ee', 'temp'):
            return None
        return NACK, ['i%d' % UNKNOWN_NAME]


def dec(value):
    return 'd%.3f' % value


def parse_parameter(text):
    if len(text) < 2:
        raise ValueError
    if text[0] == 'i':
        return int(text[1:])
    if text[0] == 'd':
        float(text[1:])
        return text[1:]
    if text[0] == 'c' and len(text) == 2:
        return text[1]
    raise ValueError


def main():
    fd = os.open(sys.argv[1], os.O_RDWR | os.O_NOCTTY)

    def send(op, type_, name, params):
        os.write(fd, ('#%d %d %s%s\r' % (op, type_, name or '-', ''.join(' ' + p for p in params))).encode('ascii'))

    board = Board(send)
    buffer = None
    while True:
        ready, _, _ = select.select([fd], [], [], TICK / 2)
        board.tick()
        if not ready:
            continue
        try:
            data = os.read(fd, 4096)
        except OSError:
            data = b''
        if not data:
            return
        for c in data.decode('ascii', 'replace'):
            if c == '#':
                buffer = ''
            elif c == '\r' and buffer is not None:
                answer(board, send, buffer)
                buffer = None
            elif buffer is not None:
                buffer += c


def answer(board, send, text):
    fields = text.split(' ')
    try:
        op = int(fields[0])
    except ValueError:
        return send(0, NACK, None, ['i%d' % INVALID_FORMAT])
    if len(fields) < 3 or fields[1] != '0':
        return send(op, NACK, None, ['i%d' % INVALID_FORMAT])
    try:
        params = [parse_parameter(f) for f in fields[3:]]
    except ValueError:
        return send(op, NACK, None, ['i%d' % INVALID_PARAMETER])
    try:
        result = board.command(fields[2], params)
    except (IndexError, TypeError, ValueError):
        result = None
    if result is None:
        return send(op, NACK, None, ['i%d' % PARAMETER_MISSING])
    if result[0] == NACK:
        return send(op, NACK, None, result[1])
    send(op, ACK, None, [])
    send(op, result[0], fields[2], fields[3:] if result[1] is None else result[1])


if __name__ == '__main__':
    main()
