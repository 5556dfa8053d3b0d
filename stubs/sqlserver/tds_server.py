#!/usr/bin/env python3
"""Stand-in for the exchange office's SQL Server, which cannot be had here.

Speaks TDS 7.4 on 127.0.0.1 (PRELOGIN without encryption, LOGIN7, SQL batches and RPC
sp_executesql) and keeps the tables in SQLite. It turns the program's T-SQL into SQLite
(TOP n, CONVERT(char,col,104), dbo., @names) and answers rows with the SQL Server types
that the schema declares (datetime, int, decimal, bit, nvarchar).

    python3 tds_server.py --port 14330 --db data.sqlite [--init schema.sql] [--data sample.sql]
"""
import argparse, datetime, decimal, re, socketserver, sqlite3, struct, sys

COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])   # Latin1_General_CI_AS
PACKET = 4096


def bvarchar(s):
    b = s.encode("utf-16-le")
    return bytes([len(s)]) + b


def usvarchar(s):
    return struct.pack("<H", len(s)) + s.encode("utf-16-le")


def done(token, status, curcmd, rows):
    return bytes([token]) + struct.pack("<HHQ", status, curcmd, rows)


def error_token(number, msg):
    body = struct.pack("<iBB", number, 1, 16) + usvarchar(msg) + bvarchar("LANNELIX-SQL") + bvarchar("") + struct.pack("<i", 1)
    return b"\xAA" + struct.pack("<H", len(body)) + body


class Column:
    """One result column: its TDS type from the declared SQL type."""

    def __init__(self, name, decl):
        self.name = name
        d = (decl or "NVARCHAR").upper()
        m = re.match(r"(DECIMAL|NUMERIC)\s*\((\d+)\s*,\s*(\d+)\)", d)
        if m:
            self.kind, self.prec, self.scale = "decimal", int(m.group(2)), int(m.group(3))
        elif d.startswith(("DECIMAL", "NUMERIC")):
            self.kind, self.prec, self.scale = "decimal", 18, 2
        elif d.startswith("DATETIME"):
            self.kind = "datetime"
        elif d.startswith("INT"):
            self.kind = "int"
        elif d.startswith("BIT"):
            self.kind = "bit"
        else:
            self.kind = "nvarchar"

    def meta(self):
        head = struct.pack("<IH", 0, 0x09)   # user type, flags: nullable | updateable unknown
        if self.kind == "decimal":
            t = bytes([0x6A, 17, self.prec, self.scale])
        elif self.kind == "datetime":
            t = bytes([0x6F, 8])
        elif self.kind == "int":
            t = bytes([0x26, 4])
        elif self.kind == "bit":
            t = bytes([0x68, 1])
        else:
            t = b"\xE7" + struct.pack("<H", 8000) + COLLATION
        return head + t + bvarchar(self.name)

    def value(self, v):
        if self.kind == "nvarchar":
            if v is None:
                return b"\xFF\xFF"
            b = str(v).encode("utf-16-le")
            return struct.pack("<H", len(b)) + b
        if v is None:
            return b"\x00"
        if self.kind == "int":
            return b"\x04" + struct.pack("<i", int(v))
        if self.kind == "bit":
            return b"\x01" + bytes([1 if int(v) else 0])
        if self.kind == "decimal":
            q = decimal.Decimal(str(v)).quantize(decimal.Decimal(1).scaleb(-self.scale))
            n = int(abs(q).scaleb(self.scale))
            return bytes([17, 0 if q < 0 else 1]) + n.to_bytes(16, "little")
        dt = datetime.datetime.fromisoformat(str(v))
        base = datetime.datetime(1900, 1, 1)
        days = (dt.date() - base.date()).days
        secs = dt.hour * 3600 + dt.minute * 60 + dt.second + dt.microsecond / 1e6
        return b"\x08" + struct.pack("<iI", days, round(secs * 300))


