#!/usr/bin/env python3
"""Stand-in for a Tiger scale on a serial line (the device itself is not in the project).

It opens one end of a pseudo-terminal pair (socat pty,raw,echo=0 ...) and answers the protocol that
003's TigerScaleInputProtocol speaks: 00 00 01 + six digits sets the tare, 00 00 02 + six digits sets
the price (digits least significant first), 03 alone or after 00 00 asks for the total, which it writes
at once as six ASCII digits, least significant first.
The weight on the pan is given on the command line. Weight and tare are in grams, the price in minor
currency units per kilogram; total = price * (weight - tare) / 1000, rounded, at least 0, modulo 10^6.

usage: tiger_scale.py <pty path> <weight in grams>
"""
import os
import sys
import tty

SET_TARE, SET_PRICE, GET_TOTAL = 0x01, 0x02, 0x03


def main():
    path, weight = sys.argv[1], int(sys.argv[2])
    fd = os.open(path, os.O_RDWR | os.O_NOCTTY)
    tty.setraw(fd)
    values = {SET_TARE: 0, SET_PRICE: 0}
    zeros, command, digits = 0, None, ""
    print("scale on %s, weight %d g" % (path, weight), flush=True)
    while True:
        for byte in os.read(fd, 64):
            if command is not None and 0x30 <= byte <= 0x39:
                digits += chr(byte)
                if len(digits) == 6:
                    values[command] = int(digits[::-1])
                    print("%s %d" % ("tare" if command == SET_TARE else "price", values[command]), flush=True)
                    command = None
                continue
            command = None
            if byte == 0x00:
                zeros += 1
                continue
            if byte in (SET_TARE, SET_PRICE) and zeros >= 2:
                command, digits = byte, ""
            elif byte == GET_TOTAL:
                net = max(weight - values[SET_TARE], 0)
                total = (values[SET_PRICE] * net + 500) // 1000 % 1000000
                os.write(fd, ("%06d" % total)[::-1].encode("ascii"))
                print("total %d" % total, flush=True)
            zeros = 0


if __name__ == "__main__":
    main()
