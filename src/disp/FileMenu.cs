/*
 * Shows four save slots as a menu, in a save or a load flavour picked by the constructor, and
 * draws a file summary box beside each slot. The constructor reads every slot's summary through
 * FileHandler; SaveState writes a slot and re-reads its summary, and LoadState loads an existing
 * slot and closes all dialogs when it succeeds.
 */
using Pizzarian.util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Pizzarian.disp
{
    class FileMenu : Menu
    {
        public enum FileMenuType
        {
            Save,
            Load
        }

        private FileInfoBox[] fileinfo;
        private string extension;

        /// <summary>
        /// Menu points sit 56 pixels apart from y 28; the two string sets differ only by Save or
        /// Load.
        /// </summary>
        public FileMenu(FileMenuType type)
            : base(new Point[] { new Point(88, 28), new Point(88, 84), new Point(88, 140), new Point(88, 196) },
                (type == FileMenuType.Save) ? new string[] { "1:0", "1:1", "1:2", "1:3" } : new string[] { "2:0", "2:1", "2:2", "2:3" },
                Point.Zero, new Point(TheGame.SCREENWIDTH, TheGame.SCREENHEIGHT))
        {
            ShowBackground = false;
            extension = ".sav";
            fileinfo = new FileInfoBox[4];
            for (int i = 0; i < fileinfo.Length; i++)
            {
                fileinfo[i] = GetFileInfo(i);
            }
        }

        private FileInfoBox GetFileInfo(int i)
        {
            FileInfoBox fi = FileHandler.GetSaveInfo("save" + i + extension);
            // Boxes share the 56-pixel row step, 20 pixels above each point: slot 2 sits at (96,
            // 120) next to point (88, 140).
            fi.SetPosition(96, 56 * i + 8);
            return fi;
        }

        public void SaveState(int i)
        {
            if (FileHandler.SaveState("save" + i + extension))
            {
                // The cached box is rebuilt only on success, so draw shows the new summary.
                fileinfo[i] = GetFileInfo(i);
            }
            else
            {
                DialogHandler.OpenFileErrorMessage("There was an error saving your file. Please make sure the disk is accessible and try again.");
            }
        }

        public void LoadState(int i)
        {
            // When the slot file is missing, nothing happens and no message is shown.
            if (FileHandler.FileExists("savedata/save" + i + extension))
            {
                if (FileHandler.LoadState("save" + i + extension))
                {
                    DialogHandler.CloseAll();
                }
                else
                {
                    DialogHandler.OpenFileErrorMessage("There was an error loading your file. Please make sure the disk is accessible and try again.");
                }
            }
        }

        public override void draw(Rectangle viewport, SpriteBatch batch)
        {
            // The summary boxes are drawn after the base menu.
            base.draw(viewport, batch);

            for (int i = 0; i < fileinfo.Length; i++)
            {
                fileinfo[i].draw(viewport, batch);
            }
        }
    }
}