def translate(sql):
    """The program's T-SQL as SQLite."""
    s = re.sub(r"\bdbo\.", "", sql)
    s = re.sub(r"CONVERT\s*\(\s*char\s*,\s*(\w+)\s*,\s*104\s*\)", r"strftime('%d.%m.%Y', \1)", s, flags=re.I)
    m = re.match(r"(\s*SELECT\s+)TOP\s+(\d+)\s+(.*)$", s, flags=re.I | re.S)
    if m:
        s = m.group(1) + m.group(3).rstrip().rstrip(";") + " LIMIT " + m.group(2)
    return s


class Reader:
    def __init__(self, data):
        self.d, self.p = data, 0

    def take(self, n):
        b = self.d[self.p:self.p + n]
        self.p += n
        return b

    def u8(self):
        return self.take(1)[0]

    def u16(self):
        return struct.unpack("<H", self.take(2))[0]

    def u32(self):
        return struct.unpack("<I", self.take(4))[0]

    def param(self):
        """One RPC parameter: (name, value)."""
        name = self.take(self.u8() * 2).decode("utf-16-le")
        self.u8()                                   # status flags
        t = self.u8()
        if t in (0xE7, 0xEF, 0xA7, 0xAF):           # nvarchar, nchar, varchar, char
            maxlen = self.u16()
            self.take(5)
            wide = t in (0xE7, 0xEF)
            if maxlen == 0xFFFF:                    # PLP
                total = struct.unpack("<Q", self.take(8))[0]
                data = b""
                while True:
                    n = self.u32()
                    if n == 0:
                        break
                    data += self.take(n)
                value = None if total == 0xFFFFFFFFFFFFFFFF else data
            else:
                n = self.u16()
                value = None if n == 0xFFFF else self.take(n)
            if value is not None:
                value = value.decode("utf-16-le" if wide else "cp1250")
        elif t in (0x63, 0x23):                     # ntext, text
            self.u32()
            self.take(5)
            n = self.u32()
            value = None if n == 0xFFFFFFFF else self.take(n).decode("utf-16-le" if t == 0x63 else "cp1250")
        elif t in (0x6A, 0x6C):                     # decimal, numeric
            self.u8()
            self.u8()
            scale = self.u8()
            n = self.u8()
            if n == 0:
                value = None
            else:
                sign = self.u8()
                v = int.from_bytes(self.take(n - 1), "little")
                value = float(decimal.Decimal(v if sign else -v).scaleb(-scale))
        elif t in (0x26, 0x68, 0x6D):               # intn, bitn, floatn
            self.u8()
            n = self.u8()
            raw = self.take(n)
            value = None if n == 0 else struct.unpack("<d", raw)[0] if t == 0x6D and n == 8 else int.from_bytes(raw, "little", signed=True)
        else:
            raise ValueError("parameter type 0x%02X is not supported" % t)
        return name, value


