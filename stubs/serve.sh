# Sourced by test.sh and start.sh: builds the stand-ins that are missing into build/, points the
# code's host names at this machine, starts the stand-in server until the script exits and sets
# what Mono needs to run the program here.
mkdir -p build
[ -f build/GpsDump.exe ] || mcs -out:build/GpsDump.exe stubs/GpsDump.cs
[ -f build/libUser32.so ] || gcc -shared -fPIC -o build/libUser32.so stubs/user32.c
grep -q "www.flightserver.example" /etc/hosts || echo "127.0.0.1 www.flightserver.example www.gethome.no" >> /etc/hosts
python3 stubs/flightserver.py "$@" &
SERVER=$!
trap 'kill $SERVER 2>/dev/null || true' EXIT
for i in $(seq 50); do (: </dev/tcp/127.0.0.1/80) 2>/dev/null && break; sleep 0.1; done
export MONO_IOMAP=all LD_LIBRARY_PATH="$PWD/build${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
