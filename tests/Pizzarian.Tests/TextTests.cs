/*
 * Each test adds a Text to Overlay on the game thread through fixture.Do, ticks Overlay.update by
 * hand, then reads RemoveOverlay's result: false means the text already removed itself, true means
 * it was still there.
 */
using Microsoft.Xna.Framework;
using Pizzarian.disp;
using Pizzarian.util;
using Xunit;

namespace Pizzarian.Tests
{
    [Collection("Game")]
    public class TextTests
    {
        readonly GameFixture fixture;
        public TextTests(GameFixture f) { fixture = f; }

        [Fact]
        public void CoolTextRemovesItselfWhileAPlainTextStays()
        {
            fixture.Do(() =>
            {
                Text cool = new Text(DialogHandler.OutlinedFont, "COOL!", 40, 4, Color.White);
                cool.ApplyEffect(Text.TextEffect.Cool, 1);
                int cooluid = Overlay.AddText(cool);
                int plainuid = Overlay.AddText("GAME OVER", 40, 40, Color.White);
                // 200 ticks are taken to outlast the Cool effect, while plain text has no end of
                // its own.
                for (int i = 0; i < 200; i++) Overlay.update(TheGame.TICK);
                Assert.False(Overlay.RemoveOverlay(cooluid));
                Assert.True(Overlay.RemoveOverlay(plainuid));
                Overlay.update(TheGame.TICK);
            });
        }

        [Fact]
        public void ScrollingTextLeavesPastTheLeftEdge()
        {
            fixture.Do(() =>
            {
                // Starts at x = SCREENWIDTH, just past the right edge.
                Text warning = new Text(DialogHandler.OutlinedFont, "!!! POLICE APPROACHING !!!", TheGame.SCREENWIDTH, TheGame.SCREENHEIGHT / 2 - 5, Color.White);
                warning.ApplyEffect(Text.TextEffect.ScrollAndBlink, 1);
                int uid = Overlay.AddText(warning);
                Overlay.update(TheGame.TICK);
                // One tick must already move it left onto the screen.
                Assert.True(warning.Position.X < TheGame.SCREENWIDTH);
                // 400 ticks are taken to carry it past the left edge, where it removes itself.
                for (int i = 0; i < 400; i++) Overlay.update(TheGame.TICK);
                Assert.False(Overlay.RemoveOverlay(uid));
            });
        }
    }
}
