# stand-in for the vendor's web host (ads, sign-in, surveys, results), reached through http_proxy:
# python3 stubs/vendor_server.py PORT [WWW_FOLDER], on 127.0.0.1
import os, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs

here = os.path.dirname(os.path.abspath(__file__))
www = sys.argv[2] if len(sys.argv) > 2 else os.path.join(here, 'www')


def read(name):
    with open(os.path.join(here, name), 'rb') as f:
        return f.read()


class Host(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        query = {k: v[0] for k, v in parse_qs(url.query).items()}
        name = url.path.rsplit('/', 1)[-1]
        if name == 'login':
            login = query.get('email', '') + ' ' + query.get('password', '')
            body = b'accepted' if login in read('accounts.txt').decode().splitlines() else b'refused'
        elif name == 'survey':
            body = read('survey.txt')
        elif name == 'results':
            print('results', ' '.join(k + '=' + v for k, v in query.items()), flush=True)
            body = b'ok'
        else:
            path = os.path.join(www, url.path.lstrip('/'))
            if not os.path.isfile(path):
                return self.send_error(404)
            with open(path, 'rb') as f:
                body = f.read()
        self.send_response(200)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Host).serve_forever()
