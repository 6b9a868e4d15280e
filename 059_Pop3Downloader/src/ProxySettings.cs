/*
 * A modal dialog built entirely in code. The constructor creates the controls, lays them out in
 * labelled rows and picks defaults, and each public property reads or writes exactly one control.
 * A caller sets the properties, shows the dialog, and reads the properties back after OK. The
 * dialog keeps no state of its own beyond the controls' contents.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ComponentPro.Net;

/// <summary>
/// The proxy settings dialog of programs 059 and 076 (written from their Proxy buttons, which set and read these
/// properties around ShowDialog): the proxy type, server, port, user name, password, domain and HTTP CONNECT
/// authentication method. OK returns DialogResult.OK; a port that is no number gives 0, which the programs ignore.
/// </summary>
public class ProxySettings : Form
{
    private readonly ComboBox cbxType = new ComboBox();
    private readonly TextBox txtServer = new TextBox();
    private readonly TextBox txtPort = new TextBox();
    private readonly TextBox txtUserName = new TextBox();
    private readonly TextBox txtPassword = new TextBox();
    private readonly TextBox txtDomain = new TextBox();
    private readonly ComboBox cbxMethod = new ComboBox();

    public ProxySettings()
    {
        Text = "Proxy Settings";
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterParent;
        ClientSize = new Size(300, 250);
        cbxType.DropDownStyle = ComboBoxStyle.DropDownList;
        // The items are the enum values themselves, boxed, so the Type getter can cast
        // SelectedItem straight back and the setter can select by value.
        cbxType.Items.AddRange(new object[] { ProxyType.None, ProxyType.Socks4, ProxyType.Socks4A, ProxyType.Socks5, ProxyType.HttpConnect });
        cbxMethod.DropDownStyle = ComboBoxStyle.DropDownList;
        cbxMethod.Items.AddRange(new object[] { ProxyHttpConnectAuthMethod.Basic, ProxyHttpConnectAuthMethod.Ntlm, ProxyHttpConnectAuthMethod.Digest });
        txtPassword.PasswordChar = '*';
        AddRow(0, "Type:", cbxType);
        AddRow(1, "Server:", txtServer);
        AddRow(2, "Port:", txtPort);
        AddRow(3, "User name:", txtUserName);
        AddRow(4, "Password:", txtPassword);
        AddRow(5, "Domain:", txtDomain);
        AddRow(6, "Authentication:", cbxMethod);
        // Setting DialogResult on a button makes a click close the modal dialog with that result,
        // and AcceptButton and CancelButton tie the two buttons to Enter and Escape.
        Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(130, 215), Size = new Size(75, 25) };
        Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(215, 215), Size = new Size(75, 25) };
        Controls.Add(ok);
        Controls.Add(cancel);
        AcceptButton = ok;
        CancelButton = cancel;
        // These defaults give both combo boxes a selection before a caller sets anything.
        Type = ProxyType.None;
        AuthenticationMethod = ProxyHttpConnectAuthMethod.Basic;
    }

    private void AddRow(int row, string label, Control control)
    {
        // Rows are 28 pixels apart, and each label sits 3 pixels below its control to line up the
        // text. Row 6 puts the label at 181 and the control at 178, above the buttons at 215.
        Controls.Add(new Label { Text = label, Location = new Point(10, 13 + row * 28), Size = new Size(95, 20) });
        control.Location = new Point(110, 10 + row * 28);
        control.Size = new Size(180, 20);
        Controls.Add(control);
    }

    public ProxyType Type
    {
        get { return cbxType.SelectedItem == null ? ProxyType.None : (ProxyType)cbxType.SelectedItem; }
        set { cbxType.SelectedItem = value; }
    }

    public string ProxyServer
    {
        get { return txtServer.Text; }
        set { txtServer.Text = value; }
    }

    public int Port
    {
        get
        {
            int port;
            // Any text that int accepts counts: "8080" gives 8080 and "-1" gives -1. Empty or
            // non-numeric text gives 0, and the range is not checked.
            return int.TryParse(txtPort.Text, out port) ? port : 0;
        }
        set { txtPort.Text = value.ToString(); }
    }

    public string UserName
    {
        get { return txtUserName.Text; }
        set { txtUserName.Text = value; }
    }

    public string Password
    {
        get { return txtPassword.Text; }
        set { txtPassword.Text = value; }
    }

    public string Domain
    {
        get { return txtDomain.Text; }
        set { txtDomain.Text = value; }
    }

    public ProxyHttpConnectAuthMethod AuthenticationMethod
    {
        // With no selection, the method reads as Basic.
        get { return cbxMethod.SelectedItem == null ? ProxyHttpConnectAuthMethod.Basic : (ProxyHttpConnectAuthMethod)cbxMethod.SelectedItem; }
        set { cbxMethod.SelectedItem = value; }
    }
}
