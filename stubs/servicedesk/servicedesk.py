#!/usr/bin/env python3
"""Stand-in for the BRIDETOR service desk that receives the incidents ERep reports.

Usage: servicedesk.py PORT [STORE_DIR]

Listens on 127.0.0.1:PORT. A POSTed body whose XML root is <incident> is stored as <id>.xml in
STORE_DIR (default ./servicedesk-store), gets the next id and is answered with
"BRIDETOR ServiceDesk Web Interface|RES=INCIDENT_ACCEPTED|INCIDENT_ID=<id>"; any other body is
answered with RES=INVALID_INCIDENT.
"""
import http.server
import os
import sys
import xml.etree.ElementTree as ET

HEADER = "BRIDETOR ServiceDesk Web Interface"


class Handler(http.server.BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        try:
            root = ET.fromstring(body)
        except ET.ParseError:
            root = None
        if root is not None and root.tag == "incident":
            ids = [int(f[:-4]) for f in os.listdir(STORE) if f.endswith(".xml") and f[:-4].isdigit()]
            new_id = max(ids, default=0) + 1
            with open(os.path.join(STORE, "%d.xml" % new_id), "wb") as f:
                f.write(body)
            res = "RES=INCIDENT_ACCEPTED|INCIDENT_ID=%d" % new_id
        else:
            res = "RES=INVALID_INCIDENT"
        data = ("%s|%s" % (HEADER, res)).encode("ascii")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, fmt, *args):
        sys.stderr.write("servicedesk: %s\n" % (fmt % args))


if __name__ == "__main__":
    PORT = int(sys.argv[1])
    STORE = sys.argv[2] if len(sys.argv) > 2 else "servicedesk-store"
    os.makedirs(STORE, exist_ok=True)
    http.server.HTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
