#!/usr/bin/env bash
# Сборка и запуск. ./run.sh — программа с имитатором регистратора (stubs/recorder.py);
# ./run.sh test — сборка и тесты. Без дисплея всё идёт под xvfb-run.
set -e
cd "$(dirname "$0")"
mkdir -p bin
gcc -shared -fPIC -o bin/ptyfix.so stubs/ptyfix.c -ldl
export MONO_IOMAP=all LD_PRELOAD="$PWD/bin/ptyfix.so"
# -noreset: без него Xvfb перезапускается, когда отключается последний клиент, и Mono под
# нагрузкой не открывает дисплей (все тесты окон падают разом)
x=""; [ -n "$DISPLAY" ] || x="xvfb-run -a -s -noreset"
if [ "$1" = test ]; then exec $x dotnet test SELVETIX.slnx; fi
dotnet build SELVETIX.csproj
python3 stubs/recorder.py & rec=$!
trap 'kill $rec' EXIT
# программа читает список портов при старте: ждём, пока имитатор создаст свой порт
while [ ! -e /dev/ttyUSB0 ]; do kill -0 $rec; sleep 0.2; done
$x mono bin/Debug/net48/SELVETIX.exe
