#!/usr/bin/env bash
# Starts Miasto Muzyki on an Xvfb screen of a Pocket PC's size ($SCREEN, default 480x640),
# with the station servers' stand-in as its HTTP proxy, in the device folder device/.
set -eu
cd "$(dirname "$0")"
SCREEN=${SCREEN:-480x640}
case "$SCREEN" in
	480x640|640x480|480x800|800x480|240x320|320x240|240x400|400x240) ;;
	*) echo "SCREEN must be 480x640, 480x800, 240x320, 240x400 or one of them turned" >&2; exit 2 ;;
esac
dotnet build -nologo -v q -clp:ErrorsOnly MiastoMuzyki.slnx >&2

pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT

displayfile=$(mktemp)
Xvfb -displayfd 3 -nolisten tcp -screen 0 "${SCREEN}x24" 3>"$displayfile" 2>/dev/null &
pids+=($!)
while [ ! -s "$displayfile" ]; do sleep 0.1; done
export DISPLAY=":$(cat "$displayfile")"
rm -f "$displayfile"
echo "display: $DISPLAY ($SCREEN)"

port=$((20000 + RANDOM % 20000))
while (echo > "/dev/tcp/127.0.0.1/$port") 2>/dev/null; do port=$((port + 1)); done
mono stubs/StationServer/bin/Debug/net48/StationServer.exe "$port" &
pids+=($!)
until (echo > "/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done

# the Pocket PC installer put the skins into \Temp\mm_tmp; the program installs them on its first start
mkdir -p device
if [ ! -f "device/Application Data/Miasto Muzyki/images/mm.png" ]; then
	mkdir -p device/Temp
	rm -rf device/Temp/mm_tmp
	cp -r src/mm_tmp device/Temp/mm_tmp
fi

cd device
http_proxy="http://127.0.0.1:$port" LD_LIBRARY_PATH="$PWD/../stubs/native/bin" mono ../src/bin/Debug/net48/SmartDeviceProject1.exe
