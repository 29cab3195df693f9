#!/usr/bin/env python3
"""Stand-in for the sales hub's server (ASP.NET SignalR 2, whose server packages no registry serves).

Speaks the part of the SignalR 2 protocol that Microsoft.AspNet.SignalR.Client 2.4.2 uses (negotiate, connect and
reconnect over server-sent events, start, send, abort, ping) for the one hub it is given, on 127.0.0.1.
It prints each hub invocation it receives with its arguments. When a client invokes conectarServicioWindows it
assigns that service an id and sends it back with datosServicioWIN. A test or a person makes it call the connected
clients with POST /control/METHOD (imprimirDatosHUB takes the request body as its text; solicitarIdServicioWIN and
limpiarTxtServicioWIN take none).
Usage: hub.py PORT HUB_NAME
"""
import json
import queue
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

HUB = sys.argv[2] if len(sys.argv) > 2 else "ventasHub"
KEEP_ALIVE = 5.0
connections = {}  # connection token -> queue of hub calls for that client
lock = threading.Lock()
output = threading.Lock()  # one line at a time: handler threads log at once
counter = {"connection": 0, "service": 0, "message": 0}


def log(*parts):
    with output:
        print(*parts, flush=True)


def next_id(kind):
    with lock:
        counter[kind] += 1
        return counter[kind]


def call(token, method, *args):
    q = connections.get(token)
    if q is not None:
        q.put({"H": HUB, "M": method, "A": list(args)})


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def log_message(self, *args):
        pass

    def reply(self, status, body, content_type="application/json; charset=UTF-8"):
        data = body.encode() if isinstance(body, str) else json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def params(self):
        query = parse_qs(urlparse(self.path).query)
        length = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(length).decode("utf-8") if length else ""
        return {k: v[0] for k, v in query.items()}, body

    def hub_ok(self, args):
        hubs = json.loads(args.get("connectionData") or "[]")
        if not any(h.get("name", h.get("Name", "")).lower() == HUB.lower() for h in hubs):
            self.reply(500, "Hub could not be resolved.", "text/plain")
            return False
        return True

    def do_GET(self):
        self.route()

    def do_POST(self):
        self.route()

    def route(self):
        path = urlparse(self.path).path.rstrip("/")
        args, body = self.params()
        action = path.rsplit("/", 1)[-1]
        if path.startswith("/control/"):
            with lock:
                tokens = list(connections)
            for token in tokens:
                call(token, action, *([body] if action == "imprimirDatosHUB" else []))
            log("CONTROL", action, body, "->", len(tokens))
            self.reply(200, {"clients": len(tokens)})
        elif action == "negotiate":
            if self.hub_ok(args):
                n = next_id("connection")
                self.reply(200, {"Url": "/signalr", "ConnectionToken": "token-%d" % n, "ConnectionId": "conn-%d" % n,
                                 "KeepAliveTimeout": 20.0, "DisconnectTimeout": 30.0, "ConnectionTimeout": 110.0,
                                 "TryWebSockets": False, "ProtocolVersion": args.get("clientProtocol", "2.1"),
                                 "TransportConnectTimeout": 5.0, "LongPollDelay": 0.0})
        elif action in ("connect", "reconnect"):
            if self.hub_ok(args):
                self.stream(args.get("connectionToken", ""), action)
        elif action == "start":
            self.reply(200, {"Response": "started"})
        elif action == "ping":
            self.reply(200, {"Response": "pong"})
        elif action == "send":
            self.invoked(args.get("connectionToken", ""), json.loads(parse_qs(body)["data"][0]))
        elif action == "abort":
            with lock:
                q = connections.pop(args.get("connectionToken", ""), None)
            if q is not None:
                q.put(None)
            log("ABORT", args.get("connectionToken", ""))
            self.reply(200, "", "text/plain")
        else:
            self.reply(404, "Not found", "text/plain")

    def invoked(self, token, invocation):
        log("INVOKE", invocation["M"], json.dumps(invocation.get("A", []), ensure_ascii=False))
        self.reply(200, {"I": invocation.get("I")})
        if invocation["M"].lower() == "conectarserviciowindows":
            call(token, "datosServicioWIN", "WIN-%d" % next_id("service"))

    def stream(self, token, action):
        q = queue.Queue()
        with lock:
            connections[token] = q
        log(action.upper(), token)
        self.send_response(200)
        self.send_header("Content-Type", "text/event-stream")
        self.send_header("Cache-Control", "no-cache")
        self.end_headers()
        try:
            self.event("initialized")
            self.event(json.dumps({"C": "m-%d" % next_id("message"), "S": 1, "M": []}))
            while True:
                try:
                    message = q.get(timeout=KEEP_ALIVE)
                except queue.Empty:
                    self.event("{}")
                    continue
                if message is None:
                    break
                self.event(json.dumps({"C": "m-%d" % next_id("message"), "M": [message]}, ensure_ascii=False))
        except OSError:
            pass
        finally:
            with lock:
                if connections.get(token) is q:
                    del connections[token]
            self.close_connection = True

    def event(self, data):
        self.wfile.write(("data: %s\n\n" % data).encode("utf-8"))
        self.wfile.flush()


if __name__ == "__main__":
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
    server.daemon_threads = True
    log("HUB", HUB, "listening on 127.0.0.1:%s" % sys.argv[1])
    server.serve_forever()
