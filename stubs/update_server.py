"""Sostituto del sito degli aggiornamenti di DorteNia (qui non raggiungibile): su 127.0.0.1, in TLS,
serve /version.txt e il setup.

    update_server.py <porta> <versione> <setup.exe> <cert.pem> <key.pem>
"""
import http.server
import ssl
import sys

porta, versione, setup, cert, chiave = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4], sys.argv[5]


class Sito(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        if self.path == "/version.txt":
            corpo = ("version=%s\nurl=https://localhost:%d/DorteNia_Setup.exe\n" % (versione, porta)).encode()
        elif self.path == "/DorteNia_Setup.exe":
            with open(setup, "rb") as f:
                corpo = f.read()
        else:
            self.send_error(404)
            return
        self.send_response(200)
        self.send_header("Content-Length", str(len(corpo)))
        self.end_headers()
        self.wfile.write(corpo)


server = http.server.HTTPServer(("127.0.0.1", porta), Sito)
contesto = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
contesto.load_cert_chain(cert, chiave)
server.socket = contesto.wrap_socket(server.socket, server_side=True)
server.serve_forever()
