namespace Pizzarian
{
    public enum Language
    {
        English,
        Spanish,
        Japanese
    };
    public enum Location
    {
        TopLeft,
        TopMiddle,
        TopRight,
        MiddleLeft,
        Center,
        MiddleRight,
        BottomLeft,
        BottomMiddle,
        BottomRight
    };
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    };
}
