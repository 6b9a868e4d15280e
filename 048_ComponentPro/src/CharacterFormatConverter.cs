/*
 * Moves character formatting between a CharacterFormat and a c_D4A property holder in both
 * directions, and sets single properties by numeric key. ReadFormat takes the holder's c_NTW
 * collection and looks up two style names through source.c_VSW. WriteFormat first prunes the
 * format's own collection, removing one excluded key and then every entry whose code is in
 * SkippedCodes. It then copies into the target each entry of format.c_P40.c_NTW that the target
 * lacks. SetProperty sends one key to one field of the target, converting types and units on the
 * way. Each method takes the static lock s_syncRoot, so calls from different threads run one at a
 * time.
 */
using ComponentPro.IO.Word;
using System;
using System.Collections.Generic;
using System.Drawing;
using ComponentPro.Word;

internal class CharacterFormatConverter
{
    /// <summary>
    /// Lazily built list of codes; any entry whose c_UFB is in it is dropped by RemoveSkippedItems.
    /// </summary>
    private static List<int> s_skippedCodes;
    /// <summary>
    /// Built on first read from 121 fixed values. In this file it is read only inside
    /// RemoveSkippedItems, which holds s_syncRoot, so the lazy build runs under that lock.
    /// </summary>
    private static List<int> SkippedCodes
    {
        get
        {
            if ( s_skippedCodes == null )
            {
                s_skippedCodes = new List<int>();
                s_skippedCodes.Add( 0 );
                s_skippedCodes.Add( 10 );
                s_skippedCodes.Add( 15 );
                s_skippedCodes.Add( 16 );
                s_skippedCodes.Add( 17 );
                s_skippedCodes.Add( 30 );
                s_skippedCodes.Add( 31 );
                s_skippedCodes.Add( 32 );
                s_skippedCodes.Add( 33 );
                s_skippedCodes.Add( 35 );
                s_skippedCodes.Add( 36 );
                s_skippedCodes.Add( 40 );
                s_skippedCodes.Add( 42 );
                s_skippedCodes.Add( 43 );
                s_skippedCodes.Add( 44 );
                s_skippedCodes.Add( 45 );
                s_skippedCodes.Add( 46 );
                s_skippedCodes.Add( 50 );
                s_skippedCodes.Add( 256 );
                s_skippedCodes.Add( 512 );
                s_skippedCodes.Add( 2304 );
                s_skippedCodes.Add( 2560 );
                s_skippedCodes.Add( 3328 );
                s_skippedCodes.Add( 3968 );
                s_skippedCodes.Add( 4096 );
                s_skippedCodes.Add( 4104 );
                s_skippedCodes.Add( 4185 );
                s_skippedCodes.Add( 4460 );
                s_skippedCodes.Add( 4468 );
                s_skippedCodes.Add( 6912 );
                s_skippedCodes.Add( 7914 );
                s_skippedCodes.Add( 8163 );
                s_skippedCodes.Add( 8169 );
                s_skippedCodes.Add( 8207 );
                s_skippedCodes.Add( 8325 );
                s_skippedCodes.Add( 8482 );
                s_skippedCodes.Add( 8520 );
                s_skippedCodes.Add( 8933 );
                s_skippedCodes.Add( 8939 );
                s_skippedCodes.Add( 8960 );
                s_skippedCodes.Add( 9080 );
                s_skippedCodes.Add( 9088 );
                s_skippedCodes.Add( 9212 );
                s_skippedCodes.Add( 9253 );
                s_skippedCodes.Add( 9367 );
                s_skippedCodes.Add( 9728 );
                s_skippedCodes.Add( 9984 );
                s_skippedCodes.Add( 10446 );
                s_skippedCodes.Add( 10752 );
                s_skippedCodes.Add( 10789 );
                s_skippedCodes.Add( 10876 );
                s_skippedCodes.Add( 11015 );
                s_skippedCodes.Add( 11061 );
                s_skippedCodes.Add( 11176 );
                s_skippedCodes.Add( 11493 );
                s_skippedCodes.Add( 11603 );
                s_skippedCodes.Add( 11776 );
                s_skippedCodes.Add( 12897 );
                s_skippedCodes.Add( 12929 );
                s_skippedCodes.Add( 13028 );
                s_skippedCodes.Add( 13036 );
                s_skippedCodes.Add( 13063 );
                s_skippedCodes.Add( 13287 );
                s_skippedCodes.Add( 13298 );
                s_skippedCodes.Add( 13328 );
                s_skippedCodes.Add( 13824 );
                s_skippedCodes.Add( 17408 );
                s_skippedCodes.Add( 19968 );
                s_skippedCodes.Add( 20224 );
                s_skippedCodes.Add( 21504 );
                s_skippedCodes.Add( 21760 );
                s_skippedCodes.Add( 22016 );
                s_skippedCodes.Add( 24064 );
                s_skippedCodes.Add( 24320 );
                s_skippedCodes.Add( 26624 );
                s_skippedCodes.Add( 27136 );
                s_skippedCodes.Add( 27904 );
                s_skippedCodes.Add( 29952 );
                s_skippedCodes.Add( 30976 );
                s_skippedCodes.Add( 31488 );
                s_skippedCodes.Add( 32000 );
                s_skippedCodes.Add( 32280 );
                s_skippedCodes.Add( 32768 );
                s_skippedCodes.Add( 33024 );
                s_skippedCodes.Add( 33536 );
                s_skippedCodes.Add( 34816 );
                s_skippedCodes.Add( 35328 );
                s_skippedCodes.Add( 35584 );
                s_skippedCodes.Add( 35840 );
                s_skippedCodes.Add( 38656 );
                s_skippedCodes.Add( 40192 );
                s_skippedCodes.Add( 40960 );
                s_skippedCodes.Add( 41984 );
                s_skippedCodes.Add( 42240 );
                s_skippedCodes.Add( 42496 );
                s_skippedCodes.Add( 43008 );
                s_skippedCodes.Add( 43520 );
                s_skippedCodes.Add( 43776 );
                s_skippedCodes.Add( 44032 );
                s_skippedCodes.Add( 44288 );
                s_skippedCodes.Add( 45568 );
                s_skippedCodes.Add( 45824 );
                s_skippedCodes.Add( 46080 );
                s_skippedCodes.Add( 46336 );
                s_skippedCodes.Add( 47104 );
                s_skippedCodes.Add( 47360 );
                s_skippedCodes.Add( 47616 );
                s_skippedCodes.Add( 47872 );
                s_skippedCodes.Add( 48128 );
                s_skippedCodes.Add( 49408 );
                s_skippedCodes.Add( 52992 );
                s_skippedCodes.Add( 53504 );
                s_skippedCodes.Add( 58112 );
                s_skippedCodes.Add( 58368 );
                s_skippedCodes.Add( 58880 );
                s_skippedCodes.Add( 59904 );
                s_skippedCodes.Add( 60160 );
                s_skippedCodes.Add( 60672 );
                s_skippedCodes.Add( 61696 );
                s_skippedCodes.Add( 64000 );
                s_skippedCodes.Add( 64256 );
            }
            return s_skippedCodes;
        }
    }
    /// <summary>
    /// Forwards to the c_D4A overload with reader.c_D4A. Monitor locks are reentrant, so taking
    /// s_syncRoot again in the inner call does not block.
    /// </summary>
    public static void ReadFormat( c_HBB reader, CharacterFormat format )
    {
        lock ( s_syncRoot )
        {
            ReadFormat( reader.c_D4A, format );
        }
    }
    /// <summary>
    /// Fills format from source: its c_NTW collection, the three c_*Y2 loaders, and two style names
    /// resolved through source.c_VSW.
    /// </summary>
    public static void ReadFormat( c_D4A source, CharacterFormat format )
    {
        lock ( s_syncRoot )
        {
            // If either member is missing, format is left untouched and nothing is loaded.
            if ( source.c_F4A == null || source.c_NTW == null )
            {
                return;
            }
            // The collection is set before the c_*Y2 calls and the key 2101/2140 check, because
            // the check reads format.c_NTW.
            format.c_NTW = source.c_NTW;
            format.c_MY2( source );
            format.c_DY2( source );
            format.c_HY2( source );
            // Key 18992 looked up directly in the collection gives CharStyleName. The same key
            // read through c_GY3 gives c_PX2. In both cases the value is the c_KZ of the c_VSW
            // entry named by the item's c_FY3, and a null item leaves that property unchanged.
            c_V5A item = source.c_NTW[ 18992 ];
            if ( item != null )
            {
                format.CharStyleName = source.c_VSW.c_Q3W( item.c_FY3 ).c_KZ;
            }
            item = source.c_GY3( 18992 );
            if ( item != null )
            {
                format.c_PX2 = source.c_VSW.c_Q3W( item.c_FY3 ).c_KZ;
            }
            // Only when the collection holds both 2101 and 2140 is an extra entry with key 26646
            // and value 13531259 added.
            if ( format.c_NTW.c_C3W( 2101 ) && format.c_NTW.c_C3W( 2140 ) )
            {
                item = new c_V5A( 26646 );
                item.c_NCN = 13531259;
                format.c_NTW.c_QDC( item );
            }
        }
    }
    /// <summary>
    /// Writes format into target. The format's own collection is pruned first. Entries from
    /// format.c_P40.c_NTW are added only where the target has no entry with the same key, so values
    /// already on the target win and no key is added twice.
    /// </summary>
    public static void WriteFormat( CharacterFormat format, c_D4A target )
    {
        lock ( s_syncRoot )
        {
            // Runs before pruning, with the target's c_VSW.
            format.c_QY2( target.c_VSW );
            // With no collection on the format, pruning is skipped but the copy below still runs.
            if ( format.c_NTW != null )
            {
                // Key 27139 is removed first, then all skipped codes; both change format.c_NTW
                // itself.
                RemoveExcludedItem( format.c_NTW );
                RemoveSkippedItems( format.c_NTW );
            }
            c_V5A item = null;
            for ( int i = 0, count = format.c_P40.c_NTW.Count; i < count; i++ )
            {
                item = format.c_P40.c_NTW.c_FTY( i );
                // The indexer yields null for an absent key, and that is the only case where the
                // entry is appended.
                if ( target.c_NTW[ item.c_GTY ] == null )
                {
                    target.c_NTW.c_HTY.Add( item );
                }
            }
            // Applies only when the document's c_Z4W is null and c_Y32 still holds 0x7fff. All
            // three fields then get 0x409; these are the fields SetProperty writes for keys 0x49,
            // 0x4b and 0x4c.
            if ( ( format.Document.c_Z4W == null ) && ( target.c_Y32 == 0x7fff ) )
            {
                target.c_Y32 = 0x409;
                target.c_MX2 = 0x409;
                target.c_LX2 = 0x409;
            }
        }
    }

