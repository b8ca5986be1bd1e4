#!/usr/bin/env bash
# Starts the program with a park of wallbox stand-ins: ./start.sh [number of stand-ins, default 2]
# Builds the program and the stand-ins, makes a network namespace (lo up, multicast on,
# 224.0.0.0/4 routed to lo) so that port 80 and mDNS stay on this machine, starts the stand-ins
# in it on 127.0.0.2, 127.0.0.3, ... (serial numbers 100000-001, 100000-002, ..., operator password
# "secret") and the program beside them, on $DISPLAY or else under Xvfb. Needs root.
set -euo pipefail
cd "$(dirname "$0")"
count="${1:-2}"
dotnet build stubs/WallboxStandIn/WallboxStandIn.csproj >/dev/null
dotnet build src/Wallbox_Verwaltungs_Tool.csproj >/dev/null
ns="wallbox-park"
ip netns del "$ns" 2>/dev/null || true
ip netns add "$ns"
ip netns exec "$ns" ip link set lo up
ip netns exec "$ns" ip link set lo multicast on
ip netns exec "$ns" ip route add 224.0.0.0/4 dev lo
pids=()
trap 'kill "${pids[@]}" 2>/dev/null; ip netns del "$ns"' EXIT
standin=stubs/WallboxStandIn/bin/Debug/net48
mkdir -p logs
for i in $(seq 1 "$count"); do
    ip netns exec "$ns" mono "$standin/WallboxStandIn.exe" "127.0.0.$((i + 1))" "$(printf '100000-%03d' "$i")" secret "$standin/wallbox-data.json" > "logs/standin-$i.log" 2>&1 &
    pids+=($!)
done
export PATH="$PWD/stubs/explorer:$PATH"
if [ -n "${DISPLAY:-}" ]; then
    ip netns exec "$ns" mono src/bin/Debug/net48/Wallbox_Verwaltungs_Tool.exe
else
    ip netns exec "$ns" xvfb-run -a mono src/bin/Debug/net48/Wallbox_Verwaltungs_Tool.exe
fi
