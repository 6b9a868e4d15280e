/*
 * Keeps an in-memory file system in one dictionary of MemoryFileInfo entries keyed by normalized
 * absolute paths. Directories are entries with the Directory attribute, and the root "/" is
 * implied rather than stored. Every incoming path passes through PrepareFilePath before any
 * lookup. Lookups and listings return DupNoRef copies, while reads and writes go through
 * MemoryFileInfo.OpenRead and OpenWrite and two helpers that copy 16 KB at a time and raise
 * progress events. Clone shares the table, so every clone sees the same files and locks the same
 * object.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;

namespace ComponentPro.IO
{
    /// <summary>
    /// The file system that reads and writes data in memory.
    /// </summary>
    /// <seealso cref="DiskFileSystem"/>
    public class MemoryFileSystem : FileSystem
    {
        #region Fields

        /// <summary>
        /// Keys are PrepareFilePath results; values are the stored entries that copies point back
        /// to through _fileRef.
        /// </summary>
        private Dictionary<string, MemoryFileInfo> _fileLookupTable;

        /// <summary>
        /// Created lazily on first use. Every access in this class locks on the object this
        /// returns, which a folder rename refills in place, so the lock object never changes.
        /// </summary>
        private Dictionary<string, MemoryFileInfo> FileLookupTable
        {
            get
            {
                if( _fileLookupTable == null )
                {
                    _fileLookupTable = new Dictionary<string, MemoryFileInfo>();
                }

                return _fileLookupTable;
            }
        }
        #endregion

        /// <summary>
        /// The default memory file system.
        /// </summary>
        public static MemoryFileSystem Default = new MemoryFileSystem();

        /// <summary>
        /// Gets the supported checksum types.
        /// </summary>
        /// <returns>The supported checksum types.</returns>
        public override FileChecksumType[] GetSupportedChecksumTypes()
        {
            // MemoryFileSystem doesn't support remote types.
            return new FileChecksumType[] { FileChecksumType.Crc, FileChecksumType.MD5, FileChecksumType.SHA1 };
        }

        #region Helper Methods
        

        /// <summary>
        /// This checks that the parent of path is an existing directory. For example, "/a/b.txt"
        /// needs a directory entry "/a", while "/b.txt" needs only the root, which
        /// DirectoryExistsSync always accepts.
        /// </summary>
        private void EnsureDirectory( string path )
        {
            // if root is passed in, this should return rather than check the parent.
            if( path.Length == 1 && path[ 0 ] == DirectorySeparators[ 0 ] )
            {
                return;
            }

            path = GetDirectoryName( path );

            if( !DirectoryExists( path ) )
            {
                // A missing parent is reported with the parent's path, not the path that was
                // passed in.
                throw new FileSystemItemNotFoundException( this, path, false );
            }
        }

        #endregion


        #region File Manipulation

        /// <inheritdoc/>
        protected internal override void DeleteFileSync( string path, ProgressFileItem item, AsyncOperation asyncOp )
        {
            // The path is normalized first, so callers may pass relative or differently spelled
            // paths.
            path = PrepareFilePath( path );

            MemoryFileInfo fileInfo;

            lock( FileLookupTable )
            {
                // A directory stored at this path is treated the same as a missing file.
                if( !FileLookupTable.TryGetValue( path, out fileInfo ) || !fileInfo.IsFile )
                {
                    throw new FileSystemException( string.Format( "File '{0}' not found.", path ) );
                }

                // Only the table entry is removed under the lock. Close then empties and closes
                // the entry's MemoryStream.
                FileLookupTable.Remove( path );
            }

            // Close outside the lock to avoid possible deadlock
            fileInfo.Close();
        }

        /// <inheritdoc/>
        protected internal override bool FileExistsSync( string filePath, AsyncOperation asyncOp )
        {
            filePath = PrepareFilePath( filePath );

            lock( FileLookupTable )
            {
                MemoryFileInfo file;
                // A directory at this path makes this false.
                return FileLookupTable.TryGetValue( filePath, out file ) && file.IsFile;
            }
        }

        /// <inheritdoc/>
        protected internal override void RenameSync( string path, string newPath, ProgressFileItem item, AsyncOperation asyncOp )
        {
            path = PrepareFilePath( path );
            newPath = PrepareFilePath( newPath );

            lock( FileLookupTable )
            {
                MemoryFileInfo file;
                // Both files and directories can be renamed. An existing entry at newPath is
                // replaced by the moved one.
                if( !FileLookupTable.TryGetValue( path, out file ) )
                {
                    throw new FileSystemException( string.Format( "File '{0}' not found.", path ) );
                }

                file.UpdateFullName( newPath );

                FileLookupTable.Remove( path );

                FileLookupTable[ newPath ] = file;

                // A directory rename must also re-key everything beneath it, since keys are full
                // paths.
                if( file.IsDirectory )
                {
                    // Rename the directories...
                    string rootMatch = path + "/";

                    // Keys cannot change while the dictionary is being enumerated, so the new keys
                    // are collected in a second dictionary first.
                    Dictionary<string, MemoryFileInfo> newLookup = new Dictionary<string, MemoryFileInfo>();
                    foreach( KeyValuePair<string, MemoryFileInfo> pair in FileLookupTable )
                    {
                        string fullName = pair.Key;

                        if( string.CompareOrdinal( fullName, path ) == 0 )
                        {
                            fullName = newPath;
                            pair.Value.UpdateFullName( fullName );
                        }
                        else if( fullName.StartsWith( rootMatch, StringComparison.Ordinal ) )
                        {
                            // Example: renaming "/a" to "/b" makes rootMatch "/a/". The key
                            // "/a/x/y.txt" then becomes "/b/" + "x/y.txt" = "/b/x/y.txt", and the
                            // entry's full name changes with it.
                            fullName = newPath + "/" + fullName.Substring( rootMatch.Length );
                            pair.Value.UpdateFullName( fullName );
                        }

                        // Entries outside the renamed directory keep their old key.
                        newLookup[ fullName ] = pair.Value;
                    }

                    // The entries are copied back into the same table, so the object other callers
                    // lock on, and any clone that shares it, sees the new keys.
                    FileLookupTable.Clear();
                    foreach( KeyValuePair<string, MemoryFileInfo> pair in newLookup )
                    {
                        FileLookupTable[ pair.Key ] = pair.Value;
                    }
                }
            }
        }

        /// <inheritdoc/>
        protected internal override void SetLastWriteTimeSync( string path, DateTime lastWriteTime, AsyncOperation asyncOp )
        {
            path = PrepareFilePath( path );

            lock( FileLookupTable )
            {
                MemoryFileInfo file;
                if( !FileLookupTable.TryGetValue( path, out file ) )
                {
                    throw new FileSystemException( string.Format( "File '{0}' not found.", path ) );
                }

                // This sets the time on the stored entry itself, so copies taken afterwards report
                // it.
                file._modifiedTime = lastWriteTime;
            }
        }

        /// <inheritdoc/>
        protected internal override DateTime GetLastWriteTimeSync( string path, AsyncOperation asyncOp )
        {
            path = PrepareFilePath( path );

            lock( FileLookupTable )
            {
                MemoryFileInfo file;
                if( !FileLookupTable.TryGetValue( path, out file ) )
                {
                    throw new FileSystemException( string.Format( "File '{0}' not found.", path ) );
                }

                // The stored entry's value is returned. It is MinValue for entries created without
                // a time.
                return file.LastWriteTime;
            }
        }

        /// <inheritdoc/>
        protected internal override long GetFileLengthSync( string filePath, AsyncOperation asyncOp )
        {
            filePath = PrepareFilePath( filePath );

            lock( FileLookupTable )
            {
                MemoryFileInfo file;
                if( !FileLookupTable.TryGetValue( filePath, out file ) )
                {
                    throw new FileSystemException( string.Format( "File '{0}' not found.", filePath ) );
                }

                // Entries created without a size, such as those from CreateFileInfo, report -1
                // here.
                return file.Length;
            }
        }

        /// <summary>
        /// Relative paths are joined onto _currentDirectory and then normalized. Every table access
        /// depends on this producing the same key for the same file.
        /// </summary>
        private string PrepareFilePath( string path )
        {
            // Convert to absolute.
            if( !IsPathRooted( path ) )
            {
                path = CombinePath( _currentDirectory, path );
            }

            // Lowercase and replace directory separators.
            return FileSystemPath.NormalizePath( path, DirectorySeparators, true, OptionValue.None, OptionValue.None );
        }


        #endregion

        /// <summary>
        /// Both transfer helpers read at most this many bytes per chunk.
        /// </summary>
        private const int TransferBufferSize = 16384;

        #region File Info Member Implementations

        /// <inheritdoc/>
        public override FileInfoBase CreateFileInfo( string path, string originalPath, bool isFile )
        {
            // The entry is not added to the table. It has unknown length (-1), MinValue times, and
            // Normal or Directory attributes according to isFile.
            MemoryFileInfo fileInfo = new MemoryFileInfo( this, PrepareFilePath( path ), isFile ? FileAttributes.Normal : FileAttributes.Directory, -1, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue );
            fileInfo._originalPath = originalPath;
            return fileInfo;
        }

        /// <summary>
        /// The entry is stored under its normalized full name and replaces any entry already at
        /// that key; it is not copied first.
        /// </summary>
        internal void AddFileInfo( MemoryFileInfo mInfo )
        {
            string updatedPath = PrepareFilePath( mInfo.FullName );

            if( updatedPath != mInfo.FullName )
            {
                mInfo.UpdateFullName( updatedPath );
            }

            lock( FileLookupTable )
            {
                FileLookupTable[ mInfo.FullName ] = mInfo;
            }
        }


        /// <inheritdoc/>
        protected internal override FileInfoBase CreateFileInfoSync( string path, GetItemInfoParts infoParts, AsyncOperation asyncOp )
        {
            // Unlike GetItemInfoSync, a stored entry is returned as is, not as a copy, so changes
            // to it reach the table.
            path = PrepareFilePath( path );

            lock( FileLookupTable )
            {
                MemoryFileInfo fileInfo;
                if( FileLookupTable.TryGetValue( path, out fileInfo ) )
                {
                    return fileInfo;
                }
            }

            // When the path is not in the table, a new unregistered entry is built by
            // CreateFileInfo outside the lock.
            return CreateFileInfo( path, true );
        }

        /// <inheritdoc/>
        protected internal override FileInfoCollection CreateItemCollection()
        {
            // Unlike when creating a FileInfoBase, a collection consists of actuals and thus should be FileInfo.
            return new FileInfoCollection<MemoryFileInfo>();
        }

        #endregion

        #region Directory Manipulation

        /// <inheritdoc/>
        protected internal override void DeleteDirectorySync( string path, ProgressFileItem item, AsyncOperation asyncOp )
        {
            // Only an entry with the Directory attribute is removed; a file at this path is
            // reported as a missing directory.
            path = PrepareFilePath( path );

            lock( FileLookupTable )
            {
                MemoryFileInfo fileInfo;
                if( FileLookupTable.TryGetValue( path, out fileInfo ) )
                {
                    if( fileInfo.IsDirectory )
                    {
                        FileLookupTable.Remove( path );
                        return;
                    }

                    throw new FileSystemException( string.Format( "Directory '{0}' not found.", path ) );
                }

                throw new FileSystemException( string.Format( "Directory '{0}' not found.", path ) );
            }
        }

        #endregion

        #region Transfer-Related

        /// <summary>
        /// Copies at most the item's Length bytes, in chunks of TransferBufferSize, and returns the
        /// byte count. It stops on cancellation, on a zero read, or once Length bytes are copied.
        /// </summary>
        internal static long WriteFromStreamToStreamHelper( ProgressFileItem currentProgressFileItem, Stream source, Stream destinationStream, AsyncOperation asyncOp )
        {
            // A positive destination offset resumes the write at that position. With OpenWrite in
            // append mode, this seek moves back from the end.
            if( currentProgressFileItem.DestinationOffset > 0 )
            {
                destinationStream.Seek( currentProgressFileItem.DestinationOffset, SeekOrigin.Begin );
            }

            byte[] buffer = new byte[ TransferBufferSize ];

            int bytesRead;
            long totalBytesWritten = 0;

            // For each chunk...
            while( !currentProgressFileItem.CheckForCancellation() )
            {
                // Read in a packet. A Length of 0 or less means unknown size and reads until the source is exhausted.
                long maxBytesToRead = currentProgressFileItem.Length > 0 ? Math.Min( currentProgressFileItem.Length - totalBytesWritten, TransferBufferSize ) : TransferBufferSize;
                // Example: with Length 40000, the reads request 16384, 16384 and then min(7232,
                // 16384) = 7232, and the loop stops once 40000 bytes are written.
                bytesRead = source.Read( buffer, 0, (int)maxBytesToRead );

                // If packet size is zero, it means operation is complete and we break out of the while loop
                if( bytesRead == 0 )
                {
                    break;
                }

                // Write the bytes from the packet to the output file
                destinationStream.Write( buffer, 0, bytesRead );
                // The running total is passed to the progress event with this chunk's size.
                totalBytesWritten += bytesRead;

                FileSystemProgressEventArgs fileSystemProgressEventArgs = new FileSystemProgressEventArgs( asyncOp, TransferState.Copying, totalBytesWritten, bytesRead, currentProgressFileItem );

                FileSystemProgressEventArgs.RaiseEvent( fileSystemProgressEventArgs );
                // A short read only means more data may follow; the loop ends once Length bytes
                // are copied.
                if( currentProgressFileItem.Length > 0 && totalBytesWritten >= currentProgressFileItem.Length )
                {
                    // Stopping at Length is needed because, with a known size, the next request
                    // would be for zero bytes.
                    break;
                }
            }

            return totalBytesWritten;
        }

        /// <summary>
        /// As in the helper above, a Length of 0 or less means unknown, so it reads full buffers
        /// until the source returns nothing. The returned count excludes any skipped source offset.
        /// </summary>
        internal static long TransferFileToStreamHelper( bool forComparison, ProgressFileItem currentProgressFileItem, Stream source, Stream destinationStream, AsyncOperation asyncOp )
        {
            // A positive source offset resumes the read from that position, and the count returned
            // covers only the bytes after it.
            if( currentProgressFileItem.SourceOffset > 0 )
            {
                source.Seek( currentProgressFileItem.SourceOffset, SeekOrigin.Begin );
            }

            // Comparisons report the Comparing state in their progress events; everything else
            // reports Copying.
            TransferState transferState = forComparison ? TransferState.Comparing : TransferState.Copying;
            long totalBytesWritten = 0;

            if( currentProgressFileItem.SourceOffset > 0 )
            {
                source.Seek( currentProgressFileItem.SourceOffset, SeekOrigin.Begin );
            }

            byte[] buffer = new byte[ TransferBufferSize ];

            while( !currentProgressFileItem.CheckForCancellation() )
            {
                int bytesRead;

                // The same cap as in the write helper: it is never more than the bytes still owed
                // when Length is known.
                long maxBytesToRead = currentProgressFileItem.Length > 0 ? Math.Min( currentProgressFileItem.Length - totalBytesWritten, TransferBufferSize ) : TransferBufferSize;

                bytesRead = source.Read( buffer, 0, (int)maxBytesToRead );

                // If packet size is zero, it means operation is complete and we break out of the while loop
                if( bytesRead == 0 )
                {
                    break;
                }

                destinationStream.Write( buffer, 0, bytesRead );
                totalBytesWritten += (uint)bytesRead;

                FileSystemProgressEventArgs fileSystemProgressEventArgs = new FileSystemProgressEventArgs( asyncOp, transferState, totalBytesWritten, bytesRead, currentProgressFileItem );

                FileSystemProgressEventArgs.RaiseEvent( fileSystemProgressEventArgs );


                // A short read ends the loop, which for a MemoryStream means its end was reached.
                // After an exact final chunk, the next pass requests 0 bytes, reads 0 and stops.
                if( bytesRead < maxBytesToRead )
                {
                    break;
                }
            }

            return totalBytesWritten;

        }

                /// <inheritdoc/>
        protected internal override long TransferDataFromStreamToFileSync( ProgressFileItem currentProgressFileItem, Stream source, AsyncOperation asyncOp )
        {
            // The cast throws InvalidCastException if the destination is not a MemoryFileInfo; the
            // null check catches only a missing destination.
            MemoryFileInfo destinationFileInfo = (MemoryFileInfo)currentProgressFileItem.DestinationFileInfo;
            if( destinationFileInfo == null )
            {
                throw new ArgumentException( string.Format( "{0} is not a memory file.", "Destination file" ) );
            }

            // The destination's parent folder must already exist; no folder is created.
            EnsureDirectory( currentProgressFileItem.DestinationFileInfo.FullName );

            // Offset 0 overwrites and any other offset appends. Disposing the stream at the end of
            // the using block releases the write counter and records the new length.
            using( Stream destinationStream = destinationFileInfo.OpenWrite( currentProgressFileItem.DestinationOffset == 0, FileShare.Write ) )
            {
                return WriteFromStreamToStreamHelper( currentProgressFileItem, source, destinationStream, asyncOp );
            }
        }

        /// <inheritdoc/>
        protected internal override long TransferDataFromFileToStreamSync( bool forComparison, ProgressFileItem currentProgressFileItem, Stream destinationStream, AsyncOperation asyncOp )
        {
            // The same cast and null rule as for the destination.
            MemoryFileInfo sourceFileInfo = (MemoryFileInfo)currentProgressFileItem.SourceFileInfo;
            if( sourceFileInfo == null )
            {
                throw new ArgumentException( string.Format( "{0} is not a memory file.", "Source file" ) );
            }

            EnsureDirectory( currentProgressFileItem.SourceFileInfo.FullName );

            // OpenRead throws InvalidOperationException if the file already has a stream open. The
            // using block releases the read counter afterwards.
            using( Stream source = sourceFileInfo.OpenRead( FileShare.Read ) )
            {
                return TransferFileToStreamHelper( forComparison, currentProgressFileItem, source, destinationStream, asyncOp );
            }
        }

        /// <inheritdoc/>
        protected internal override Stream GetStreamForWriting( FileInfoBase file, long offset, AsyncOperation asyncOp )
        {
            // The caller owns the returned stream and must dispose it, or the file stays counted
            // as open for writing.
            EnsureDirectory( file.FullName );
            Stream stream = file.OpenWrite( offset == 0, FileShare.ReadWrite );
            // A nonzero offset means resume, so OpenWrite appends and this seek moves to the exact
            // offset.
            if( offset > 0 )
            {
                stream.Seek( offset, SeekOrigin.Begin );
            }

            return stream;
        }

        /// <inheritdoc/>
        protected internal override Stream GetStreamForReading( FileInfoBase file, long offset, AsyncOperation asyncOp )
        {
            EnsureDirectory( file.FullName );
            // The read counter stays raised until the caller disposes the returned stream.
            Stream stream = file.OpenRead( FileShare.ReadWrite );
            if( offset > 0 )
            {
                stream.Seek( offset, SeekOrigin.Begin );
            }

            return stream;
        }


        #endregion

        #region Basic Directory / File Operations

        /// <inheritdoc/>
        protected internal override FileInfoBase GetItemInfoSync( string path, GetItemInfoParts parts, AsyncOperation asyncOp )
        {
            // Returns null rather than throwing for a missing path, and never finds the root,
            // which is not stored.
            path = PrepareFilePath( path );

            lock( FileLookupTable )
            {
                MemoryFileInfo file;
                FileLookupTable.TryGetValue( path, out file );

                if( file == null )
                {
                    return null;
                }

                // Dup the fileInfo so that changing to the received value doesn't 
                // affect the original
                file = file.DupNoRef();
                // The copy's original path is cleared, so its OriginalPath falls back to the base
                // value.
                file._originalPath = null;

                return file;
            }
        }

        /// <inheritdoc/>
        protected internal override string CreateDirectorySync( string path, ProgressFileItem item, AsyncOperation asyncOp )
        {
            // An existing entry of either kind at this path makes the method return null; the
            // parent directory is not checked.
            path = PrepareFilePath( path );

            lock( FileLookupTable )
            {
                MemoryFileInfo mInfo;
                if( FileLookupTable.TryGetValue( path, out mInfo ) )
                {
                    // return null to indicate directory already exists
                    return null;
                }

                // New directories get length 0 and the current time for all three timestamps.
                FileLookupTable[ path ] = new MemoryFileInfo( this, path, FileAttributes.Directory, 0, DateTime.Now, DateTime.Now, DateTime.Now );
            }

            return path;
        }

        /// <inheritdoc/>
        protected internal override FileInfoCollection ListDirectorySync( string path, string basePath, SearchCondition searchCondition, ListDirFlags flags, AsyncOperation asyncOp )
        {
            string originalPath = path;
            // A null path means the current directory, which is used as stored without
            // normalization.
            path = path == null ? GetCurrentDirectorySync( asyncOp ) : PrepareFilePath( path );

            if( basePath == null )
            {
                basePath = path;
            }

            // This is called under no lock of its own; it takes and releases the table lock before
            // the scan below.
            FileInfoBase info = GetItemInfoSync( path, GetItemInfoParts.All, asyncOp );

            // NOTE: Root is special - always exists, not in the list though.
            if( info == null && ( path.Length != 1 || path[ 0 ] != '/' ) ||
                info != null && !info.IsDirectory )
            {
                // The root is not in the table, so a missing entry is accepted only for "/". An
                // entry that is a file is rejected too.
                throw new FileSystemItemNotFoundException( this, path, false );
            }

            FileInfoCollection<MemoryFileInfo> fileList = new FileInfoCollection<MemoryFileInfo>();

            int unfilteredCount = 0;

            // With this flag, directories are listed even when the search condition rejects them.
            bool alwaysIncludeDirs = ( flags & ListDirFlags.AlwaysIncludeDirs ) != 0;

            lock( FileLookupTable )
            {
                // Files are inserted at fileOffset, which advances only for files. Directories
                // therefore follow the files, in reverse order: inserting file A, directory D,
                // file B and directory E gives [A, B, E, D].
                int fileOffset = 0;
                foreach( KeyValuePair<string, MemoryFileInfo> pair in FileLookupTable )
                {
                    // Only direct children match, because the entry's parent must equal path
                    // exactly.
                    if( string.CompareOrdinal( GetDirectoryName( pair.Value.FullName ), path ) == 0 )
                    {
                        // The unfiltered count includes every direct child, whether or not the
                        // condition accepts it.
                        unfilteredCount++;

                        MemoryFileInfo fileInfo = pair.Value;
                        bool isDir = fileInfo.IsDirectory;

                        if( ( alwaysIncludeDirs && isDir ) ||
                            ( searchCondition == null || searchCondition.Matches( fileInfo, basePath, MatchOptions.CheckFileType ) == MatchResult.Yes ) )
                        {
                            // Copies are listed, so changes by the caller reach the stored entry
                            // only through _fileRef.
                            fileInfo = fileInfo.DupNoRef();
                            if( originalPath != null )
                            {
                                // Each child's original path is built from the caller's spelling
                                // of the folder, not the normalized one.
                                fileInfo._originalPath = CombinePath( originalPath, fileInfo.Name );
                            }

                            fileList.Insert( fileOffset, fileInfo );
                            if( !isDir )
                            {
                                fileOffset++;
                            }
                        }
                    }
                }

                fileList.UnfilteredCount = unfilteredCount;

            }

            return fileList;
        }

        /// <inheritdoc/>
        protected internal override bool DirectoryExistsSync( string path, AsyncOperation asyncOp )
        {
            path = PrepareFilePath( path );

            // The root always exists even though it has no table entry.
            if( path.Length == 1 && path[ 0 ] == DirectorySeparators[ 0 ] )
            {
                return true;
            }

            lock( FileLookupTable )
            {
                MemoryFileInfo fileInfo;
                return FileLookupTable.TryGetValue( path, out fileInfo ) && fileInfo.IsDirectory;
            }
        }

        /// <summary>
        /// The current directory starts at the root and is stored exactly as set, without
        /// normalization.
        /// </summary>
        private string _currentDirectory = "/";

        /// <inheritdoc/>
        protected internal override string GetCurrentDirectorySync( AsyncOperation asyncOp )
        {
            return _currentDirectory;
        }

        /// <inheritdoc/>
        protected internal override void SetCurrentDirectorySync( string path, AsyncOperation asyncOp )
        {
            if( IsPathRooted( path ) )
            {
                _currentDirectory = path;
            }
            else
            {
                // Relative paths are combined onto the current directory, so repeated relative
                // changes accumulate.
                _currentDirectory = CombinePath( _currentDirectory, path );
            }
        }

        #endregion

        #region Symlinks

        /// <inheritdoc/>
        protected internal override void CreateSymlinkSync( string path, string target, AsyncOperation asyncOp )
        {
            // Symbolic links are not supported: creating one throws.
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        protected internal override string ResolveSymlinkSync( string path, AsyncOperation asyncOp )
        {
            // Resolving a symbolic link throws as well.
            throw new NotSupportedException();
        }

        #endregion

        #region Misc.

        /// <inheritdoc/>
        public override bool IsPathRooted( string path )
        {
            // Being rooted is judged against this file system's separators only.
            return FileSystemPath.IsPathRooted( path, DirectorySeparators );
        }

        /// <inheritdoc/>
        public override char[] DirectorySeparators
        {
            get
            {
                return FileSystemPath.DefaultDirectorySeparators;
            }
        }

        /// <inheritdoc/>
        public override char[] InvalidPathChars
        {
            get
            {
                return FileSystemPath.InvalidPathChars;
            }
        }

        /// <inheritdoc/>
        protected internal override FileSystem Clone()
        {
            // The clone starts with the root as its current directory, because this method does
            // not copy _currentDirectory.
            MemoryFileSystem cloneFS = new MemoryFileSystem();
            CopyMembersToAnotherSystem( cloneFS );

            // The clone maintains the same lookup table...
            cloneFS._fileLookupTable = FileLookupTable;

            return cloneFS;
        }

        /// <inheritdoc/>
        protected internal override void ValidatePath( string path, string paramName )
        {
            // Validation uses the remote-path rules.
            FileSystemPath.ValidateRemotePath( path, paramName );
        }

        /// <inheritdoc/>
        protected internal override void ValidatePathCanBeEmpty( string path, string paramName )
        {
            FileSystemPath.ValidateRemotePathCanBeEmpty( path, paramName );
        }


        /// <inheritdoc/>
        protected internal override CanGetStreamResult CanGetStreamForWriting
        {
            get
            {
                return CanGetStreamResult.Yes;
            }
        }

        /// <inheritdoc/>
        protected internal override CanGetStreamResult CanGetStreamForReading
        {
            get
            {
                return CanGetStreamResult.Yes;
            }
        }


        /// <inheritdoc/>
        protected internal override Exception ProcessException( Exception x )
        {
            // Exceptions are returned unchanged, without translation.
            return x;
        }


        /// <inheritdoc/>
        public override string ToString()
        {
            // Reading Count outside the lock gives only a snapshot.
            return string.Format( "Memory File System: {0}, Thread Id: {1}, Total Items: {2}", UniqueId, ThreadId, FileLookupTable.Count );
        }

        /// <inheritdoc/>
        public override FileSystemFeatures FileSystemFeatures
        {
            get
            {
                // These flags include in-memory storage, resuming in both directions and required
                // path normalization, matching the PrepareFilePath and offset handling above.
                return FileSystemFeatures.ReconnectAfterCancel |
                       FileSystemFeatures.ListDirectory |
                       FileSystemFeatures.CopyFileFromAnotherFileSystem |
                       FileSystemFeatures.CopyFileToAnotherFileSystem |
                       FileSystemFeatures.ResumeCopyFrom |
                       FileSystemFeatures.ResumeCopyTo |
                       FileSystemFeatures.RequirePathNormalization |
                       FileSystemFeatures.MultipleOperationOnSingleInstance |
                       FileSystemFeatures.InMemory |
                       FileSystemFeatures.SameSystemFileCopy;
            }
        }

        /// <inheritdoc/>
        protected internal override Checksum GetFileChecksumSync( FileChecksumType type, string path, long offset, long length, AsyncOperation asyncOp )
        {
            // The normalized path is looked up through GetItemInfo, and a missing item throws with
            // the normalized path.
            path = PrepareFilePath( path );

            FileInfoBase item = GetItemInfo( path );
            if( item == null )
            {
                throw new FileSystemItemNotFoundException( this, path, true );
            }

            // Opening for reading fails while any stream is open on the file, so a checksum cannot
            // be taken mid-write.
            using( Stream stream = item.OpenRead( FileShare.Read ) )
            {
                if( offset > 0 )
                {
                    // The checksum covers length bytes starting at offset.
                    stream.Seek( offset, SeekOrigin.Begin );
                }

                return DiskFileSystem.CalculateLocalChecksum( type, stream, length );
            }

        }

        #endregion
    }

}
