/*
 * A class with only an empty constructor; it holds no state and performs no work.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Pizzarian.disp;

namespace Pizzarian.util {
    class StorageHandler {
        public StorageHandler() {
        }
    }
}
