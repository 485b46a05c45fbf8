#!/usr/bin/env bash
# Builds the solution, starts the HubSpot stand-in (accepting the API key demo-key) and the
# example host site, and prints the site's address. Ctrl+C stops both.
set -e
cd "$(dirname "$0")/.."
dotnet build HubSpot.sln -v q
mono stubs/HubSpotApi/bin/Debug/net48/HubSpotApi.exe 5088 demo-key &
trap 'kill $!' EXIT
echo "Site: http://127.0.0.1:8080/Default.aspx"
cd stubs/Site && xsp4 --address 127.0.0.1 --port 8080 --nonstop
