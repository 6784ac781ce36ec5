/*
 * Stores a plain pair of integer coordinates, x and y, as a value type.
 */
using UnityEngine;

public struct Vector2I
{
    public int    x;

    public int    y;

    public Vector2I( int __x, int __y )
    {
        x = __x;
        y    = __y;
    }

    public override string ToString ()
    {
        // Joins both values with a comma and no space, so x=3, y=4 gives "3,4".
        return x + "," + y;
    }
}
