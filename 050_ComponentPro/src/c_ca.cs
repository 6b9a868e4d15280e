/// <summary>
/// Lists ten ushort header id constants. c_bb355f41 returns true for exactly those ten values (1,
/// 7, 9, 10, 12, 13, 15, 23, 21838, 39169) and false for any other id; the nested switches act as
/// one membership test. The method does not read the constants a to j but repeats their values as
/// literals, so adding or changing an id means editing both the constant list and the switch.
/// </summary>
internal class c_ca
{
    public const ushort a = 1;

    public const ushort b = 7;

    public const ushort c = 9;

    public const ushort d = 10;

    public const ushort e = 12;

    public const ushort f = 13;

    public const ushort g = 15;

    public const ushort h = 23;

    public const ushort i = 21838;

    public const ushort j = 39169;

    public static bool c_bb355f41(ushort headerId)
    {
        switch (headerId)
        {
        
        case 1:
            return true;
        
        case 7:
            return true;
        
        case 9:
            return true;
        default:
            {
                switch (headerId)
                {
                case 10:
                    return true;
                
                case 12:
                    return true;
                default:
                    {
                        switch (headerId)
                        {
                        case 13:
                            return true;
                        
                        case 15:
                            return true;
                        
                        case 23:
                            return true;
                        
                        case 21838:
                            return true;
                        
                        case 39169:
                            return true;
                        
                        }
                        break;
                    }
                }
            }
            break;
        
        }
        return false;
    }
}
