/*
 * Declares a class with only a parameterless constructor, holding no state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Pizzarian.util {
    class SteamAchievement {


        public SteamAchievement() {


        }

    }
}
