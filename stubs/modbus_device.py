#!/usr/bin/python3
"""Stand-in for a Modbus TCP device, for runs here: serves, on 127.0.0.1, the holding and input
register values given on the command line, from address 0 on, to any unit id. Uses Debian's
python3-pymodbus.

    modbus_device.py PORT --holding 215 400 --input 1234
"""
import argparse

from pymodbus.datastore import ModbusSequentialDataBlock, ModbusServerContext, ModbusSlaveContext
from pymodbus.server import StartTcpServer

parser = argparse.ArgumentParser()
parser.add_argument("port", type=int)
parser.add_argument("--holding", type=int, nargs="*", default=[])
parser.add_argument("--input", type=int, nargs="*", default=[])
args = parser.parse_args()


def block(values):
    # Negative values are stored as their 16-bit two's complement.
    return ModbusSequentialDataBlock(0, [v & 0xFFFF for v in values] or [0])


store = ModbusSlaveContext(hr=block(args.holding), ir=block(args.input), zero_mode=True)
StartTcpServer(context=ModbusServerContext(slaves=store, single=True), address=("127.0.0.1", args.port))
