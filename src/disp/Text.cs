/*
 * Draws a string in a sprite font, either at a fixed point or at an offset from an actor, and can
 * animate it with one of four timed effects. The string's size is measured once, when the object
 * is made. update first moves a following text back to its actor. Then, only while an effect is
 * applied, it moves, hides or marks the text for removal, using a tick counter that ApplyEffect
 * resets. draw reads the same counter to lift Cool text, and subtracts the viewport for actors in
 * world space.
 */
namespace Pizzarian.disp
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    internal class Text : Displayable
    {
        public enum TextEffect { Cool, ScrollAndBlink, MissionIntro, Blink }

        private SpriteFont font;
        private string text;
        private Actor target;
        private Point offset;
        private Color color;
        private bool haseffect;
        private TextEffect effect;
        private int speed;
        /// <summary>
        /// Counts updates since the last ApplyEffect, and only advances while an effect is applied.
        /// </summary>
        private int tick;
        /// <summary>
        /// draw skips hidden text, and both ApplyEffect and RemoveEffect set this back to true, so
        /// switching effects never leaves a blinking text hidden.
        /// </summary>
        private bool visible;
        private bool donotclear;

        public Text(SpriteFont font, string text, int x, int y, Color c)
        {
            this.font = font;
            this.text = text;
            this.name = text;
            this.pos = new Point(x, y);
            Vector2 size = font.MeasureString(text);
            // Measured from the text given here, with fractions truncated. ScrollAndBlink uses the
            // width to tell when the text has left the screen.
            this.graphsize = new Point((int)size.X, (int)size.Y);
            this.color = c;
            this.visible = true;
            this.uniqueid = Displayable.ReservedUID;
        }

        public Text(SpriteFont font, string text, Actor target, int offsetx, int offsety, Color c)
            : this(font, text, target.Position.X + offsetx, target.Position.Y + offsety, c)
        {
            this.target = target;
            this.offset = new Point(offsetx, offsety);
        }

        public bool DoNotClear
        {
            get { return this.donotclear; }
            set { this.donotclear = value; }
        }

        public void ApplyEffect(TextEffect e)
        {
            this.ApplyEffect(e, 1);
        }

        public void ApplyEffect(TextEffect e, int speed)
        {
            this.haseffect = true;
            this.effect = e;
            this.speed = speed;
            this.tick = 0;
            this.visible = true;
        }

        public void RemoveEffect()
        {
            this.haseffect = false;
            this.visible = true;
        }

        public override Displayable duplicate()
        {
            Text t = (this.target != null) ? new Text(this.font, this.text, this.target, this.offset.X, this.offset.Y, this.color) : new Text(this.font, this.text, this.pos.X, this.pos.Y, this.color);
            if (this.haseffect)
                t.ApplyEffect(this.effect, this.speed);
            t.DoNotClear = this.donotclear;
            return t;
        }

        public override void update(double time)
        {
            if (this.target != null)
                this.pos = new Point(this.target.Position.X + this.offset.X, this.target.Position.Y + this.offset.Y);
            if (!this.haseffect)
                return;

            // one step every 64/speed ticks of the 64-tick second
            int step = 64 / this.speed;
            switch (this.effect)
            {
                case TextEffect.Cool: // pops up, drifts upwards (see draw) and is gone after two steps
                    // At speed 1 the step is 64, so the text is marked on the update that sees
                    // tick 128, by which time draw has lifted it about 32 pixels.
                    this.remove = this.tick >= step * 2;
                    break;
                case TextEffect.ScrollAndBlink: // crosses the screen from the right edge and is gone past the left one
                    this.pos.X -= 2;
                    this.visible = (this.tick / 8) % 2 == 0;
                    // Marked once the right edge is left of 0: a 40-pixel text at X = -41 ends at
                    // -1.
                    this.remove = this.pos.X + this.graphsize.X < 0;
                    break;
                case TextEffect.MissionIntro: // stays while the player flies in
                    this.remove = this.tick >= step * 3;
                    break;
                case TextEffect.Blink: // blinks until removed
                    // At speed 1 half a step is 32 ticks, so the text shows for ticks 0 to 31,
                    // hides for 32 to 63, and so on; this effect never sets remove.
                    this.visible = (this.tick / (step / 2)) % 2 == 0;
                    break;
            }
            this.tick++;
        }

        public override void draw(Rectangle viewport, SpriteBatch batch)
        {
            if (!this.visible)
                return;
            bool world = this.target != null && this.target.UsesWorldspace;
            int rise = (this.haseffect && this.effect == TextEffect.Cool) ? this.tick / 4 : 0;
            batch.DrawString(this.font, this.text, new Vector2(this.pos.X - (world ? viewport.X : 0), this.pos.Y - rise - (world ? viewport.Y : 0)), this.color);
        }
    }
}
