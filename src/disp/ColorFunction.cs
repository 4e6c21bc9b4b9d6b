/*
 * Defines a delegate computing a Color from a tick and an offset.
 */
using Microsoft.Xna.Framework;
namespace Pizzarian.disp
{
    public delegate Color ColorFunction(int tick, int offset);
}
