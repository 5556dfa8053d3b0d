#!/usr/bin/env bash
# Starts LanneLix on this machine with the stand-ins of stubs/ (README, "Stand-ins"):
# builds when there is no build, makes the test certificates, writes the registry as the
# configuration program would (configure.cs), starts the CIS stand-in, the SQL Server stand-in
# with its sample data and CUPS with a cups-pdf queue, puts the Explorer stand-in on PATH, then
# runs the program (under xvfb-run where there is no display) and stops the stand-ins after it.
set -euo pipefail
top=$(cd "$(dirname "$0")/.." && pwd)
run=${LANNELIX_HOME:-$HOME/lannelix}      # certificates, database, receipts (C:/ZENTEMEX/...)
sql_port=${LANNELIX_SQL_PORT:-14330}
mkdir -p "$run"

missing=""
for p in mono-complete xvfb xauth fonts-dejavu-core openssl cups cups-pdf; do
  dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi

app=$top/src/bin/Debug/net48
cis=$top/stubs/CisServer/bin/Debug/net48/CisServer.exe
[ -f "$app/LanneLix.exe" ] || dotnet build "$top/src/LanneLix.csproj" -v q -nologo
[ -f "$cis" ] || dotnet build "$top/stubs/CisServer/CisServer.csproj" -v q -nologo

cert() {  # name subject
  openssl req -x509 -newkey rsa:2048 -nodes -days 365 -keyout "$run/$1.key" -out "$run/$1.cer" -subj "$2" 2>/dev/null
  openssl pkcs12 -export -out "$run/$1.pfx" -inkey "$run/$1.key" -in "$run/$1.cer" -passout pass:lannelix \
    -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
}
haskey() {  # thumbprint: does Mono's store give the certificate its private key? If not, the certificate leaves the store
  csharp -e "var s = new System.Security.Cryptography.X509Certificates.X509Store(\"My\", System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser); s.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadWrite); var c = s.Certificates.Find(System.Security.Cryptography.X509Certificates.X509FindType.FindByThumbprint, \"$1\", false)[0]; if (!c.HasPrivateKey) { s.Remove(c); } Environment.Exit(c.HasPrivateKey ? 0 : 1);"
}
[ -f "$run/cis.pfx" ] || cert cis "/C=HR/O=FINA/CN=fiskalcistest"
while :; do
  [ -f "$run/fiskal.pfx" ] || cert fiskal "/C=HR/L=ZAGREB/O=TEST D.O.O. HR12345678903/CN=FISKAL 1"
  certmgr -add -c My "$run/fiskal.cer" >/dev/null
  certmgr -importKey -c -p lannelix My "$run/fiskal.pfx" >/dev/null
  thumb=$(openssl x509 -in "$run/fiskal.cer" -noout -fingerprint -sha1 | sed 's/.*=//; s/://g')
  haskey "$thumb" && break
  # Mono's store gives some generated keys back to no certificate (one in a hundred or so): make another
  rm "$run/fiskal.pfx"
done
cp "$run/cis.cer" "$app/fiskalcistest.cer"

LANNELIX_SQL_PORT=$sql_port csharp -r:"$app/LanneLix.exe" "$top/stubs/configure.cs"

pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT
mono "$cis" http://localhost:3600/ "$run/cis.pfx" lannelix > "$run/cis.log" 2>&1 &
pids+=($!)
data=()
[ -f "$run/mjenjacnica.sqlite" ] || data=(--data "$top/stubs/sqlserver/sample.sql")
python3 "$top/stubs/sqlserver/tds_server.py" --port "$sql_port" --db "$run/mjenjacnica.sqlite" \
  --init "$top/stubs/sqlserver/schema.sql" "${data[@]}" > "$run/sql.log" 2>&1 &
pids+=($!)
"$top/stubs/printer.sh"
export PATH="$top/stubs/path:$PATH"
sleep 1

cd "$run"
echo "LanneLix: drop invoices into $(dirname "$app")/PU-IN, receipts as $run/C:/ZENTEMEX/Xprint.prn"
if [ -n "${DISPLAY:-}" ]; then
  mono "$app/LanneLix.exe"
else
  xvfb-run -a mono "$app/LanneLix.exe"
fi
