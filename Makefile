# Builds mToolbox and its stand-ins into bin/, runs the tests, starts the program.
XBUILD = xbuild /nologo /verbosity:minimal
export FONTCONFIG_FILE = $(CURDIR)/fonts.conf

build: bin/libcoredll.so
	$(XBUILD) stubs/IExplorer/IExplorer.csproj
	$(XBUILD) src/mToolbox.csproj

bin/libcoredll.so: stubs/coredll/coredll.c
	mkdir -p bin
	gcc -shared -fPIC -o $@ $<

test: build
	$(XBUILD) tests/mToolbox.Tests.csproj
	T=$$(mktemp -d) && HOME=$$T TMPDIR=$$T timeout 600 xvfb-run -a -s "-screen 0 240x320x24" nunit-console -nologo -noshadow tests/bin/mToolbox.Tests.dll

run: build
	cd bin && mono mToolbox.exe

.PHONY: build test run
