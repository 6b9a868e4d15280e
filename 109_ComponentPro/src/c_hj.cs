/*
 * Sets up one connection that checks the server key it is offered, requests one fixed service with
 * fixed credentials and raises an event for banner text. The base constructor receives the socket
 * and settings first; then the provider, service and credentials are checked for null and kept for
 * the factory methods. The overrides return new objects: one built from the service's name and the
 * credentials, and a key-exchange object chosen by algorithm name. An optional verifier decides
 * whether a server key is accepted.
 */
using System;
using System.Net.Sockets;
using ComponentPro.Net;

internal class c_hj : c_ep
{
  private EventHandler<BannerEventArgs> bannerHandlers;
  private c_br serverKeyVerifier;
  private readonly c_cg algorithmProvider;
  private readonly c_bt service;
  private readonly c_cc credentials;

  internal c_hj(Socket socket, Type sessionType, int option, int index, c_cg provider, c_bt requestedService, c_cc userCredentials)
  : base(socket, sessionType, option, index, c_bw.a)
  {
    if (socket == null) {
      throw new ArgumentNullException("socket");
    }
    if (provider == null) {
      throw new ArgumentNullException("algorithmProvider");
    }
    if (requestedService == null) {
      throw new ArgumentNullException("service");
    }
    if (userCredentials == null) {
      throw new ArgumentNullException("credentials");
    }
    algorithmProvider = provider;
    service = requestedService;
    credentials = userCredentials;
  }

  internal override c_bu c_30403a3b()
  {
    return new c_el(this, service.get_CproString(), credentials);
  }

  protected internal virtual void c_2606aac4(SecureShellPublicKey serverKey)
  {
    if (serverKey == null) {
      throw new ArgumentNullException("serverKey");
    }
    // With no verifier set, every non-null server key is accepted; otherwise a false answer
    // rejects the key with an exception whose first flag is false.
    if (serverKeyVerifier == null) {
      return;
    }
    if (!serverKeyVerifier.c_358704d0(serverKey)) {
      throw new c_ck(false, c_cp.c, "Server key was rejected.");
    }
  }

  internal c_bt c_1932d1df(string serviceName)
  {
    // The requested name must match the configured service name exactly, by ordinal string
    // comparison; otherwise it throws.
    if (serviceName != service.get_CproString()) {
      throw new c_ck(true, c_cp.b, "Service name mismatch.");
    }
    return service;
  }

  internal void c_9e1eb3a8(string banner)
  {
    // The delegate is copied to a local first, so a handler removed on another thread between the
    // null check and the call cannot cause a null reference.
    EventHandler<BannerEventArgs> handler = bannerHandlers;
    if (handler != null) {
      handler.Invoke(this, new BannerEventArgs(null, banner));
    }
  }

  internal override c_ci c_3a86a53b(string algorithm, string hashAlgorithm)
  {
    // Group-exchange names get no group number, while fixed-group names pass one:
    // "diffie-hellman-group14-sha256" gives c_em(this, hashAlgorithm, 14). Any other name returns
    // null.
    switch (algorithm) {
    case "diffie-hellman-group-exchange-sha256":
    case "diffie-hellman-group-exchange-sha1":
      return new c_em(this, hashAlgorithm);
    case "diffie-hellman-group1-sha1":
      return new c_em(this, hashAlgorithm, 2);
    case "diffie-hellman-group14-sha1":
    case "diffie-hellman-group14-sha256":
      return new c_em(this, hashAlgorithm, 14);
    case "diffie-hellman-group15-sha512":
      return new c_em(this, hashAlgorithm, 15);
    case "diffie-hellman-group16-sha512":
      return new c_em(this, hashAlgorithm, 16);
    case "diffie-hellman-group17-sha512":
      return new c_em(this, hashAlgorithm, 17);
    case "diffie-hellman-group18-sha512":
      return new c_em(this, hashAlgorithm, 18);
    default:
      return null;
    }
  }

  internal override c_cj c_b8af92ce()
  {
    return new c_cj(algorithmProvider, this, c_bw.a);
  }
  
  public c_br get_CproCproCproSecureShellPublicKeyBoolean1()
  {
    return serverKeyVerifier;
  }
  
  public void set_CproCproCproSecureShellPublicKeyBoolean1(c_br verifier)
  {
    serverKeyVerifier = verifier;
  }
  
  public void add_Event_2(EventHandler<BannerEventArgs> value)
  {
    EventHandler<BannerEventArgs> current = bannerHandlers;
    EventHandler<BannerEventArgs> original;
    do {
      original = current;
      EventHandler<BannerEventArgs> combined = (EventHandler<BannerEventArgs>)Delegate.Combine(original, value);
      current = System.Threading.Interlocked.CompareExchange<EventHandler<BannerEventArgs>>(ref bannerHandlers, combined, original);
    } while (current != original);
  }
  
  public void remove_Event_2(EventHandler<BannerEventArgs> value)
  {
    EventHandler<BannerEventArgs> current = bannerHandlers;
    EventHandler<BannerEventArgs> original;
    do {
      original = current;
      EventHandler<BannerEventArgs> remaining = (EventHandler<BannerEventArgs>)Delegate.Remove(original, value);
      current = System.Threading.Interlocked.CompareExchange<EventHandler<BannerEventArgs>>(ref bannerHandlers, remaining, original);
    } while (current != original);
  }
}