class Handler(socketserver.BaseRequestHandler):
    def setup(self):
        self.db = sqlite3.connect(self.server.db_path, isolation_level=None)
        self.types = {}
        for (table,) in self.db.execute("SELECT name FROM sqlite_master WHERE type='table'"):
            for row in self.db.execute("PRAGMA table_info(%s)" % table):
                self.types.setdefault(row[1].lower(), row[2])

    def finish(self):
        self.db.close()

    def recv_exact(self, n):
        buf = b""
        while len(buf) < n:
            chunk = self.request.recv(n - len(buf))
            if not chunk:
                raise EOFError
            buf += chunk
        return buf

    def read_message(self):
        data, kind = b"", None
        while True:
            head = self.recv_exact(8)
            kind, status, length = head[0], head[1], struct.unpack(">H", head[2:4])[0]
            data += self.recv_exact(length - 8)
            if status & 0x01:
                return kind, data

    def send(self, payload, kind=0x04):
        size = PACKET - 8
        chunks = [payload[i:i + size] for i in range(0, len(payload), size)] or [b""]
        for i, chunk in enumerate(chunks):
            last = i == len(chunks) - 1
            self.request.sendall(struct.pack(">BBHHBB", kind, 1 if last else 0, len(chunk) + 8, 0, (i + 1) % 256, 0) + chunk)

    def handle(self):
        try:
            while True:
                kind, data = self.read_message()
                if kind == 0x12:
                    self.send(self.prelogin())
                elif kind == 0x10:
                    self.send(self.login(data))
                elif kind == 0x01:
                    r = Reader(data)
                    r.take(r.u32() - 4)                     # ALL_HEADERS
                    self.send(self.execute(r.d[r.p:].decode("utf-16-le"), {}, False))
                elif kind == 0x03:
                    self.send(self.rpc(data))
                elif kind == 0x06:
                    self.send(done(0xFD, 0x20, 0, 0))
        except (EOFError, ConnectionError):
            pass

    def prelogin(self):
        opts = [(0x00, bytes([14, 0, 0, 0, 0, 0])), (0x01, b"\x02"), (0x02, b"\x00"), (0x03, b""), (0x04, b"\x00")]
        offset, head, body = 5 * len(opts) + 1, b"", b""
        for token, value in opts:
            head += struct.pack(">BHH", token, offset + len(body), len(value))
            body += value
        return head + b"\xFF" + body

    def login(self, data):
        ib, cch = struct.unpack("<HH", data[68:72])
        database = data[ib:ib + cch * 2].decode("utf-16-le") or "master"
        ack_body = b"\x01" + bytes([0x74, 0x00, 0x00, 0x04]) + bvarchar("Microsoft SQL Server") + bytes([14, 0, 0, 0])
        env_db = b"\x01" + bvarchar(database) + bvarchar("master")
        env_coll = b"\x07" + bytes([5]) + COLLATION + b"\x00"
        return (b"\xE3" + struct.pack("<H", len(env_db)) + env_db
                + b"\xE3" + struct.pack("<H", len(env_coll)) + env_coll
                + b"\xAD" + struct.pack("<H", len(ack_body)) + ack_body
                + done(0xFD, 0, 0, 0))

    def rpc(self, data):
        r = Reader(data)
        r.take(r.u32() - 4)
        n = r.u16()
        proc = r.u16() if n == 0xFFFF else r.take(n * 2).decode("utf-16-le")
        r.u16()
        if proc not in (10, "sp_executesql"):
            return error_token(2812, "Could not find stored procedure '%s'." % proc) + done(0xFE, 0x02, 0, 0)
        params = []
        while r.p < len(r.d) and r.d[r.p] not in (0x80, 0xFF):
            params.append(r.param())
        sql = params[0][1]
        values = {name.lstrip("@"): value for name, value in params[2:]}
        return self.execute(sql, values, True)

    def execute(self, sql, params, in_proc):
        try:
            cur = self.db.execute(translate(sql), params)
        except Exception as e:
            out = error_token(102, str(e))
            return out + (done(0xFF, 0x02, 0xE0, 0) + b"\x79" + struct.pack("<i", 0) + done(0xFE, 0, 0xE0, 0) if in_proc else done(0xFD, 0x02, 0, 0))
        if cur.description:
            cols = [Column(d[0], self.types.get(d[0].lower())) for d in cur.description]
            out = b"\x81" + struct.pack("<H", len(cols)) + b"".join(c.meta() for c in cols)
            count = 0
            for row in cur.fetchall():
                out += b"\xD1" + b"".join(c.value(v) for c, v in zip(cols, row))
                count += 1
            curcmd = 0xC1
        else:
            out, count, curcmd = b"", max(cur.rowcount, 0), 0xC5
        if in_proc:
            return out + done(0xFF, 0x10, curcmd, count) + b"\x79" + struct.pack("<i", 0) + done(0xFE, 0, 0xE0, 0)
        return out + done(0xFD, 0x10, curcmd, count)


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    ap = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    ap.add_argument("--port", type=int, default=14330)
    ap.add_argument("--db", required=True)
    ap.add_argument("--init", help="schema file, run at start")
    ap.add_argument("--data", help="data file, run at start")
    a = ap.parse_args()
    db = sqlite3.connect(a.db)
    for f in (a.init, a.data):
        if f:
            db.executescript(open(f, encoding="utf-8").read())
    db.commit()
    db.close()
    srv = Server(("127.0.0.1", a.port), Handler)
    srv.db_path = a.db
    print("SQL Server stand-in on 127.0.0.1,%d (%s)" % (a.port, a.db), flush=True)
    srv.serve_forever()


if __name__ == "__main__":
    main()