    /// <summary>
    /// Stores value in the target field chosen by key. Each case unboxes value to one exact type,
    /// so a wrong boxed type throws InvalidCastException. For example, key 110 needs a boxed byte,
    /// and a boxed int fails. Keys with no case are ignored.
    /// </summary>
    internal static void SetProperty( int key, object value, c_D4A target, CharacterFormat format )
    {
        lock ( s_syncRoot )
        {
            switch ( key )
            {
                case ( 2 ):
                    {
                        target.c_FUN = (string)value;
                        break;
                    }
                case ( 61 ):
                    {
                        target.c_FCX = (string)value;
                        break;
                    }
                case ( 0x45 ):
                    {
                        target.c_N4W = (string)value;
                        break;
                    }
                case ( 70 ):
                    {
                        target.c_P4W = (string)value;
                        break;
                    }
                case ( 0x44 ):
                    {
                        target.c_P0W = (string)value;
                        break;
                    }
                case ( 4 ):
                    {
                        target.c_WQH = (bool)value;
                        break;
                    }
                case ( 5 ):
                    {
                        target.c_QQU = (bool)value;
                        break;
                    }
                case ( 6 ):
                    {
                        target.c_SR0 = (bool)value;
                        break;
                    }
                case ( 50 ):
                    {
                        target.c_ZE1 = (bool)value;
                        break;
                    }
                case ( 0x33 ):
                    {
                        target.c_F32 = (bool)value;
                        break;
                    }
                case ( 0x34 ):
                    {
                        target.c_G32 = (bool)value;
                        break;
                    }
                case ( 0x35 ):
                    {
                        target.c_YDX = (bool)value;
                        break;
                    }
                case ( 0x36 ):
                    {
                        target.c_H32 = (bool)value;
                        break;
                    }
                case ( 0x37 ):
                    {
                        target.c_J32 = (bool)value;
                        break;
                    }
                case ( 0x3a ):
                    {
                        target.c_YE1 = (bool)value;
                        break;
                    }
                case ( 0x3b ):
                    {
                        target.c_K32 = (bool)value;
                        break;
                    }
                case ( 0x3c ):
                    {
                        target.c_M32 = (bool)value;
                        break;
                    }
                case ( 0x47 ):
                    {
                        target.c_L32 = (bool)value;
                        break;
                    }
                case ( 0x48 ):
                    {
                        target.c_JX2 = (bool)value;
                        break;
                    }
                case ( 0x6a ):
                    {
                        target.c_OX2 = (bool)value;
                        break;
                    }
                case ( 0x68 ):
                    {
                        target.c_Y2W = (bool)value;
                        break;
                    }
                case ( 0x67 ):
                    {
                        target.c_Z2W = (bool)value;
                        break;
                    }
                case ( 0x69 ):
                    {
                        target.c_KEY = (bool)value;
                        break;
                    }
                case ( 0x6d ):
                    {
                        target.c_O32 = (bool)value;
                        break;
                    }
                case ( 0x6f ):
                    {
                        // Key 0x6f needs a boxed int, unlike most keys here, which take bool.
                        target.c_EXW = (int)value;
                        break;
                    }
                case ( 110 ):
                    {
                        target.c_A42 = (byte)value;
                        break;
                    }
                case ( 0x63 ):
                    {
                        target.c_KY2 = (bool)value;
                        break;
                    }
                case ( 1 ):
                    {
                        // The colour becomes one uint through c_GDB.c_MY3. Both the full value and
                        // a byte taken from it by c_LY3 are stored, so the two target fields stay
                        // in step.
                        Color color = (Color)value;
                        uint colorValue = c_GDB.c_MY3( color );
                        target.c_OQH = (byte)c_GDB.c_LY3( colorValue );
                        target.c_NY3 = colorValue;
                        break;
                    }
                case ( 3 ):
                    {
                        target.c_SQH = (float)value;
                        break;
                    }
                case ( 7 ):
                    {
                        target.c_E32 = (byte)((UnderlineStyle)value);
                        break;
                    }
                case ( 9 ):
                case ( 80 ):
                case ( 0x51 ):
                    {
                        // Keys 9, 80 and 0x51 ignore value and target. A new c_S5A is built from
                        // the format's current values and set on format.c_P40.c_F92, so the format
                        // must already hold the new value. Each part is filled only if the format
                        // has either of its two keys (9 or 100, 80 or 0x65, 0x51 or 0x66);
                        // otherwise that part stays at its default.
                        c_S5A background = new c_S5A();
                        if ( format.HasKey( 9 ) || format.HasKey( 100 ) )
                        {
                            background.c_K9M = format.TextBackgroundColor;
                        }
                        if ( format.HasKey( 80 ) || format.HasKey( 0x65 ) )
                        {
                            background.c_GUN = format.c_GUN;
                        }
                        if ( format.HasKey( 0x51 ) || format.HasKey( 0x66 ) )
                        {
                            background.c_WVR = format.c_MVX;
                        }
                        format.c_P40.c_F92 = background;
                        break;
                    }
                case ( 10 ):
                    {
                        target.c_WR0 = (byte)((int)(SubSuperScript)value);
                        break;
                    }
                case ( 14 ):
                    {
                        target.c_S32 = (bool)value;
                        break;
                    }
                case ( 0x11 ):
                    {
                        // The float is multiplied by 20 and truncated to short. For example,
                        // 12.25f gives 245 and 1.5f gives 30. Keys 0x11 and 0x12 both use this
                        // scale.
                        target.c_NBC = (short)(((float)value) * 20f);
                        break;
                    }
                case ( 0x12 ):
                    {
                        target.c_VJ2 = (short)(((float)value) * 20f);
                        break;
                    }
                case ( 0x3e ):
                    {
                        // Truncated, not rounded: 10.7f is stored as 10.
                        target.c_T32 = (ushort)((float)value);
                        break;
                    }
                case ( 0x3f ):
                    {
                        target.c_V32 = (byte)c_GDB.c_PY3( (Color)value );
                        break;
                    }
                case ( 0x43 ):
                    {
                        // A new c_Z3A is filled from the Border by c_WZA.c_QY3 and then assigned.
                        c_Z3A border = new c_Z3A();
                        c_WZA.c_QY3( border, (Border)value );
                        target.c_X6M = border;
                        break;
                    }
                case ( 0x49 ):
                    {
                        // Keys 0x49 to 0x4e all need a boxed short; a boxed int throws.
                        target.c_Y32 = (short)value;
                        break;
                    }
                case ( 0x4a ):
                    {
                        target.c_Z32 = (short)value;
                        break;
                    }
                case ( 0x4b ):
                    {
                        target.c_MX2 = (short)value;
                        break;
                    }
                case ( 0x4c ):
                    {
                        target.c_LX2 = (short)value;
                        break;
                    }
                case ( 0x4d ):
                    {
                        target.c_TFH = (short)value;
                        break;
                    }
                case ( 0x4e ):
                    {
                        target.c_NX2 = (short)value;
                        break;
                    }
                case ( 0x4f ):
                    {
                        target.c_VDY = (bool)value;
                        break;
                    }
                case ( 0x6b ):
                    {
                        target.c_D2W = (int)value;
                        break;
                    }
                case ( 0x6c ):
                    {
                        target.c_N32 = (bool)value;
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Removes the entry keyed 27139 from the underlying c_HTY list, if there is one.
    /// </summary>
    private static void RemoveExcludedItem( c_T5A items )
    {
        lock ( s_syncRoot )
        {
            c_V5A item = items[ 27139 ];
            if ( item != null )
            {
                items.c_HTY.Remove( item );
            }
        }
    }
    /// <summary>
    /// Rebuilds items without skipped codes. A copy is taken with c_PAC and c_SWB is called on the
    /// original. Each copied entry whose c_UFB is not in SkippedCodes is then added back with
    /// c_QDC, keeping the original order.
    /// </summary>
    private static void RemoveSkippedItems( c_T5A items )
    {
        lock ( s_syncRoot )
        {
            c_T5A copy;
            // The loop reads from the copy because the original is changed by c_SWB and refilled
            // while the loop runs.
            copy = items.c_PAC();
            items.c_SWB();
            for ( int i = 0, count = copy.c_HTY.Count; i < count; i++ )
            {
                c_V5A item = copy.c_HTY[ i ];
                // List.Contains is a linear search, so each item is checked against up to 121
                // codes.
                if ( !SkippedCodes.Contains( (int)item.c_UFB ) )
                {
                    items.c_QDC( item );
                }
            }
            copy.c_SWB();
            copy = null;
        }
    }
    /// <summary>
    /// The one lock shared by every method in this class.
    /// </summary>
    private static readonly object s_syncRoot = new object();
}
