/// <summary>
/// Idle, Running and Finished; Idle is 0, the value of an unassigned field.
/// </summary>
internal enum ShellState {
    Idle = 0,
    Running = 1,
    Finished = 2,
}
