/*
 * Maps document ids to random ids, with all state kept per thread through [ThreadStatic], so
 * threads do not share maps or generators. Each thread's Random is seeded with 1000, so the same
 * calls in the same order give the same ids. ReservedIds pass through unchanged. GetUniqueId also
 * records each result in UsedIds, so a second request for the same id gets a new value. GetId
 * keeps one stable mapping unless renew is set.
 */
using System;
using System.Collections.Generic;

namespace ComponentPro.Word
{
    internal class IdRandomizer
    {
		[ThreadStatic]
		static Random s_random;
        [ThreadStatic]
		static List<Int32> s_usedIds;
        [ThreadStatic]
		static List<Int32> s_reservedIds;
        [ThreadStatic]
        private static Dictionary<int, int> s_idMap;

        /// <summary>
        /// Created lazily on first use in each thread, because a [ThreadStatic] initializer would
        /// run only on the first thread.
        /// </summary>
        internal static Random Generator
        {
            get
            {
                if ( s_random == null )
                {
                    s_random = new Random( 1000 );
                }
                return s_random;
            }
        }
        internal static Dictionary<int, int> IdMap
        {
            get
            {
                if ( s_idMap == null )
                {
                    s_idMap = new Dictionary<int, int>();
                }
                return s_idMap;
            }
        }
        internal static List<int> UsedIds
        {
            get
            {
                if ( s_usedIds == null )
                {
                    s_usedIds = new List<int>();
                }
                return s_usedIds;
            }
        }
        internal static List<int> ReservedIds
        {
            get
            {
                if ( s_reservedIds == null )
                {
                    s_reservedIds = new List<int>();
                }
                return s_reservedIds;
            }
        }
        /// <summary>
        /// A mapped value is returned only once. For example, the first call with 5 maps 5 to r1,
        /// records r1 in UsedIds and returns r1. A second call with 5 finds r1 already used and
        /// returns a fresh r2, while IdMap still holds 5 to r1.
        /// </summary>
        internal static int GetUniqueId( int id )
        {
            if ( ReservedIds.Contains( id ) )
            {
                return id;
            }
            int newId = -1;
            if ( !IdMap.ContainsKey( id ) )
            {
                newId = Generator.Next();
                IdMap.Add( id, newId );
                UsedIds.Add( newId );
            }
            else
            {
                newId = IdMap[ id ];
                if ( IsUnused( newId ) )
                {
                    UsedIds.Add( newId );
                }
                else
                {
                    newId = Generator.Next();
                    UsedIds.Add( newId );
                }
            }
            return newId;
        }
        /// <summary>
        /// Linear scan of UsedIds; returns true when the list has not been created or is empty.
        /// </summary>
        private static bool IsUnused( int value )
        {
            bool result = true;
            if ( s_usedIds != null && s_usedIds.Count > 0 )
            {
                foreach ( int usedId in s_usedIds )
                {
                    if ( usedId == value )
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the stored mapping unless renew is true, in which case a new random value
        /// replaces it. UsedIds is not read or changed here.
        /// </summary>
        internal static int GetId( int id, bool renew )
        {
            if ( ReservedIds.Contains( id ) )
            {
                return id;
            }
            if ( !IdMap.ContainsKey( id ) || renew )
            {
                int newId = Generator.Next();
                if ( !IdMap.ContainsKey( id ) )
                {
                    IdMap.Add( id, newId );
                }
                else
                {
                    IdMap[ id ] = newId;
                }
                return newId;
            }
            return IdMap[ id ];
        }
        /// <summary>
        /// constructor of IdRandomizer
        /// </summary>
        public IdRandomizer()
        {

        }
    }
}
