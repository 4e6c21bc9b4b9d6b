/*
 * Holds one inventory item's fixed details and a changeable count, and builds icon images from a
 * shared icon sheet. Icon returns a bare image at the origin, while GetImageOverlay places the
 * same icon near the bottom-right corner of the screen with the count as a subtitle. Copy makes a
 * fresh item with the same details and a count of zero.
 */
namespace Pizzarian.disp
{
    class Item
    {
        int itemid;
        string name;
        /// <summary>
        /// Stored but not exposed by any member here.
        /// </summary>
        string idcode;
        string description;
        int msrp;
        int maxcount;
        /// <summary>
        /// Count has no check against maxcount; the setter accepts any value.
        /// </summary>
        int count;
        public Item(int id, string n, string c, string d, int p, int mc)
        {
            itemid = id;
            name = n;
            idcode = c;
            description = d;
            msrp = p;
            maxcount = mc;
            count = 0;
        }
        public int ItemID
        {
            get
            {
                return itemid;
            }
        }
        public string Name
        {
            get
            {
                return name;
            }
        }
        public string Description
        {
            get
            {
                return description;
            }
        }
        public int MSRP
        {
            get
            {
                return msrp;
            }
        }
        public int MaxCount
        {
            get
            {
                return maxcount;
            }
        }
        public int Count
        {
            get
            {
                return count;
            }
            set
            {
                count = value;
            }
        }
        public Image Icon
        {
            get
            {
                Image i = new Image(util.Loader.LoadTexture("Icons"), 0, 0);
                // Icons sit ten per row in 32px cells starting 256px down the sheet, so item 23
                // maps to x 96, y 320.
                i.SetSource((itemid % 10) * 32, (itemid/10)*32 + 256, 32, 32);
                return i;
            }
        }
        public Image GetImageOverlay()
        {
            // Placed 48px from the right edge and 44px from the bottom.
            Image i = new Image(util.Loader.LoadTexture("Icons"), TheGame.SCREENWIDTH-48, TheGame.SCREENHEIGHT-44);
            i.SetSource((itemid % 10) * 32, (itemid/10)*32 + 256, 32, 32);
            i.SetSubtitle(count.ToString());
            return i;
        }
        public Item Copy()
        {
            // Count is not passed, so the copy starts at zero.
            return new Item(itemid, name, idcode, description, msrp, maxcount);
        }
    }
}
