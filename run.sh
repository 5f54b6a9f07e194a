#!/bin/bash
# BugMIS: build, test, start and stop the site. Usage: bash run.sh build|test|start|stop
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
build() { dotnet build BugMIS.slnx -nologo -v q "$@"; }
site=MELNEMEX.BugMIS.UI/src run=.run
# Ports come from web.config: the site's from the HWSecurity URL, the SQL stand-in's from the Base64 DataAccess.
setting() { sed -n "s/.*key=\"$1\" value=\"\([^\"]*\)\".*/\1/p" $site/web.config; }
stop() {
	for p in nginx fastcgi sql; do
		if [ -f $run/$p.pid ]; then
			pid=$(cat $run/$p.pid)
			kill "$pid" 2>/dev/null && while kill -0 "$pid" 2>/dev/null; do sleep 0.2; done
			rm -f $run/$p.pid
		fi
	done
}
start() {
	if [ ! -f $site/bin/MELNEMEX.BugMIS.UI.dll ] || [ ! -f stubs/SqlServer/bin/Debug/SqlServerStandIn.exe ]; then
		flock /tmp/site-build.lock dotnet build BugMIS.slnx -nologo -v q
	fi
	stop
	mkdir -p $run/www $run/tmp
	rm -f $run/bugmis.db $run/*.log
	[ -f $site/App_Data/SecurityData.xml ] || cp stubs/MileRixSecurity/SecurityData.xml $site/App_Data/
	ln -sfn "$PWD/$site" $run/www/BugMIS
	port=$(setting HWSecurity | sed 's|.*://[^:/]*:\([0-9]*\)/.*|\1|')
	sqlport=$(setting DataAccess | base64 -d | sed 's/.*Data Source=[^,;]*,\([0-9]*\).*/\1/')
	mono stubs/SqlServer/bin/Debug/SqlServerStandIn.exe --port $sqlport --db $run/bugmis.db \
		--init $site/App_Data/BugMIS.sql >$run/sql.log 2>&1 &
	echo $! >$run/sql.pid
	fastcgi-mono-server4 /applications=/BugMIS:"$PWD/$site" /socket=tcp:127.0.0.1:$((port + 1)) >$run/fastcgi.log 2>&1 &
	echo $! >$run/fastcgi.pid
	cat >$run/nginx.conf <<-CONF
	daemon off;
	pid $PWD/$run/nginx.run.pid;
	error_log $PWD/$run/nginx.log;
	events {}
	http {
		include /etc/nginx/mime.types;
		access_log off;
		client_max_body_size 20m;
		client_body_temp_path $PWD/$run/tmp;
		fastcgi_temp_path $PWD/$run/tmp;
		server {
			listen 127.0.0.1:$port;
			root $PWD/$run/www;
			location ~* ^/BugMIS/.*\.(css|js|gif|jpg|png|htm)\$ { }
			location /BugMIS/ {
				fastcgi_pass 127.0.0.1:$((port + 1));
				include /etc/nginx/fastcgi_params;
				fastcgi_param PATH_INFO "";
				fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
				fastcgi_read_timeout 300;
			}
		}
	}
	CONF
	nginx -c "$PWD/$run/nginx.conf" -p "$PWD/$run" >>$run/nginx.log 2>&1 &
	echo $! >$run/nginx.pid
	url=http://127.0.0.1:$port/BugMIS/Login.aspx
	for i in $(seq 1 120); do
		if curl -sf -o /dev/null "$url"; then echo "BugMIS: $url"; return 0; fi
		sleep 1
	done
	echo "the site did not answer at $url; logs in $run/" >&2
	return 1
}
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
start) start ;;
stop) stop ;;
*) echo "usage: bash run.sh build|test|start|stop" >&2; exit 2 ;;
esac
