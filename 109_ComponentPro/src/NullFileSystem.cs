internal partial class NullFileSystem : IServerOperationCore
{
    IDirectoryListing IServerOperationCore.ListDirectory(string path, string pattern)
    {
        // Every operation except GetPathProvider throws the exception built by CreateException, so
        // this file system never lists, opens or changes anything.
        throw CreateException();
    }

    IFileHandle IServerOperationCore.OpenFile(string path, FileOpenMode mode, FileAccessMode access)
    {
        throw CreateException();
    }

    void IServerOperationCore.Copy(string path, string target)
    {
        throw CreateException();
    }

    void IServerOperationCore.CreateDirectory(string path)
    {
        throw CreateException();
    }

    IPathProvider IServerOperationCore.GetPathProvider()
    {
        // This is the only member that returns normally. It builds path rules with '/' for all
        // three character arguments, true, and an empty character array.
        return new PathRules('/', '/', '/', true, new char[0]);
    }

    void IServerOperationCore.DeleteDirectory(string path)
    {
        throw CreateException();
    }

    void IServerOperationCore.DeleteFile(string path)
    {
        throw CreateException();
    }

    void IServerOperationCore.Move(string path, string target)
    {
        throw CreateException();
    }

    void IServerOperationCore.SetItemInfo(string path, FileItem info)
    {
        throw CreateException();
    }

    public NullFileSystem()
    {
    }
}
