#!/bin/bash
# Stand-in for Windows' licensing script slmgr.vbs. It keeps the licence in files in $STUB_STATE and
# logs each call there. Activation needs a licence server that can't be had here: /ato and /atp
# always refuse.
state=${STUB_STATE:-/tmp/activator-stubs}
mkdir -p "$state"
args=()
for arg in "$@"; do [[ $arg == //* ]] || args+=("$arg"); done
set -- "${args[@]}"
echo "slmgr.vbs $*" >> "$state/calls.log"
key=$(cat "$state/key" 2>/dev/null)
kms=$(cat "$state/kms" 2>/dev/null)
channel=$(cat "$state/channel" 2>/dev/null || echo RETAIL)
rearms=$(cat "$state/rearms" 2>/dev/null || echo 3)
graceEnd=$(( $(cat "$state/installed" 2>/dev/null || echo 0) + 30 * 86400 ))
(( graceEnd > $(date +%s) )) && status="Initial grace period" || status=Notification
fail() { echo "Error: $*"; exit 1; }
needKey() { [ -n "$key" ] || fail "no product key is installed."; }
case $1 in
/skms)
	echo "$2" > "$state/kms"
	echo "Key Management Service machine name set to $2 successfully." ;;
/ipk)
	[[ $2 =~ ^([A-Za-z0-9]{5}-){4}[A-Za-z0-9]{5}$ ]] || fail "'$2' is not a valid product key."
	echo "$2" > "$state/key"
	echo "$2" > "$state/registry"
	date +%s > "$state/installed"
	echo "Installed product key $2 successfully." ;;
/upk)
	needKey
	rm -f "$state/key" "$state/registry"
	echo "Uninstalled product key successfully." ;;
/cpky)
	needKey
	rm -f "$state/registry"
	echo "Product key from registry cleared successfully." ;;
/dti)
	needKey
	echo "Installation ID: $(printf %s "$key" | sha256sum | tr a-f 0-5 | cut -c1-54)" ;;
/rearm)
	(( rearms > 0 )) || fail "the remaining rearm count is 0."
	echo $(( rearms - 1 )) > "$state/rearms"
	date +%s > "$state/installed"
	echo "Command completed successfully. Restart the system for the changes to take effect." ;;
/dli|/dlv)
	needKey
	echo "Name: Windows, Operating System"
	echo "Description: Windows Operating System, $channel channel"
	echo "Partial Product Key: ${key: -5}"
	echo "License Status: $status"
	if [ "$1" = /dlv ]; then
		echo "KMS machine name: ${kms:-none set}"
		echo "Remaining rearm count: $rearms"
	fi ;;
/xpr)
	needKey
	if [ "$status" = Notification ]; then echo "Windows is in Notification mode."; else echo "Initial grace period ends $(date -d @$graceEnd)."; fi ;;
/ato)
	fail "activation through KMS host ${kms:-none set} failed: no licence server can be reached here." ;;
/atp)
	fail "phone activation with confirmation ID '$2' failed: no licence server can be reached here." ;;
*)
	fail "unknown option '$1'." ;;
esac
