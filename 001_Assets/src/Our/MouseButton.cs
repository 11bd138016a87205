/*
 * Left, Right and Mid are 0 to 2, as in Unity's Input.GetMouseButton; Count is 3.
 */
namespace Our {
    public enum MouseButton {
        Left = 0,
        Right = 1,
        Mid = 2,
        Count = 3
    }

    /// <summary>
    /// Each value is -(MouseButton + 1); for example, Right 1 becomes -2.
    /// </summary>
    public enum NguiMouseButton {
        Left = -1,
        Right = -2,
        Mid = -3
    }
}
