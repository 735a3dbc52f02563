# Stand-in of the studio's statistics server (the POST that ZStat.PostSessionToServer sends): listens on
# 127.0.0.1 only and answers every POST with 200 "OK"; a run reaches it through http_proxy. See README.md.
# Usage: python3 stubs/StatsServer/stats_server.py [port, default 8808]
import http.server, sys


class Handler(http.server.BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        print("stats POST %s: %d bytes" % (self.path, len(body)), flush=True)
        self.send_response(200)
        self.send_header("Content-Length", "2")
        self.end_headers()
        self.wfile.write(b"OK")


port = int(sys.argv[1]) if len(sys.argv) > 1 else 8808
http.server.HTTPServer(("127.0.0.1", port), Handler).serve_forever()
