#!/bin/sh
# Stand-in for the update server (outside, not in the first commit): the folder
# www/sw_update/Renrorix with the built program and the updater, FTDI/ for the FTDI driver files,
# and the two manifests written by ClassManifest.CreaManifestRenrorixFtdi, served on 127.0.0.1 by
# python's http.server. From the project's root, after `dotnet build Renrorix.sln`:
#   sh stubs/UpdateServer/serve.sh [port]
set -e
dir=stubs/UpdateServer/www/sw_update/Renrorix
mkdir -p $dir/FTDI
cp src/Renrorix/bin/Debug/net48/*.* src/UpdateRenrorix/bin/Debug/net48/UpdateRenrorix.exe $dir
for t in Renrorix:$dir Ftdi:$dir/FTDI; do
  csharp -r:$dir/LibDownloadRenrorix.dll -r:System.Windows.Forms -e "LibDownloadRenrorix.ClassManifest.CreaManifestRenrorixFtdi(\"${t#*:}\", LibDownloadRenrorix.ClassManifest.enumTipo.${t%%:*}, null);" >/dev/null
done
touch $dir/FTDI/ManifestFtdi.ini
exec python3 -m http.server ${1:-8000} --bind 127.0.0.1 --directory stubs/UpdateServer/www
