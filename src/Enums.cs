/*
 * Shared enumerations for the Pizzarian namespace: languages, the nine grid positions, four
 * directions, and two sets of explicitly numbered values.
 */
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
    /// <summary>
    /// Several names share one value here, so they compare equal once cast, and converting a value
    /// back to a name cannot tell them apart.
    /// </summary>
    public enum Pixelworks
    {
        BombBase = 2,
        RepairObj = 2,
        BombExplode = 3,
        MedBombExplode = 3,
        StarbombaBase = 5,
        Occupant = 19,
        Sparklers = 22,
        Phaser = 24,
        Trailer = 24
    };
    /// <summary>
    /// Values are set explicitly, so each member's number is fixed and does not depend on its
    /// position.
    /// </summary>
    public enum Shakes
    {
        Bomb = 64,
        MegaBomb = 128
    };
}
