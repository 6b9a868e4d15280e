/// <summary>
/// Declares the abstract file operations that c_gx implements on the local disk, including copy,
/// directory creation and deletion, attribute lookup, opening with a mode and access, and move.
/// </summary>
abstract class c_dn : c_cr
{
    public abstract void c_4a30b7(string sourcePath, string targetPath);
    public abstract void c_e390cd42(string path);
    public abstract c_i c_76c07223();
    public abstract void c_dfdb02a5(string path);
    public abstract void c_93b09c39(string path);
    public abstract c_j c_2b64e712(string path);
    public abstract c_fx c_d7597d3a(string path, string mask);
    public abstract c_fy c_e50b09fc(string path, c_h mode, c_g access);
    public abstract void c_8cae5033(string sourcePath, string targetPath);
    public abstract void c_2b653916(string path, c_j attributes);
}
