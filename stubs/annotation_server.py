#!/usr/bin/env python3
"""Stand-in for the annotation server, which can't be had here: a small working replacement that
serves the library's file listing and zips from a data folder, on 127.0.0.1.

Usage: annotation_server.py PORT USER PASSWORD DATA_FOLDER

The data folder is laid out as <array>/<annotation type>/<file>.
- GET .../GetFileList.jsp?...&user=U&password=P answers the listing of the data folder when U and P
  are the account given above, and a <Status> message for any other account.
- GET /zip/<array>/<annotation type>/<file>.zip answers a zip holding that one file under its name.
A request line carrying an absolute URL, as a client sends to a proxy, is answered by its path, so
the stand-in can also be set as the library's proxy.
"""
import datetime
import io
import os
import sys
import zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, quote, unquote, urlsplit
from xml.sax.saxutils import escape, quoteattr


def zip_of(path):
    data = io.BytesIO()
    with zipfile.ZipFile(data, "w", zipfile.ZIP_DEFLATED) as archive:
        archive.write(path, os.path.basename(path))
    return data.getvalue()


def folders(path):
    return sorted(name for name in os.listdir(path) if os.path.isdir(os.path.join(path, name)))


def listing(data_folder, base_url):
    xml = ["<NetIxmelorAnnotFileList>"]
    for array in folders(data_folder):
        xml.append("<Array name=%s>" % quoteattr(array))
        for annotation in folders(os.path.join(data_folder, array)):
            xml.append("<Annotation type=%s>" % quoteattr(annotation))
            type_folder = os.path.join(data_folder, array, annotation)
            for name in sorted(os.listdir(type_folder)):
                path = os.path.join(type_folder, name)
                date = datetime.datetime.fromtimestamp(os.path.getmtime(path)).isoformat(timespec="seconds")
                url = base_url + "/zip/" + quote("%s/%s/%s.zip" % (array, annotation, name))
                xml.append("<File name=%s date=%s size=\"%d\"><URL size=\"%d\">%s</URL></File>"
                           % (quoteattr(name), quoteattr(date), os.path.getsize(path), len(zip_of(path)), escape(url)))
            xml.append("</Annotation>")
        xml.append("</Array>")
    xml.append("</NetIxmelorAnnotFileList>")
    return "".join(xml)


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        if url.path.endswith("/GetFileList.jsp"):
            query = parse_qs(url.query)
            if query.get("user") == [USER] and query.get("password") == [PASSWORD]:
                body = listing(DATA, "http://" + self.headers.get("Host", "127.0.0.1:%d" % PORT))
            else:
                body = "<NetIxmelorAnnotFileList><Status>Invalid user or password.</Status></NetIxmelorAnnotFileList>"
            self.answer(200, "text/xml", body.encode("utf-8"))
            return
        path = os.path.realpath(os.path.join(DATA, unquote(url.path[len("/zip/"):-len(".zip")])))
        if url.path.startswith("/zip/") and url.path.endswith(".zip") \
                and path.startswith(DATA + os.sep) and os.path.isfile(path):
            self.answer(200, "application/zip", zip_of(path))
        else:
            self.answer(404, "text/plain", b"Not found")

    def answer(self, code, content_type, body):
        self.send_response(code)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    if len(sys.argv) != 5:
        sys.exit(__doc__)
    PORT, USER, PASSWORD, DATA = int(sys.argv[1]), sys.argv[2], sys.argv[3], os.path.realpath(sys.argv[4])
    print("Annotation server stand-in on http://127.0.0.1:%d" % PORT, flush=True)
    ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
