/// <summary>
/// Creates c_dh, c_di and c_dj items from a name, a parent c_dh and c_du properties.
/// </summary>
internal interface c_l
{
    c_dh c_8a8c2a24(string name, c_dh parent, c_du properties);
    c_di c_391b674b(string name, c_dh parent, c_du properties);
    c_dj c_8da964fd(string name, c_dh parent, c_du properties);
}
