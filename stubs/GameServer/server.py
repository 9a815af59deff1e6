#!/usr/bin/env python3
"""Stand-in for the game server (none can be had here): listens on 127.0.0.1, reads the packet framing that
CNetworkMonitor writes (magic 0xC0074346, 20 or 22-byte header, frames of 65534 bytes continued while flag is 1)
and answers each whole message with a packet in the same framing: its servant id with the top bit set, and the
body it got. Each message is logged as "got <servant> <length>"."""
import socket, struct, sys, threading

MAGIC = 0xC0074346

def frames(servant, body):
    out, pos = b"", 0
    while True:
        chunk = body[pos:pos + 65534]
        pos += len(chunk)
        more = 1 if pos < len(body) else 0
        head = struct.pack(">IBIIIH", MAGIC, 0, 0, servant, 0, more)
        head += struct.pack(">BH", 255, len(chunk)) if len(chunk) >= 255 else struct.pack(">B", len(chunk))
        out += head + chunk
        if not more:
            return out

def serve(conn):
    data, body = b"", b""
    with conn:
        while True:
            got = conn.recv(65536)
            if not got:
                return
            data += got
            while len(data) >= 20:
                magic, _, _, servant, _, flag, size = struct.unpack(">IBIIIHB", data[:20])
                if magic != MAGIC:
                    data, body = b"", b""
                    break
                head = 20
                if size == 255:
                    if len(data) < 22:
                        break
                    size, head = struct.unpack(">H", data[20:22])[0], 22
                if len(data) < head + size:
                    break
                body += data[head:head + size]
                data = data[head + size:]
                if flag == 0 or size < 65534:
                    print("got %d %d" % (servant, len(body)), flush=True)
                    conn.sendall(frames(servant | 0x80000000, body))
                    body = b""

def main():
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 27015
    srv = socket.socket()
    srv.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    srv.bind(("127.0.0.1", port))
    srv.listen()
    print("game server on 127.0.0.1:%d" % port, flush=True)
    while True:
        conn, _ = srv.accept()
        threading.Thread(target=serve, args=(conn,), daemon=True).start()

if __name__ == "__main__":
    main()
