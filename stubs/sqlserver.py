#!/usr/bin/env python3
"""Stand-in for SQL Server, for this project's own runs and tests: not SQL Server.

A small TDS 7.4 server on 127.0.0.1 that keeps its data in an SQLite file, created from the
project's T-SQL schema (src/Database.sql) when it is new. It answers PRELOGIN without
encryption, takes any LOGIN7, and really runs SQL batches, sp_executesql and the schema's
stored procedures, returning result columns typed as the schema types them.

Usage: python3 stubs/sqlserver.py PORT DATAFILE [SCHEMA]
"""
import datetime, os, re, socketserver, sqlite3, struct, sys

SCHEMA = os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', 'src', 'Database.sql')
PROCEDURES = {}
DECLARED = {}  # column name (lower case): its type in the schema
EPOCH = datetime.datetime(1900, 1, 1)
COLLATION = b'\x09\x04\xd0\x00\x34'
PACKET = 4096  # the packet size before LOGIN7 asks for another


class Params(dict):
    """Parameter values by lower-case name, found without regard to case as SQL Server does."""
    def __missing__(self, key):
        if key.lower() == key:
            raise KeyError(key)
        return self[key.lower()]


def translate(sql):
    """The T-SQL that SQLite lacks: an int IDENTITY column, TOP(n)."""
    sql = re.sub(r'\bint\s+IDENTITY\s*\([^)]*\)', 'INTEGER', sql, flags=re.I)
    top = re.search(r'\bTOP\s*\(([^)]*)\)', sql, re.I)
    if top:
        sql = sql[:top.start()] + sql[top.end():] + ' LIMIT ' + top.group(1)
    return sql


def statements(sql):
    return [s for s in re.findall(r"(?:'(?:[^']|'')*'|[^;'])+", sql) if s.strip()]


def b_varchar(text):
    return bytes([len(text)]) + text.encode('utf-16-le')


def us_varchar(text):
    return struct.pack('<H', len(text)) + text.encode('utf-16-le')


def token(kind, body):
    return bytes([kind]) + struct.pack('<H', len(body)) + body


def done(kind, status, command, count):
    return struct.pack('<BHHQ', kind, status, command, count)


def error(message):
    body = struct.pack('<iBB', 50000, 1, 16) + us_varchar(message) + b_varchar('sqlserver.py')
    return token(0xAA, body + b_varchar('') + struct.pack('<i', 1))


def to_datetime(value):
    delta = datetime.datetime.fromisoformat(str(value)) - EPOCH
    return struct.pack('<iI', delta.days, round((delta.seconds + delta.microseconds / 1e6) * 300))


# Column kinds: TYPE_INFO, and the bytes of a value that is not NULL.
TYPES = {
    'int': (b'\x26\x04', lambda v: b'\x04' + struct.pack('<i', int(v))),
    'bit': (b'\x68\x01', lambda v: b'\x01' + bytes([1 if v else 0])),
    'float': (b'\x6d\x08', lambda v: b'\x08' + struct.pack('<d', float(v))),
    'datetime': (b'\x6f\x08', lambda v: b'\x08' + to_datetime(v)),
    'nvarchar': (b'\xe7\x40\x1f' + COLLATION, lambda v: struct.pack('<H', len(str(v)) * 2) + str(v).encode('utf-16-le')),
}


def kind_of(declared, values):
    for prefix in ('int', 'bit', 'float', 'datetime'):
        if declared.startswith(prefix):
            return prefix
    if declared:
        return 'nvarchar'
    value = next((v for v in values if v is not None), None)
    return 'int' if isinstance(value, int) else 'float' if isinstance(value, float) else 'nvarchar'


def result_set(description, rows):
    kinds = [kind_of(DECLARED.get(d[0].lower(), ''), [r[i] for r in rows]) for i, d in enumerate(description)]
    out = b'\x81' + struct.pack('<H', len(kinds))
    for kind, d in zip(kinds, description):
        out += struct.pack('<IH', 0, 1) + TYPES[kind][0] + b_varchar(d[0])
    for row in rows:
        out += b'\xd1' + b''.join((b'\xff\xff' if k == 'nvarchar' else b'\x00') if v is None else TYPES[k][1](v)
                                  for k, v in zip(kinds, row))
    return out


def run(db, sql, values, rpc=False, transaction=False):
    """Runs each statement; a result set or a row count for each, or the error."""
    final, inner = (0xFE, 0xFF) if rpc else (0xFD, 0xFD)  # DONEPROC and DONEINPROC in an RPC
    out = b''
    try:
        if transaction:
            db.execute('BEGIN')
        for statement in statements(sql):
            cursor = db.execute(translate(statement), values)
            if cursor.description:
                rows = cursor.fetchall()
                out += result_set(cursor.description, rows) + done(inner, 0x11, 0xC1, len(rows))
            else:
                out += done(inner, 0x11, 0, max(cursor.rowcount, 0))
        if transaction:
            db.execute('COMMIT')
    except Exception as e:
        if db.in_transaction:
            db.execute('ROLLBACK')
        return error(str(e)) + done(final, 0x02, 0, 0)
    return out + done(final, 0, 0, 0)


