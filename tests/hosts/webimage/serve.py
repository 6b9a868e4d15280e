# The web server Inserting_Web_Image's request reaches through the explorer's proxy setting (App.config): answers a
# GET for .../images/logo.png, in the absolute form a proxy is sent, with the samples' PNG logo.
import http.server, os, sys

LOGO = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "..", "..", "build", "SampleFramework", "ExcelCommonData", "PdfLogo.png")

class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        if not self.path.endswith("/images/logo.png"):
            self.send_error(404)
            return
        with open(LOGO, "rb") as f:
            data = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "image/png")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

http.server.HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
