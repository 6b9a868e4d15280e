/// <summary>
/// c_8ba2188b hands out a name, instruction, prompts and echo flags, and c_3159bcff takes the
/// responses.
/// </summary>
internal interface c_cl
{
    c_ci c_cd7bf0b7();
    void c_8ba2188b(out string name, out string instruction, out string[] prompts, out bool[] echo);
    bool c_3159bcff(string[] responses);
    void c_8db45fd6();
}
