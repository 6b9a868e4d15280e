/*
 * Running checksum fed by bytes or an int, plus an owner of item indexes that loads and saves
 * them.
 */
using System.IO;

interface IChecksum
{
    long Value { get; }

    void Reset();

    void Update(byte[] data);
    void Update(int value);

    void Update(byte[] data, int offset, int count);
}

interface IArchiveItemsOwner
{
    IArchiveItemIndex ItemsArray { get; set; }

    IArchiveItemIndex ItemsArrayBackup { get; set; }

    void Load();
    void Save();
    void Save(Stream stream);
}