def read_value(data, pos):
    """One RPC parameter: its TYPE_INFO, then its value."""
    kind = data[pos]
    if kind in (0x26, 0x68, 0x6D, 0x6F):  # INTN, BITN, FLTN, DATETIMN
        size = data[pos + 2]
        raw, pos = data[pos + 3:pos + 3 + size], pos + 3 + size
        if not size:
            return None, pos
        if kind == 0x26:
            return int.from_bytes(raw, 'little', signed=True), pos
        if kind == 0x68:
            return raw[0], pos
        if kind == 0x6D:
            return struct.unpack('<d' if size == 8 else '<f', raw)[0], pos
        days, ticks = struct.unpack('<iI', raw)
        return (EPOCH + datetime.timedelta(days=days, seconds=ticks / 300)).isoformat(' ', 'milliseconds'), pos
    if kind == 0xE7:  # NVARCHAR: max length, collation, length
        size = struct.unpack_from('<H', data, pos + 8)[0]
        if size == 0xFFFF:
            return None, pos + 10
        return data[pos + 10:pos + 10 + size].decode('utf-16-le'), pos + 10 + size
    raise ValueError('parameter type 0x%02X is not supported by the stand-in' % kind)


def rpc(db, data):
    pos = struct.unpack_from('<I', data)[0]  # past ALL_HEADERS
    size = struct.unpack_from('<H', data, pos)[0]
    if size == 0xFFFF:
        name, pos = struct.unpack_from('<H', data, pos + 2)[0], pos + 6
    else:
        name, pos = data[pos + 2:pos + 2 + size * 2].decode('utf-16-le'), pos + 4 + size * 2
    params = []
    while pos < len(data):
        size = data[pos]
        param = data[pos + 1:pos + 1 + size * 2].decode('utf-16-le')
        value, pos = read_value(data, pos + 2 + size * 2)
        params.append((param.lstrip('@').lower(), value))
    if name == 10 or str(name).lower().endswith('sp_executesql'):
        return run(db, params[0][1], Params(params[2:]), rpc=True)
    body = PROCEDURES.get(str(name).split('.')[-1].strip('[]').lower())
    if body is None:
        return error("Could not find stored procedure '%s'." % name) + done(0xFE, 0x02, 0, 0)
    return run(db, body, Params(params), rpc=True, transaction=True)


PRELOGIN = [(0, bytes([15, 0, 0x07, 0xD0, 0, 0])), (1, b'\x02'), (2, b'\x00'), (4, b'\x00')]  # ENCRYPTION: not supported
LOGIN = (token(0xE3, b'\x07\x05' + COLLATION + b'\x00')
         + token(0xAD, b'\x01\x74\x00\x00\x04' + b_varchar('sqlserver.py') + bytes([15, 0, 0, 0]))
         + done(0xFD, 0, 0, 0))


def prelogin():
    head, body = b'', b''
    for option, value in PRELOGIN:
        head += struct.pack('>BHH', option, len(PRELOGIN) * 5 + 1 + len(body), len(value))
        body += value
    return head + b'\xff' + body


class Handler(socketserver.BaseRequestHandler):
    packet = PACKET

    def read(self, size):
        data = b''
        while len(data) < size:
            chunk = self.request.recv(size - len(data))
            if not chunk:
                raise EOFError
            data += chunk
        return data

    def send(self, payload):
        size = self.packet - 8
        chunks = [payload[i:i + size] for i in range(0, len(payload), size)]
        for i, chunk in enumerate(chunks):
            last = 1 if i == len(chunks) - 1 else 0
            self.request.sendall(struct.pack('>BBHHBB', 4, last, len(chunk) + 8, 0, (i + 1) % 256, 0) + chunk)

    def handle(self):
        db = sqlite3.connect(self.server.datafile, isolation_level=None, timeout=30)
        try:
            while True:
                data, status = b'', 0
                while not status & 1:
                    kind, status, size = struct.unpack('>BBH', self.read(8)[:4])
                    data += self.read(size - 8)
                if kind == 18:
                    self.send(prelogin())
                elif kind == 16:
                    self.packet = min(PACKET, struct.unpack_from('<I', data, 8)[0] or PACKET)
                    self.send(LOGIN)
                elif kind == 6:
                    self.send(done(0xFD, 0x20, 0, 0))
                elif kind == 1:
                    self.send(run(db, data[struct.unpack_from('<I', data)[0]:].decode('utf-16-le'), Params()))
                elif kind == 3:
                    self.send(rpc(db, data))
                else:
                    self.send(error('Request type %d is not supported by the stand-in.' % kind) + done(0xFD, 2, 0, 0))
        except (EOFError, ConnectionError):
            pass
        finally:
            db.close()


def main():
    port, datafile = int(sys.argv[1]), sys.argv[2]
    new = not os.path.exists(datafile)
    db = sqlite3.connect(datafile, isolation_level=None)
    with open(sys.argv[3] if len(sys.argv) > 3 else SCHEMA, encoding='utf-8') as schema:
        for batch in re.split(r'^\s*GO\s*$', schema.read(), flags=re.M | re.I):
            procedure = re.search(r'^\s*CREATE\s+PROC(?:EDURE)?\s+\[?(\w+)\]?.*?\bAS\b(.*)', batch, re.S | re.I | re.M)
            if procedure:
                PROCEDURES[procedure.group(1).lower()] = procedure.group(2)
            elif new and batch.strip():
                db.executescript(translate(batch))
    for (name,) in db.execute("SELECT name FROM sqlite_master WHERE type IN ('table', 'view')"):
        for column in db.execute('PRAGMA table_info("%s")' % name):
            DECLARED.setdefault(column[1].lower(), column[2].lower())
    db.close()
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    server = socketserver.ThreadingTCPServer(('127.0.0.1', port), Handler)
    server.daemon_threads = True
    server.datafile = datafile
    print('SQL Server stand-in on 127.0.0.1:%d, data in %s' % (port, datafile), flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()
