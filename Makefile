# make test: builds the program and its tests and runs the tests. make start: builds and starts the
# program. Both put the stand-ins of stubs/ in place and start the time server unless it runs already.
export PATH := $(CURDIR)/stubs:$(PATH)
XVFB = $(if $(DISPLAY),,xvfb-run -a)
# Starts chronyd on 127.0.0.1:123 for the recipe, unless one runs already, and stops it when the recipe ends.
TIMESERVER = chronyd -x -u root -f $(CURDIR)/stubs/chrony.conf 2>/dev/null && trap 'kill $$(cat /tmp/activator-chronyd.pid)' EXIT && trap 'exit 1' INT TERM;

build:
	xbuild /nologo /verbosity:quiet Activator.csproj
	gcc -shared -fPIC -o stubs/libkernel32.so stubs/kernel32.c

test: build
	xbuild /nologo /verbosity:quiet tests/Activator.Tests.csproj
	$(TIMESERVER) $(XVFB) nunit-console -nologo tests/bin/Debug/Activator.Tests.dll

start: build
	$(TIMESERVER) $(XVFB) env LD_PRELOAD=$(CURDIR)/stubs/libkernel32.so mono bin/Debug/Activator.exe

.PHONY: build test start
