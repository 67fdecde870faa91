#!/bin/bash
# Сборка и запуск программы со стендами ГИС ЖКХ (127.0.0.1:8888) и handler.ashx (127.0.0.1:8889):
#   stubs/start.sh [параметры RSO_GIS.exe]
set -e
stubs="$(cd "$(dirname "$0")" && pwd)"
bin="$stubs/../src/bin/Release/net48"
dotnet build "$stubs/../src/RSO_GIS.csproj" -c Release -v q -nologo
version=$(sed -n 's:.*<Version>\(.*\)</Version>.*:\1:p' "$stubs/../src/RSO_GIS.csproj")
python3 "$stubs/gis_server.py" 8888 "$stubs/gis_data.json" "$bin/gis_state.json" &
gis=$!
python3 "$stubs/handler_server.py" 8889 "$version" "$bin/stat.txt" &
handler=$!
trap 'kill $gis $handler' EXIT
[ -f "$bin/settRSO.dat" ] || sed "s#@STUBS@#$stubs#" "$stubs/settRSO.dat" > "$bin/settRSO.dat"
export PATH="$stubs:$PATH" MONO_IOMAP=all
sleep 1
cd "$bin"
if [ -n "$DISPLAY" ]; then mono RSO_GIS.exe "$@"; else xvfb-run -a mono RSO_GIS.exe "$@"; fi
