/*
 * Holds a position (line, column and position) and a c_RP kind, all set once in the constructor
 * and read-only afterwards; Expression and Tag derive from it to carry these values.
 */
using System;

internal class Element
{
    private readonly int line;
    private readonly int column;
    private readonly int position;
    private readonly c_RP type;

    public Element(int line, int column, int position, c_RP type)
    {
        this.line = line;
        this.column = column;
        this.position = position;
        this.type = type;
    }

    public int Line
    {
        get { return line; }
    }

    public int Column
    {
        get { return column; }
    }

    public int Position
    {
        get { return position; }
    }

    public c_RP Type
    {
        get { return type; }
    }
}
