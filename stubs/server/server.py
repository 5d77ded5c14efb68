# Stand-in for the game's config server: answers the POST that ServerManager.Download sends to
# Server.AMS_DOWNLOAD (fields appname, filename, datatype, platform) with files/<datatype>.txt
# beside this script, 404 when there is none. It takes requests in proxy form too, so a run sets
# http_proxy=http://127.0.0.1:PORT and the game's URL stays as written.
# Usage: python3 stubs/server/server.py PORT
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

FILES = os.path.join(os.path.dirname(os.path.abspath(__file__)), "files")


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        form = parse_qs(self.rfile.read(length).decode("utf-8"))
        datatype = form.get("datatype", [""])[0]
        path = os.path.join(FILES, os.path.basename(datatype) + ".txt")
        print("POST", urlsplit(self.path).path, {k: v[0] for k, v in form.items()}, flush=True)
        if not urlsplit(self.path).path.endswith("/download.php") or not os.path.isfile(path):
            self.send_error(404)
            return
        with open(path, "rb") as f:
            body = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
