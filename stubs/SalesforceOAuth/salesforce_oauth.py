#!/usr/bin/env python3
# Stand-in for Salesforce's OAuth sign-in service (login.salesforce.com / test.salesforce.com), for the
# Attachments.Expert login page: the username-password token request (POST /services/oauth2/token) and the identity
# URL the token reply names (GET /id/<org>/<user> with the bearer token). One user, given on the command line.
# Loopback only: python3 salesforce_oauth.py --port 16581 --user alice@example.com --password secret
import argparse, json, secrets, time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs

ORG, USER = "00D000000000001AAA", "005000000000001AAA"
tokens = set()


class Handler(BaseHTTPRequestHandler):
    def reply(self, status, body):
        data = json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_POST(self):
        form = parse_qs(self.rfile.read(int(self.headers.get("Content-Length", 0))).decode())
        field = lambda name: form.get(name, [""])[0]
        if self.path != "/services/oauth2/token" or field("grant_type") != "password":
            return self.reply(400, {"error": "unsupported_grant_type"})
        if field("username") != args.user or field("password") != args.password:
            return self.reply(400, {"error": "invalid_grant", "error_description": "authentication failure"})
        token = secrets.token_urlsafe(24)
        tokens.add(token)
        base = "http://127.0.0.1:%d" % args.port
        self.reply(200, {"access_token": token, "instance_url": base, "id": "%s/id/%s/%s" % (base, ORG, USER),
                         "token_type": "Bearer", "issued_at": str(int(time.time() * 1000)),
                         "signature": secrets.token_urlsafe(32)})

    def do_GET(self):
        if self.headers.get("Authorization", "")[7:] not in tokens or self.path != "/id/%s/%s" % (ORG, USER):
            return self.reply(403, [{"message": "Bad_OAuth_Token", "errorCode": "Bad_OAuth_Token"}])
        self.reply(200, {"user_id": USER, "organization_id": ORG, "username": args.user, "display_name": "Alice",
                         "email": args.user, "first_name": "Alice", "last_name": "Example", "user_type": "STANDARD"})


parser = argparse.ArgumentParser()
parser.add_argument("--port", type=int, default=16581)
parser.add_argument("--user", default="alice@example.com")
parser.add_argument("--password", default="secret")
args = parser.parse_args()
ThreadingHTTPServer(("127.0.0.1", args.port), Handler).serve_forever()
