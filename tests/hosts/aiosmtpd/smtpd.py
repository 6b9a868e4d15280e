"""Test SMTP server of the Mail unit (loopback only): STARTTLS and AUTH PLAIN, LOGIN and CRAM-MD5 on one port, the
same over implicit TLS on another, PLAIN and LOGIN or LOGIN alone on two more; user tester, password secret. Each
accepted message is written to the mail folder as <sequence>.eml, with the envelope sender and recipients in
<sequence>.env."""
import asyncio, base64, hashlib, hmac, os, ssl, sys, time
from aiosmtpd.controller import Controller
from aiosmtpd.smtp import SMTP, AuthResult, LoginPassword

run, cert, key, mail = sys.argv[1], sys.argv[2], sys.argv[3], sys.argv[4]
USER, PASSWORD = b"tester", b"secret"


def tls_context():
    # The client speaks TLS 1.0/1.1 with the older suites.
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.minimum_version = ssl.TLSVersion.TLSv1
    context.set_ciphers("DEFAULT:@SECLEVEL=0")
    context.load_cert_chain(cert, key)
    return context


def authenticator(server, session, envelope, mechanism, auth_data):
    ok = isinstance(auth_data, LoginPassword) and auth_data.login == USER and auth_data.password == PASSWORD
    # handled=False makes the server send its 535 reply on a failure.
    return AuthResult(success=ok, handled=False)


class Handler:
    counter = 0

    async def handle_DATA(self, server, session, envelope):
        Handler.counter += 1
        name = "%d-%06d" % (int(time.time() * 1000), Handler.counter)
        with open(os.path.join(mail, name + ".env"), "w") as f:
            f.write(envelope.mail_from + "\n" + "\n".join(envelope.rcpt_tos) + "\n")
        with open(os.path.join(mail, name + ".eml"), "wb") as f:
            f.write(envelope.original_content)
        return "250 OK"

    async def auth_CRAM__MD5(self, server, args):
        challenge = ("<%d.%d@localhost>" % (os.getpid(), time.time_ns())).encode()
        answer = await server.challenge_auth(base64.b64encode(challenge).decode(), encode_to_b64=False)
        if answer is None or b" " not in answer:
            return AuthResult(success=False, handled=False)
        user, digest = answer.rsplit(b" ", 1)
        expected = hmac.new(PASSWORD, challenge, hashlib.md5).hexdigest().encode()
        return AuthResult(success=user == USER and hmac.compare_digest(digest, expected), handled=False)


class Plain(Controller):
    def factory(self):
        return SMTP(self.handler, tls_context=tls_context(), require_starttls=False, auth_require_tls=False,
                    authenticator=authenticator, hostname="localhost", decode_data=False)


class Implicit(Controller):
    def factory(self):
        return SMTP(self.handler, auth_require_tls=False, authenticator=authenticator, hostname="localhost",
                    decode_data=False)


class Offering(Controller):
    """Offers only the mechanisms not excluded, so a client that picks one itself must use what is left."""
    def __init__(self, handler, exclude, **kwargs):
        super().__init__(handler, **kwargs)
        self.exclude = exclude

    def factory(self):
        return SMTP(self.handler, auth_require_tls=False, authenticator=authenticator, hostname="localhost",
                    decode_data=False, auth_exclude_mechanism=self.exclude)


handler = Handler()
plain = Plain(handler, hostname="127.0.0.1", port=15025)
implicit = Implicit(handler, hostname="127.0.0.1", port=15465, ssl_context=tls_context())
plain_login = Offering(handler, ["CRAM-MD5"], hostname="127.0.0.1", port=15026)
login_only = Offering(handler, ["CRAM-MD5", "PLAIN"], hostname="127.0.0.1", port=15027)
plain.start()
implicit.start()
plain_login.start()
login_only.start()
with open(os.path.join(run, "smtpd.pid"), "w") as f:
    f.write(str(os.getpid()))
try:
    while True:
        time.sleep(3600)
finally:
    plain.stop()
    implicit.stop()
