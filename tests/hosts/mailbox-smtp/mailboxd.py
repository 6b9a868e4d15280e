"""Mail exchanger of the EmailValidator tests (loopback only): an SMTP server on 127.0.0.1:16425 that answers
RCPT TO with 250 for the mailbox good@ev.zz and 550 for every other one. It stores no mail."""
import os, sys, time
from aiosmtpd.controller import Controller

ACCEPTED = "good@ev.zz"


class Handler:
    async def handle_RCPT(self, server, session, envelope, address, rcpt_options):
        if address.lower() != ACCEPTED:
            return "550 5.1.1 <%s>: Recipient address rejected: User unknown" % address
        envelope.rcpt_tos.append(address)
        return "250 2.1.5 OK"

    async def handle_DATA(self, server, session, envelope):
        return "250 OK"


run = sys.argv[1]
controller = Controller(Handler(), hostname="127.0.0.1", port=16425, server_hostname="localhost")
controller.start()
with open(os.path.join(run, "mailboxd.pid"), "w") as f:
    f.write(str(os.getpid()))
try:
    while True:
        time.sleep(3600)
finally:
    controller.stop()
