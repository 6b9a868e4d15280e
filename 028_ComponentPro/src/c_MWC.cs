/// <summary>
/// Factory interface whose single method produces a c_UNC; c_VNC's nested factory implements it.
/// </summary>
internal interface c_MWC
{
    c_UNC c_C4();
}
