#!/usr/bin/env bash
# Installs what is missing, creates the database anew from db/, builds and starts the site on http://127.0.0.1:8080/
set -e
cd "$(dirname "$0")"
missing=$(for p in mono-fastcgi-server4 mono-mcs nginx-light curl; do dpkg -s $p >/dev/null 2>&1 || echo $p; done)
if [ -n "$missing" ]; then apt-get update -q; DEBIAN_FRONTEND=noninteractive apt-get install -y -q $missing; fi
pkill -f fastcgi-mono-server4 || true
service postgresql start
runuser -u postgres -- psql -q -c "drop database if exists ft with (force)" -c "drop role if exists ft" \
    -c "create role ft login password 'ft'" -c "create database ft owner ft"
for f in db/schema.sql db/seed.sql; do PGPASSWORD=ft psql -q -h 127.0.0.1 -U ft -d ft -f $f; done
dotnet build src/FT.csproj -nologo -v q
cat > /etc/nginx/conf.d/ft.conf <<CONF
server {
    listen 127.0.0.1:8080;
    root $PWD;
    location / {
        include /etc/nginx/fastcgi_params;
        fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        fastcgi_param PATH_INFO "";
        fastcgi_pass 127.0.0.1:9000;
    }
}
CONF
(setsid fastcgi-mono-server4 /applications=/:$PWD /socket=tcp:127.0.0.1:9000 > App_Data/fastcgi.log 2>&1 &)
service nginx restart
for i in $(seq 60); do curl -sf -o /dev/null http://127.0.0.1:8080/stubs/SignIn.aspx && break; sleep 1; done
echo "The site: http://127.0.0.1:8080/MF/frmSchemeLookup.aspx"
