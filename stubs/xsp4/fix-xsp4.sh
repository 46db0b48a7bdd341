# A fix of the host program xsp4 for Mono 6.8 (not the project's code): Debian bookworm's mono-xsp4 4.2
# was built against Mono.Security's old TLS types, which Mono 6.8 removed, so xsp4 dies at start
# (TypeLoadException on Mono.Security.Protocol.Tls.PrivateKeySelectionCallback). This makes a private
# GAC holding a copy of xsp4.exe whose reference to Mono.Security is renamed to MonoXSecurity, a shim
# (MonoXSecurity.cs) that forwards the X509 types to the real Mono.Security and defines the removed TLS
# types over SslStream, so --https works too.
# usage: sh fix-xsp4.sh PREFIX
# then:  MONO_GAC_PREFIX=PREFIX mono PREFIX/lib/mono/gac/xsp4/4.2.0.0__0738eb9f132ed756/xsp4.exe ...
set -eu
P=${1:?prefix}; HERE=$(cd "$(dirname "$0")" && pwd)
X=$P/lib/mono/gac/xsp4/4.2.0.0__0738eb9f132ed756; S=$P/lib/mono/gac/MonoXSecurity/4.0.0.0__0738eb9f132ed756
mkdir -p "$X" "$S"
sn -q -e /usr/lib/mono/4.5/Mono.Security.dll "$P/monosecurity.pub"
mcs -nologo -target:library -out:"$S/MonoXSecurity.dll" -r:Mono.Security.dll -keyfile:"$P/monosecurity.pub" -delaysign+ "$HERE/MonoXSecurity.cs"
python3 - /usr/lib/mono/4.5/xsp4.exe "$X/xsp4.exe" <<'PY'
import sys
d = bytearray(open(sys.argv[1], 'rb').read())
old = b'\x00Mono.Security\x00mscorlib\x00'   # the AssemblyRef name in the #Strings heap
i = d.find(old); assert i > 0 and d.find(old, i + 1) < 0, 'unexpected xsp4.exe'
d[i + 1:i + 14] = b'MonoXSecurity'
open(sys.argv[2], 'wb').write(d)
PY
