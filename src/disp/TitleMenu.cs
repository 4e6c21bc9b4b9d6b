/*
 * An empty class that declares no fields, methods or base type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Pizzarian.util;

namespace Pizzarian.disp {
    class TitleMenu {
    }
}
