#!/bin/sh
# Builds libwininet.so, the stand-in for Windows' wininet.dll (see wininet.c), with Debian's libcurl
# (apt-get install -y gcc libcurl4-openssl-dev).
set -e
cd "$(dirname "$0")"
gcc -shared -fPIC -O2 -Wall -o libwininet.so wininet.c -lcurl
