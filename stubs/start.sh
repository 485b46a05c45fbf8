#!/usr/bin/env bash
# Builds the solution, starts the HubSpot stand-in (accepting the API key demo-key) and the
# example host site (fastcgi-mono-server4 behind nginx), and prints the site's address.
# Ctrl+C stops all three.
set -e
cd "$(dirname "$0")/.."
dotnet build HubSpot.sln -v q
mono stubs/HubSpotApi/bin/Debug/net48/HubSpotApi.exe 5088 demo-key &
(cd stubs/Site && exec fastcgi-mono-server4 /applications=/:. /socket=tcp:127.0.0.1:9000) &
trap 'kill $(jobs -p)' EXIT
mkdir -p stubs/Site/obj/nginx/tmp
echo "Site: http://127.0.0.1:8080/Default.aspx"
nginx -p "$PWD/stubs/Site/obj/nginx" -c "$PWD/stubs/nginx.conf"
