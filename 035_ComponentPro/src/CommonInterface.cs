/*
 * Two contracts over one TerminalSettings: a decoder that consumes received text and exposes
 * screen, busy and title state, and a translator turning keys or text into strings.
 */
using System;
using System.Text;
using System.Security;
using ComponentPro.Net.Terminal;

internal interface ITerminalDecoder {
    TerminalSettings Settings {
        get;
        set;
    }
    c_WRA Screen {
        get;
    }
    bool IsBusy {
        get;
    }
    string Title {
        get;
    }
    void Process(StringBuilder data);
}
internal interface IKeyTranslator {
    TerminalSettings Settings {
        get;
        set;
    }
    string Translate(System.ConsoleKeyInfo key);
    string Translate(string text);
}
