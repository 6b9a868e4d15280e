internal partial class NullFileSystem : c_cr
{
    /// <summary>
    /// Every operation on this empty file system throws, except the query for path format.
    /// </summary>
    c_fx c_cr.c_d7597d3a(string path, string pattern)
    {
        throw CreateException();
    }

    c_fy c_cr.c_e50b09fc(string path, c_h mode, c_g access)
    {
        throw CreateException();
    }

    void c_cr.c_4a30b7(string path, string target)
    {
        throw CreateException();
    }

    void c_cr.c_e390cd42(string path)
    {
        throw CreateException();
    }

    c_i c_cr.c_76c07223()
    {
        // Reports '/' in all three separator roles, so paths still parse even though no operation
        // succeeds.
        return new c_i('/', '/', '/', true, new char[0]);
    }

    void c_cr.c_dfdb02a5(string path)
    {
        throw CreateException();
    }

    void c_cr.c_93b09c39(string path)
    {
        throw CreateException();
    }

    void c_cr.c_8cae5033(string path, string target)
    {
        throw CreateException();
    }

    void c_cr.c_2b653916(string path, c_j info)
    {
        throw CreateException();
    }

    public NullFileSystem()
    {
    }
}
