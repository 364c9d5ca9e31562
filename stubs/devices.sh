#!/bin/sh
# Starts the device stand-ins the GardeMex program needs, in DIR (the folder the program runs in,
# default the current one): the controller board (controllerboard.py) behind DIR/COM2 and the
# barcode reader (barcodereader.py) behind DIR/COM3, each on a socat pty pair. Place a chip in the
# reader with `echo BARCODE > DIR/chip.txt`, take it away with `rm DIR/chip.txt`; make the board
# send an error message with `echo 30 > DIR/board-error`. The DIO lines are an in-process stand-in
# (stubs/ZaltaDex/DIO.cs). Run the program with LD_PRELOAD=.../libptyshim.so so that Mono's
# SerialPort opens the ptys. Runs until interrupted; every process it started ends with it.
# usage: devices.sh [DIR]
stubs=$(cd "$(dirname "$0")" && pwd)
cd "${1:-.}" || exit 1
rm -f COM2 COM3 board.pty barcode.pty
socat pty,raw,echo=0,link=COM2 pty,raw,echo=0,link=board.pty &
pids=$!
socat pty,raw,echo=0,link=COM3 pty,raw,echo=0,link=barcode.pty &
pids="$pids $!"
trap 'kill $pids 2>/dev/null' EXIT
trap 'exit' INT TERM
while [ ! -e board.pty ] || [ ! -e barcode.pty ]; do sleep 0.1; done
python3 "$stubs/controllerboard.py" board.pty &
pids="$pids $!"
python3 "$stubs/barcodereader.py" barcode.pty chip.txt &
pids="$pids $!"
wait
