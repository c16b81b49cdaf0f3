#!/usr/bin/env python3
"""Stand-in for the flight server (www.flightserver.example) and the downloader's home
(www.gethome.no), which the hosts file points at 127.0.0.1. It serves the config XML, the
GpsDump stand-in and takes a flight sent to a server url of the config. It stands in for a
sign-in service too: no account is checked.

Usage: flightserver.py [config.xml]   (default: galvitec.xml beside this file)"""
import html
import os
import sys
import xml.etree.ElementTree as ET
from email.parser import BytesParser
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))
CONFIG = sys.argv[1] if len(sys.argv) > 1 else os.path.join(HERE, "galvitec.xml")
GPSDUMP = os.path.join(HERE, "..", "build", "GpsDump.exe")
REQUIRED = ("user", "pass", "igcfn", "IGCigcIGC")
SHOWN = ("user", "igcfn", "glider", "gliderCat", "gliderBrandID", "gliderCertCategory", "Category")


class Handler(BaseHTTPRequestHandler):
    def answer(self, body, content_type):
        self.send_response(200)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        path = urlsplit(self.path).path
        if path == "/GalviTec/galvitec":
            config = ET.parse(CONFIG).getroot()
            config.find("gpsdump").set("size", str(os.path.getsize(GPSDUMP)))
            self.answer(ET.tostring(config, encoding="utf-8", xml_declaration=True), "text/xml")
        elif path.startswith("/stein/gpsdump/"):
            with open(GPSDUMP, "rb") as stand_in:
                self.answer(stand_in.read(), "application/octet-stream")
        else:
            self.send_error(404)

    def do_POST(self):
        urls = [urlsplit(server.get("url")).path for server in ET.parse(CONFIG).getroot().iter("server")]
        if urlsplit(self.path).path not in urls:
            self.send_error(404)
            return
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        form = BytesParser().parsebytes(b"Content-Type: " + self.headers["Content-Type"].encode() + b"\r\n\r\n" + body)
        fields = {}
        for part in form.get_payload():
            fields[part.get_param("name", header="content-disposition")] = part.get_payload(decode=True).decode("utf-8")
        missing = [name for name in REQUIRED if not fields.get(name)]
        if missing:
            page = "<p>Missing field: %s</p>" % missing[0]
        else:
            page = "<p>Flight received</p><ul>"
            page += "".join("<li>%s: %s</li>" % (name, html.escape(fields.get(name, ""))) for name in SHOWN)
            page += "<li>IGC lines: %d</li></ul>" % len(fields["IGCigcIGC"].splitlines())
        self.answer(("<html><body>%s</body></html>" % page).encode("utf-8"), "text/html; charset=utf-8")


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", 80), Handler).serve_forever()
