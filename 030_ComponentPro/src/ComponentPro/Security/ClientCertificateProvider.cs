/*
 * Picks the client certificate to send when the server asks for one. The handler is asked first
 * with an empty CertificateRequiredEventArgs, and if it supplies a certificate that one is wrapped
 * and returned. Otherwise the provider searches the "MY" certificate store, filtering by the
 * requested issuers when any are given, and takes the first match.
 */
using System;

using ComponentPro.Net;
using ComponentPro.Security.Certificates;

namespace ComponentPro.Security {
    internal class ClientCertificateProvider : c_TI {
        private readonly CertificateRequiredEventHandler handler;
        private readonly object sender;

        public ClientCertificateProvider(Object eventSender, CertificateRequiredEventHandler eventHandler) {
            sender = eventSender;
            handler = eventHandler;
        }

        c_CC c_TI.c_FTD(c_UJ session, c_OE[] issuers) {
            if (handler != null) {
                CertificateRequiredEventArgs args = new CertificateRequiredEventArgs(null);

                handler(sender, args);

                // Null here means the handler set no certificate, so the store search below runs.
                c_XB cert = args.ToInternalCertificate();

                if (cert != null) {
                    return c_CC.c_MJC(cert);
                }
            }

            c_OC store = new c_OC("MY");

            try {
                c_XB[] certs;

                if (issuers != null && issuers.Length > 0) {
                    certs = store.c_KEC(issuers, c_PC.A | c_PC.B | c_PC.C);
                } else {
                    certs = store.c_KEC(c_PC.A | c_PC.B | c_PC.C);
                }

                // An empty search result returns null rather than throwing.
                if (certs.Length == 0) {
                    return null;
                }

                return c_CC.c_MJC(certs[0]);
            } finally {
                // The store is disposed on every path, including when the search throws.
                if (store != null) {
                    store.Dispose();
                }
            }
        }
    }
}
