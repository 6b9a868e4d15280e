/// <summary>
/// Value type holding four public integer fields, all zero by default.
/// </summary>
internal struct c_GOA
{
    public int c_UQA;

    public int c_GQA;

    public int c_VQA;

    public int c_WQA;
}
