#!/bin/sh
# Starts the boot-loader stand-in (bootloader.py) on a socat pty pair: DIR/COM<PORT> is the end that
# TCUpdater opens when run in DIR, DIR/bootloader.pty the stand-in's end. The programmed words go to
# DIR/programmed.txt. Runs until interrupted (both processes end with it); --silent never answers
# auto-baud.
# usage: bootloader.sh DIR PORT [--silent]
dir=$1 port=$2
shift 2
rm -f "$dir/COM$port" "$dir/bootloader.pty"
socat pty,raw,echo=0,link="$dir/COM$port" pty,raw,echo=0,link="$dir/bootloader.pty" &
link=$!
trap 'kill $link $device 2>/dev/null' EXIT
trap 'exit' INT TERM
while [ ! -e "$dir/bootloader.pty" ]; do sleep 0.1; done
python3 "$(dirname "$0")/bootloader.py" "$dir/bootloader.pty" "$dir/programmed.txt" "$@" &
device=$!
wait $device
