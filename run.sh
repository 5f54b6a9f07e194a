#!/bin/bash
# BugMIS: build, test and start. Usage: bash run.sh build|test|start
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
build() { dotnet build BugMIS.slnx -nologo -v q "$@"; }
case "$1" in
build) build ;;
test)
	build
	runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
	set +e
	mono "$runner" tests/*/bin/Debug/*.Tests.dll -noshadow | tee /tmp/bugmis-tests.log
	rc=${PIPESTATUS[0]}
	awk -F'[:,] *' '/Total:/ { t += $2; e += $4; f += $6; s += $8 }
		END { printf "%d passed, %d failed, %d skipped\n", t - e - f - s, e + f, s }' /tmp/bugmis-tests.log
	exit $rc ;;
*) echo "usage: bash run.sh build|test|start" >&2; exit 2 ;;
esac
