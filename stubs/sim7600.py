#!/usr/bin/python3
"""Stand-in for the SIM7600 GSM modem, for runs here: opens a pseudo-terminal, links it at a fixed
path (first argument, /tmp/sim7600 by default) for the port setting to name, answers the AT
commands that Sim7600Service sends as a modem would, and prints each SMS and call it is asked for.
"""
import os
import sys
import tty

path = sys.argv[1] if len(sys.argv) > 1 else "/tmp/sim7600"
master, slave = os.openpty()
tty.setraw(slave)
if os.path.lexists(path):
    os.remove(path)
os.symlink(os.ttyname(slave), path)
print(f"SIM7600 stand-in on {path}", flush=True)

buffer = b""
sms_number = None


def reply(text):
    os.write(master, f"\r\n{text}\r\n".encode())


while True:
    buffer += os.read(master, 1024)
    if sms_number is not None:
        # The message body runs up to Ctrl+Z.
        if b"\x1a" not in buffer:
            continue
        body, buffer = buffer.split(b"\x1a", 1)
        print(f"SMS to {sms_number}: {body.decode(errors='replace')}", flush=True)
        sms_number = None
        reply("+CMGS: 1\r\n\r\nOK")
    while b"\r" in buffer:
        line, buffer = buffer.split(b"\r", 1)
        command = line.strip().decode(errors="replace")
        buffer = buffer.lstrip(b"\n")
        if command.upper().startswith("AT+CMGS="):
            sms_number = command[8:].strip('"')
            os.write(master, b"\r\n> ")
            break
        elif command.upper().startswith("ATD"):
            print(f"Call to {command[3:].rstrip(';')}", flush=True)
            reply("OK")
        elif command.upper() == "ATH":
            print("Call ended", flush=True)
            reply("OK")
        elif command:
            reply("OK")
