/*
 * File operations addressed by string path, plus listing through c_dl by path and pattern and
 * opening a c_dm with c_v mode and c_u access.
 */
using ComponentPro.IO;
using ComponentPro.IO.FileSystem;

internal interface c_o
{
    void c_4a30b7(string source, string destination);
    void c_e390cd42(string path);
    c_w c_76c07223();
    void c_dfdb02a5(string path);
    void c_93b09c39(string path);
    c_x c_2b64e712(string path);
    c_dl c_d7597d3a(string path, string pattern);
    c_dm c_e50b09fc(string path, c_v mode, c_u access);
    void c_8cae5033(string path, string newName);
    void c_2b653916(string path, c_x info);
}
