#!/usr/bin/env bash
# Builds, starts and stops the whole program on this machine (all on 127.0.0.1):
#   ./run.sh build   build every project
#   ./run.sh start   MariaDB and Redis, the stand-ins (stubs/), the back end at :8081 and the site at :8080
#   ./run.sh stop    stop what start started, by process id
#   ./run.sh test    build, start, run the tests in tests/, stop
set -u
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN=$ROOT/.run
DB_USER=lannetra
DB_PASSWORD=lannetra_pw

build() {
    dotnet build "$ROOT/LANNETRA.slnx" -nologo -v q
}

remember() { echo "$2" > "$RUN/$1.pid"; }

wait_port() {
    for _ in $(seq 1 60); do
        (echo > "/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 1
    done
    echo "port $1 did not open" >&2
    return 1
}

start_db() {
    if ! mariadb-admin ping >/dev/null 2>&1; then
        mkdir -p /run/mysqld
        [ -d /var/lib/mysql/mysql ] || mariadb-install-db --user=mysql --datadir=/var/lib/mysql >/dev/null
        chown mysql:mysql /run/mysqld
        mariadbd --user=mysql --bind-address=127.0.0.1 --port=3306 >"$RUN/mariadb.log" 2>&1 &
        remember mariadb $!
        wait_port 3306 || return 1
    fi
    if ! mariadb -e "use lannetra" 2>/dev/null; then
        mariadb < "$ROOT/LANNETRA.Service/lannetra.sql" || return 1
    fi
    mariadb -e "CREATE USER IF NOT EXISTS '$DB_USER'@'127.0.0.1' IDENTIFIED BY '$DB_PASSWORD';
        CREATE USER IF NOT EXISTS '$DB_USER'@'localhost' IDENTIFIED BY '$DB_PASSWORD';
        GRANT ALL ON lannetra.* TO '$DB_USER'@'127.0.0.1'; GRANT ALL ON lannetra.* TO '$DB_USER'@'localhost';"
}

start_redis() {
    if ! redis-cli -h 127.0.0.1 ping >/dev/null 2>&1; then
        redis-server --bind 127.0.0.1 --port 6379 --save "" --dir "$RUN" --daemonize yes --pidfile "$RUN/redis.pid" >/dev/null
        wait_port 6379
    fi
}

# an ASP.NET application under fastcgi-mono-server4 at port+1000, behind nginx at port
start_app() { # name folder port
    mkdir -p "$2/log"
    MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$2" /socket=tcp:127.0.0.1:$(($3 + 1000)) >"$RUN/$1.log" 2>&1 &
    remember "$1" $!
    cat > "$RUN/$1.server" <<EOF
server {
    listen 127.0.0.1:$3;
    root $2;
    location / {
        include /etc/nginx/fastcgi_params;
        fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        fastcgi_param PATH_INFO "";
        fastcgi_pass 127.0.0.1:$(($3 + 1000));
    }
}
EOF
}

start_nginx() {
    cat > "$RUN/nginx.conf" <<EOF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 256; }
http {
    access_log off;
    client_max_body_size 20m;
    client_body_temp_path $RUN/nginx-body;
    fastcgi_temp_path $RUN/nginx-fastcgi;
    proxy_temp_path $RUN/nginx-proxy;
    uwsgi_temp_path $RUN/nginx-uwsgi;
    scgi_temp_path $RUN/nginx-scgi;
    fastcgi_read_timeout 300;
    include $RUN/*.server;
}
EOF
    nginx -c "$RUN/nginx.conf" -p "$RUN" || return 1
}

start() {
    mkdir -p "$RUN"
    start_db && start_redis || return 1
    if [ -f "$ROOT/stubs/StubServer/bin/StubServer.exe" ]; then
        (cd "$ROOT" && MONO_IOMAP=all mono stubs/StubServer/bin/StubServer.exe >"$RUN/stubs.log" 2>&1) &
        remember stubs $!
    fi
    start_app interface "$ROOT/005_LANNETRAInterface/src" 8081
    start_app web "$ROOT/LANNETRA.Web/src" 8080
    start_nginx || return 1
    wait_port 9081 && wait_port 9080 && wait_port 8080 || return 1
    # the first request of each application compiles it: make it here
    curl -s -o /dev/null -m 300 http://127.0.0.1:8081/
    curl -s -o /dev/null -m 300 http://127.0.0.1:8080/LANNETRADefault.aspx
    echo "started: site http://127.0.0.1:8080/  back end http://127.0.0.1:8081/"
}

stop() {
    [ -d "$RUN" ] || return 0
    for f in "$RUN"/*.pid; do
        [ -f "$f" ] || continue
        pid=$(cat "$f")
        # the shell that started a program in the background may have handed it on
        pkill -TERM -P "$pid" 2>/dev/null
        kill "$pid" 2>/dev/null
        rm -f "$f"
    done
    echo "stopped"
}

case "${1:-}" in
    build) build ;;
    start) start ;;
    stop) stop ;;
    test)
        build || exit 1
        start || { stop; exit 1; }
        dotnet test "$ROOT/tests/LANNETRA.Tests.csproj" -nologo
        rc=$?
        stop
        exit $rc ;;
    *) echo "usage: $0 build|start|stop|test" >&2; exit 2 ;;
esac
