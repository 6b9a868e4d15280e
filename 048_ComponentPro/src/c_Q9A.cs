// Written from its callers (the record factory c_GAB, the drawing writers EscherArray and c_D8A): the solver
// container (0xF005) a drawing ends with after its group and background shapes.
using ComponentPro.Word;

internal class c_Q9A : c_A8A
{
    internal c_Q9A() : base(c_GBB.F)
    {
    }
}
