namespace VirtualInput
{
    /// <summary>The eight directions of NormalDirection2D, and none.</summary>
    public enum Direction2D { ZERO, UP, DOWN, LEFT, LEFT_DOWN, LEFT_UP, RIGHT, RIGHT_DOWN, RIGHT_UP }
}
