/// <summary>
/// Steps numbered 0 through 8; Step8 is set to 8, the same value it would take anyway.
/// </summary>
internal enum StepKind
{
    Step0,
    Step1,
    Step2,
    Step3,
    Step4,
    Step5,
    Step6,
    Step7,
    Step8 = 8
}
