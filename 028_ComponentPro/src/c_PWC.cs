/// <summary>
/// Event handler signature raised by c_VNC; it passes the sender and a c_RWC.
/// </summary>
internal delegate void c_PWC(object sender, c_RWC e);
