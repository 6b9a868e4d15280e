using System;
using ComponentPro.Resources;
using ComponentPro.ExceptionExt;
using System.IO;
using ComponentPro.IO.Properties;

namespace ComponentPro.IO
{
    /// <summary>
    /// Defines options for searching files and directories.
    /// </summary>
    public class SearchOptions : ICloneable
    {
        /// <summary>
        /// Defaults: recursive search, explore mode on, and every item type.
        /// </summary>
        bool _recursive = true;
        bool _exploreMode = true;
        SearchConditionFileTypes _fileTypes = SearchConditionFileTypes.Any;

        /// <summary>
        /// Gets or sets whether searching is performed recursively.
        /// </summary>
        public bool Recursive
        {
            get { return _recursive; }
            set { _recursive = value; }
        }

        /// <summary>
        /// Gets or sets whether directory should included when FileTypes including <see cref="SearchConditionFileTypes.Directory"/>
        /// is set regardless of of whether it is Exclude affected.
        /// </summary>
        public bool ExploreMode
        {
            get 
            { 
                return _exploreMode; 
            }
            set 
            {
                _exploreMode = value;
            }
        }


        /// <summary>
        /// Gets whether explore mode is set and the item types include directories.
        /// </summary>
        internal bool ExploreModeInternal
        {
            get
            {
                // Explore mode only takes effect when ItemTypes includes Directory; with
                // ExploreMode true but files only, this is false.
                return _exploreMode && (_fileTypes & SearchConditionFileTypes.Directory) != 0;
            }
        }

        /// <summary>
        /// Gets or sets the file types to be returned by Include or Exclude methods.
        /// </summary>
        public SearchConditionFileTypes ItemTypes
        {
            get { return _fileTypes; }
            set { _fileTypes = value; }
        }


        internal SearchCondition _condition;
        /// <summary>
        /// Gets or sets the search condition.
        /// </summary>
        public SearchCondition SearchCondition
        {
            get
            {
                return _condition;
            }
            set
            {
                _condition = value;
            }
        }


        FileFoundDelegate _fileFound;

        /// <summary>
        /// Gets or sets a callback function which notify the search result.
        /// </summary>
        /// <seealso cref="FileFoundDelegate"/>
        /// <seealso cref="SearchCondition"/>
        public FileFoundDelegate FileFound
        {
            get { return _fileFound; }
            set { _fileFound = value; }
        }

        #region ICloneable Members


        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Clone this instance.
        /// </summary>
        /// <returns>The cloned search option.</returns>
        public SearchOptions Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the SearchCondition object and the
            // FileFound delegate with the original.
            return (SearchOptions)MemberwiseClone();
        }

        #endregion
    }
}
