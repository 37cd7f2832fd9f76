#!/bin/sh
# Stand-in for the Nayax VPOS terminal, for tests and trials: it answers the com.bitmick.marshall
# stand-in (stubs/Sdk/Marshall.cs) on the terminal end of a socat pty pair, one line each way.
# A sale is approved with the card below when its price is within the funds, else denied.
#
#   sh stubs/Nayax/terminal.sh <pty path> [funds cents, 1000] [card uid hex, 3132333435363738] [serial, NX0001]
#
# It prints what it gets (<-) and what it answers (->); Ctrl+C ends it.
[ -n "$1" ] || { echo "usage: $0 <pty path> [funds cents] [card uid hex] [serial]" >&2; exit 2; }
funds=${2:-1000}
uid=${3:-3132333435363738}
serial=${4:-NX0001}
exec 3<>"$1" || exit 1
stty raw -echo <&3

answer()
{
    echo "-> $1"
    printf '%s\n' "$1" >&3
}

while read -r word argument <&3
do
    echo "<- $word $argument"
    case $word in
        HELLO) answer "READY $serial" ;;
        SESSION) if [ "$argument" = 1 ]; then answer "INFO $uid"; else answer "BEGIN $funds"; fi ;;
        VEND) if [ "$argument" -le "$funds" ]; then answer "APPROVED $uid"; else answer "DENIED"; fi ;;
        VENDED) answer "SETTLED $argument" ;;
    esac
done
