/*
 * Three target framework choices with explicit values zero through two.
 */
namespace ComponentPro
{
    public enum TargetFramework
    {
        Net_2 = 0,
        Net_4 = 1,
        Net_5 = 2,
    }
}
