/*
 * Checks dialog boxes through their public calls: paging with Proceed, letter-by-letter printing
 * at a given speed, variable substitution in Parse, and line ranges of a page. It also checks that
 * a localized phrase names different keys depending on the number-pad setting. Most tests run on
 * the game's thread; the last two use only a page and static settings.
 */
using Microsoft.Xna.Framework;
using Pizzarian.disp;
using Pizzarian.util;
using Xunit;

namespace Pizzarian.Tests
{
    // Dialog boxes, their pages and the text put into them.
    [Collection("Game")]
    public class DialogTests
    {
        readonly GameFixture fixture;
        public DialogTests(GameFixture f) { fixture = f; }

        [Fact]
        public void SkippingTheFirstPageLeavesTheLaterPagesToShow()
        {
            fixture.Do(() =>
            {
                DialogBox box = new DialogBox(new string[] { "first page", "second page" }, Point.Zero, new Point(220, 80));
                box.Open();
                box.Proceed();          // skips the printing of the first page
                Assert.False(box.IsComplete);
                box.Proceed();
                box.Proceed();          // skips the printing of the last page
                Assert.True(box.IsComplete);
            });
        }

        [Fact]
        public void TextSpeedAboveSixtyFourPrintsALetterEachFrame()
        {
            fixture.Do(() =>
            {
                DialogBox box = new DialogBox("Hello", Point.Zero, new Point(220, 80));
                // Two updates at speed 128 must print exactly two letters of "Hello".
                box.SetSpeed(128);
                box.Open();
                box.update(TheGame.TICK);
                box.update(TheGame.TICK);
                Assert.Equal("He", box.CurrentPage.CurrentLines[0]);
            });
        }

        [Fact]
        public void VariableNotesEndAtPunctuationAndNewlines()
        {
            fixture.Do(() =>
            {
                // The expected text is built from the stored value 0, so the test holds whatever
                // that value is.
                string value = DataStore.GetValue(0).ToString();
                Assert.Equal("You have " + value + ".", DialogHandler.Parse("You have @g:0."));
                Assert.Equal(value + "\nmore", DialogHandler.Parse("@g:0\nmore"));
            });
        }

        [Fact]
        public void LinesUpToOrPastTheEndIncludeTheLastLine()
        {
            DialogPage page = new DialogPage("one\ntwo\nthree");
            // Skip prints the whole page, so GetLines sees all three lines.
            page.Skip();
            Assert.Equal("one\ntwo\nthree\n", page.GetLines(0, 2));
            // An end index of 9, past the last line (index 2), still returns up to the last line,
            // each line followed by a newline.
            Assert.Equal("two\nthree\n", page.GetLines(1, 9));
        }

        [Fact]
        public void PhrasesNameTheNumberPadKeysOnceTheControlsAreChanged()
        {
            // USENUMPAD is static, so its value is saved and put back in finally even if an assert
            // fails.
            bool numpad = TheGame.USENUMPAD;
            try
            {
                TheGame.USENUMPAD = false;
                Assert.Contains(DialogHandler.XKEY, LocalizationHandler.GetPhrase("shopowner04"));
                TheGame.USENUMPAD = true;
                Assert.Contains(DialogHandler.DKEY, LocalizationHandler.GetPhrase("shopowner04"));
            }
            finally { TheGame.USENUMPAD = numpad; }
        }
    }
}
