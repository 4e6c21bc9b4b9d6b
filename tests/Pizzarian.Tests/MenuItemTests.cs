/*
 * Checks that choosing No in a tutorial prompt replaces the open dialog with the message's two
 * pages. The message is two localized phrases joined by '^', which the second page's assert
 * expects to split them. A three-page dialog is opened under the menu first, and everything is
 * closed at the end so later tests start with no dialog.
 */
using Microsoft.Xna.Framework;
using Pizzarian.disp;
using Pizzarian.util;
using Xunit;

namespace Pizzarian.Tests
{
    [Collection("Game")]
    public class MenuItemTests
    {
        readonly GameFixture fixture;
        public MenuItemTests(GameFixture f) { fixture = f; }

        [Fact]
        public void DeclinedTutorialShowsBothPagesWithTheirColons()
        {
            fixture.Do(() =>
            {
                DialogHandler.CloseAll();
                string page2 = LocalizationHandler.GetPhrase("suggesttutorial05");
                string message = LocalizationHandler.GetPhrase("suggesttutorial04") + "^" + page2;
                DialogHandler.OpenDialog(new DialogBox(new string[] { "1", "2", "3" }, Point.Zero, new Point(220, 80)));
                Menu menu = new Menu(new string[] { "Yes", "No" }, new string[] { "0:0|c:-2", "c:-2|d:" + message }, Menu.Layout.Horizontal, Point.Zero, new Point(128, 32));
                DialogHandler.OpenMenu(menu);
                menu.SetSelect(1);
                // Item 1, No, runs its action string, which ends in a dialog built from the
                // message.
                menu.SelectedItem.ExecuteActions();

                DialogBox shown = DialogHandler.CurrentDialog;
                Assert.Equal(2, shown.PageCount);
                // Skipping prints the first page in full, so Proceed turns to the second instead
                // of finishing the first.
                shown.CurrentPage.Skip();
                shown.Proceed();
                // The page's text is compared with its line breaks turned back into spaces.
                Assert.Equal(page2, shown.CurrentPage.FullText.Replace('\n', ' '));
                DialogHandler.CloseAll();
            });
        }
    }
}
