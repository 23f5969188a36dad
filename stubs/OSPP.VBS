#!/bin/bash
# Stand-in for Office's licensing script OSPP.VBS. It keeps the KMS host and port in $STUB_STATE and
# logs each call there. Activation needs a licence server that can't be had here: /act always refuses.
state=${STUB_STATE:-/tmp/activator-stubs}
mkdir -p "$state"
echo "OSPP.VBS $*" >> "$state/calls.log"
case $1 in
/sethst:*)
	echo "${1#*:}" > "$state/ospp-host"
	echo "Successfully applied setting: KMS host ${1#*:}." ;;
/setprt:*)
	echo "${1#*:}" > "$state/ospp-port"
	echo "Successfully applied setting: KMS port ${1#*:}." ;;
/act)
	echo "ERROR: Office activation through KMS host $(cat "$state/ospp-host" 2>/dev/null):$(cat "$state/ospp-port" 2>/dev/null) failed: no licence server can be reached here."
	exit 1 ;;
*)
	echo "ERROR: unknown option '$1'."
	exit 1 ;;
esac
