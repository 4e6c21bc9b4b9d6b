/*
 * Checks map building, drawing, animation and the camera on the game's thread, where a graphics
 * device exists. The map tests pass as long as building or drawing throws nothing. WithCamera
 * widens the camera's map for a test, then sets the destination, map size and position back, so
 * later tests find the camera as it was.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Pizzarian.disp;
using Pizzarian.util;
using Xunit;

namespace Pizzarian.Tests
{
    // Maps, animation and the camera, on the game's thread where they need its graphics device.
    [Collection("Game")]
    public class DisplayTests
    {
        readonly GameFixture fixture;
        public DisplayTests(GameFixture f) { fixture = f; }

        // a map 16 x 4096 pixels tall, two chunks of exactly the largest texture size
        static Tile[,] TallTiles()
        {
            // One column of 256 tiles, each 16 pixels tall, gives 4096 pixels.
            Tile[,] tiles = new Tile[1, 256];
            for (int j = 0; j < 256; j++) tiles[0, j] = new Tile(0, 0);
            return tiles;
        }

        [Fact]
        public void MapOfExactTextureChunksIsBuilt()
        {
            // Passes as long as the constructor throws nothing for a map this tall.
            fixture.Do(() => new Map(null, 0, "Tall", 0, 1, Point.Zero, false, false, Point.Zero, new Rectangle(16, 16, 0, 0),
                Loader.LoadTexture("PTiles"), TallTiles(), new Point(16, 16), new Point(1, 256), Point.Zero));
        }

        [Fact]
        public void CompiledMapOfExactTextureChunksIsDrawn()
        {
            fixture.Do(() =>
            {
                CompiledMap map = new CompiledMap(null, 0, "Tall", 0, 1, Point.Zero, false, false, Point.Zero, new Rectangle(16, 16, 0, 0),
                    Loader.LoadTexture("PTiles"), new Point(16, 16), new Point(1, 256), Point.Zero);
                // Drawing the tiles into the compiled map is the test; any exception fails it.
                map.DrawTilesToDisplay(new List<Tile[,]> { TallTiles() });
            });
        }

        [Fact]
        public void AnimationWithNegativeSpeedKeepsStepping()
        {
            Animation anim = new Animation(2, 3, new Point(16, 16));
            for (int i = 0; i < 3; i++) anim.update(true, -1);
            // Three updates at speed -1 must still advance to the third frame, 32 pixels into the
            // strip.
            Assert.Equal(32, anim.GetSource(0, 0).X);   // the third frame
        }

        // runs a on a camera over a map 400 pixels larger than the screen, then puts the camera back
        void WithCamera(Action a)
        {
            fixture.Do(() =>
            {
                Rectangle saved = Camera.Viewport;
                Point max = Camera.MaxBounds;
                // A map 400 pixels larger than the screen in both directions gives the camera 400
                // pixels of travel each way.
                Camera.SetMapSize(saved.Width + 400, saved.Height + 400);
                try { a(); }
                finally
                {
                    Camera.SetDestination(Point.Zero);
                    // The map size is rebuilt as MaxBounds plus the screen size, which gives back
                    // the size that produced the saved MaxBounds.
                    Camera.SetMapSize(max.X + saved.Width, max.Y + saved.Height);
                    Camera.SetPosition(saved.X, saved.Y);
                }
            });
        }

        [Fact]
        public void CameraMovingBackStopsAtItsDestination()
        {
            WithCamera(() =>
            {
                Camera.SetPosition(300, 300);
                Camera.SetDestination(100, 100);
                int last = 300;
                for (int i = 0; i < 400; i++)
                {
                    Camera.update(TheGame.TICK);
                    // Each of the 400 ticks must keep Y at or below the previous value, so the
                    // camera never overshoots 100 and comes back.
                    Assert.True(Camera.Viewport.Y <= last, "moved back past " + last);
                    last = Camera.Viewport.Y;
                }
                Assert.Equal(new Point(100, 100), Camera.Viewport.Location);
            });
        }

        [Fact]
        public void CameraIsAtDestinationAfterJumpingThere()
        {
            WithCamera(() =>
            {
                Camera.SetDestination(200, 150);
                Camera.JumpToDestination();
                // JumpToDestination alone must be enough for IsAtDestination, with no update.
                Assert.True(Camera.IsAtDestination);
            });
        }
    }
}
