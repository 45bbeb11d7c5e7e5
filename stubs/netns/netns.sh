#!/usr/bin/env bash
# Stand-in for a device's LAN (part 004, UDPRadio): runs a command inside a private network and
# mount namespace made here, with one adapter (veth pair veth0/veth1; veth0 10.9.0.1/24, gateway
# 10.9.0.254, DNS 10.9.0.53 in a private resolv.conf) and the ipconfig/netsh stand-ins on PATH.
# Broadcasts stay inside it; the namespace ends with the command.
set -e
stubs=$(cd "$(dirname "$0")/.." && pwd)
if [ "$UDPRADIO_NETNS" != 1 ]; then
  UDPRADIO_NETNS=1 exec unshare -n -m "$stubs/netns/netns.sh" "$@"
fi
ip link set lo up
ip link add veth1 type veth peer name veth0
ip addr add 10.9.0.1/24 dev veth0
ip link set veth0 up
ip link set veth1 up
ip route add default via 10.9.0.254 dev veth0
conf=$(mktemp)
echo "nameserver 10.9.0.53" > "$conf"
mount --bind "$conf" /etc/resolv.conf
rm -f "$conf"
export PATH="$stubs/ipconfig:$stubs/netsh:$PATH"
exec "$@"
