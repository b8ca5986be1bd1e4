#!/usr/bin/env bash
# Builds the program, the stand-ins and the tests, then runs the tests under Mono with a virtual
# display. As root the tests run inside a network namespace of their own (lo up, multicast on,
# 224.0.0.0/4 routed to lo), so the stand-ins' port 80 and the mDNS traffic stay on this machine.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/Wallbox_Verwaltungs_Tool.Tests.csproj
if [ "$(id -u)" = 0 ] && command -v ip >/dev/null; then
    ns="wvt-test-$$"
    ip netns add "$ns"
    # Stand-ins left behind by a test host that died are ended with the namespace.
    trap 'ip netns pids "$ns" | xargs -r kill 2>/dev/null; ip netns del "$ns"' EXIT
    ip netns exec "$ns" ip link set lo up
    ip netns exec "$ns" ip link set lo multicast on
    ip netns exec "$ns" ip route add 224.0.0.0/4 dev lo
    ip netns exec "$ns" xvfb-run -a dotnet test tests/Wallbox_Verwaltungs_Tool.Tests.csproj --no-build "$@"
else
    xvfb-run -a dotnet test tests/Wallbox_Verwaltungs_Tool.Tests.csproj --no-build "$@"
fi
