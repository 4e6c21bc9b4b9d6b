/*
 * Turns keyboard and gamepad state into one set of per-function counters that the rest of the game
 * polls by property or by name. The two update overloads feed it; whichever device is in use owns
 * the counters, and input on the other device switches the mode. Each counter is 0 when idle,
 * counts up from 1 while held and is -1 for one update after release, so the Pressed, Down,
 * DownTime and Released members all read the same field. StartInputCheck and repeated
 * CheckForInput calls rebind gamepad buttons one function at a time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;

namespace Pizzarian.util
{
    static class InputHandler
    {
        /// <summary>
        /// Keyboard key per function, indexed by the F_ constants; until SetKey fills an entry it
        /// holds default(Keys).
        /// </summary>
        private static Keys[] keys = new Keys[FUNCTIONCOUNT];
        /// <summary>
        /// Gamepad button code (a B_ constant) per function. Entries start at 0, which is B_A, so
        /// until they are set every function reads the A button.
        /// </summary>
        private static int[] buttons = new int[FUNCTIONCOUNT];
        /// <summary>
        /// True only after SetDefaultButtons; any later SetButton call or rebinding through
        /// CheckForInput clears it.
        /// </summary>
        private static bool usingdefaults = false;

        /// <summary>
        /// Indexes into keys and buttons. FUNCTIONCOUNT must stay one past the highest index,
        /// because the rebinding sequence ends when currentfunction reaches it.
        /// </summary>
        public const int F_ACCEPT = 0, F_DENY = 1, F_JUMP = 2, F_ACT = 3, F_MENU = 4, F_L = 5, F_R = 6, F_START = 7, F_BACK = 8, F_UP = 9, F_DOWN = 10, F_LEFT = 11, F_RIGHT = 12;
        private const int FUNCTIONCOUNT = 13;
        /// <summary>
        /// Codes stored in buttons; update and CheckForInput translate each one to a physical
        /// button or D-pad direction.
        /// </summary>
        public const int B_A = 0, B_B = 1, B_X = 2, B_Y = 3, B_START = 4, B_BACK = 5, B_L = 6, B_R = 7, B_DUP = 8, B_DDOWN = 9, B_DLEFT = 10, B_DRIGHT = 11;

        /// <summary>
        /// Decides which update overload writes the counters: true for the gamepad, false for the
        /// keyboard.
        /// </summary>
        private static bool gamepadmode = false;

        /// <summary>
        /// Set from IsConnected in gamepad mode and forced to true in keyboard mode.
        /// </summary>
        private static bool connected = false;

        /// <summary>
        /// Rebinding state: checkinginput marks a sequence in progress, waitforrelease blocks
        /// assignment until every button is up, and currentfunction is the F_ index that the next
        /// press binds.
        /// </summary>
        private static bool checkinginput = false;
        private static bool waitforrelease = false;
        private static int currentfunction = 0;

        /// <summary>
        /// Frame counters per function: 0 idle, n for the nth update held, -1 on the update after
        /// release. Pressed means 1, Down means above 0, Released means -1.
        /// </summary>
        private static int accept = 0;
        private static int deny = 0;
        private static int jump = 0;
        private static int act = 0;
        private static int menu = 0;
        private static int l = 0;
        private static int r = 0;
        private static int start = 0;
        private static int back = 0;
        private static int up = 0;
        private static int down = 0;
        private static int left = 0;
        private static int right = 0;

        /// <summary>
        /// Raw stick and trigger values, copied only in gamepad mode and zeroed in keyboard mode or
        /// by ClearStates.
        /// </summary>
        private static Vector2 lstick = new Vector2();
        private static Vector2 rstick = new Vector2();

        private static float ltrigger = 0f;
        private static float rtrigger = 0f;

        public static bool UsingGamepad
        {
            get { return gamepadmode; }
        }

        public static bool UsingGamepadDefaults
        {
            get
            {
                return usingdefaults;
            }
        }

        public static bool ControllerConnected
        {
            get { return connected; }
        }

        public static bool IsCheckingInput
        {
            get { return checkinginput; }
        }

        /// <summary>
        /// Escape is shared by deny, menu and back, and Enter by accept and start, so one key
        /// advances several counters at once. Keys have no defaults flag.
        /// </summary>
        public static void SetDefaultKeys()
        {
            SetKey(F_ACCEPT, Keys.Enter);
            SetKey(F_DENY, Keys.Escape);
            SetKey(F_JUMP, Keys.Z);
            SetKey(F_ACT, Keys.X);
            SetKey(F_MENU, Keys.Escape);
            SetKey(F_START, Keys.Enter);
            SetKey(F_BACK, Keys.Escape);
            SetKey(F_L, Keys.LeftShift);
            SetKey(F_R, Keys.RightShift);
            SetKey(F_UP, Keys.Up);
            SetKey(F_DOWN, Keys.Down);
            SetKey(F_LEFT, Keys.Left);
            SetKey(F_RIGHT, Keys.Right);
        }

        /// <summary>
        /// Each SetButton call clears usingdefaults, so the flag has to be set after the calls.
        /// </summary>
        public static void SetDefaultButtons()
        {
            SetButton(F_ACCEPT, B_A);
            SetButton(F_DENY, B_B);
            SetButton(F_JUMP, B_A);
            SetButton(F_ACT, B_B);
            SetButton(F_MENU, B_BACK);
            SetButton(F_START, B_START);
            SetButton(F_BACK, B_BACK);
            SetButton(F_L, B_L);
            SetButton(F_R, B_R);
            SetButton(F_UP, B_DUP);
            SetButton(F_DOWN, B_DDOWN);
            SetButton(F_LEFT, B_DLEFT);
            SetButton(F_RIGHT, B_DRIGHT);
            // A and B are shared by two functions each, and menu and back share the Back button.
            usingdefaults = true;
        }

        /// <summary>
        /// String lookups mirror the named properties below; names are case-sensitive, and an
        /// unknown name gives false.
        /// </summary>
        public static bool ButtonPressed(String name)
        {
            switch (name)
            {
                case "Accept":
                    return accept == 1;
                case "Deny":
                    return deny == 1;
                case "Jump":
                    return jump == 1;
                case "Act":
                    return act == 1;
                case "Up":
                    return up == 1;
                case "Down":
                    return down == 1;
                case "Left":
                    return left == 1;
                case "Right":
                    return right == 1;
                case "L":
                    return l == 1;
                case "R":
                    return r == 1;
                case "Start":
                    return start == 1;
                case "Back":
                    return back == 1;
                case "Menu":
                    return menu == 1;
                default:
                    return false;
            }
        }

        public static bool ButtonDown(String name)
        {
            switch (name)
            {
                case "Accept":
                    return accept > 0;
                case "Deny":
                    return deny > 0;
                case "Jump":
                    return jump > 0;
                case "Act":
                    return act > 0;
                case "Up":
                    return up > 0;
                case "Down":
                    return down > 0;
                case "Left":
                    return left > 0;
                case "Right":
                    return right > 0;
                case "L":
                    return l > 0;
                case "R":
                    return r > 0;
                case "Start":
                    return start > 0;
                case "Back":
                    return back > 0;
                case "Menu":
                    return menu > 0;
                default:
                    return false;
            }
        }

        /// <summary>
        /// An unknown name returns -1, the same value a known function holds on its release update.
        /// </summary>
        public static int ButtonDownTime(String name)
        {
            switch (name)
            {
                case "Accept":
                    return accept;
                case "Deny":
                    return deny;
                case "Jump":
                    return jump;
                case "Act":
                    return act;
                case "Up":
                    return up;
                case "Down":
                    return down;
                case "Left":
                    return left;
                case "Right":
                    return right;
                case "L":
                    return l;
                case "R":
                    return r;
                case "Start":
                    return start;
                case "Back":
                    return back;
                case "Menu":
                    return menu;
                default:
                    return -1;
            }
        }

        public static bool ButtonReleased(String name)
        {
            switch (name)
            {
                case "Accept":
                    return accept == -1;
                case "Deny":
                    return deny == -1;
                case "Jump":
                    return jump == -1;
                case "Act":
                    return act == -1;
                case "Up":
                    return up == -1;
                case "Down":
                    return down == -1;
                case "Left":
                    return left == -1;
                case "Right":
                    return right == -1;
                case "L":
                    return l == -1;
                case "R":
                    return r == -1;
                case "Start":
                    return start == -1;
                case "Back":
                    return back == -1;
                case "Menu":
                    return menu == -1;
                default:
                    return false;
            }
        }

        public static Vector2 LeftStickPosition
        {
            get { return lstick; }
        }

        public static Vector2 RightStickPosition
        {
            get { return rstick; }
        }

        public static float LeftTriggerPosition
        {
            get { return ltrigger; }
        }

        public static float RightTriggerPosition
        {
            get { return rtrigger; }
        }

        /// <summary>
        /// Keyboard-only: true while both the jump and back bindings are held, which with the
        /// default keys means Z plus Escape.
        /// </summary>
        public static bool SuperQuit
        {
            get { return !UsingGamepad && jump > 0 && back > 0; }
        }

        /// <summary>
        /// A counter is 1 only on the first update of a hold, so these properties are true for
        /// exactly one update per press.
        /// </summary>
        public static bool AcceptPressed
        {
            get
            {
                return accept == 1;
            }
        }

        public static bool DenyPressed
        {
            get
            {
                return deny == 1;
            }
        }

        public static bool JumpPressed
        {
            get
            {
                return jump == 1;
            }
        }

        public static bool ActPressed
        {
            get
            {
                return act == 1;
            }
        }

        public static bool MenuPressed
        {
            get { return menu == 1; }
        }

        public static bool LPressed
        {
            get
            {
                return l == 1;
            }
        }

        public static bool RPressed
        {
            get
            {
                return r == 1;
            }
        }

        public static bool StartPressed
        {
            get
            {
                return start == 1;
            }
        }

        public static bool BackPressed
        {
            get
            {
                return back == 1;
            }
        }

        public static bool UpPressed
        {
            get
            {
                return up == 1;
            }
        }

        public static bool DownPressed
        {
            get
            {
                return down == 1;
            }
        }

        public static bool LeftPressed
        {
            get
            {
                return left == 1;
            }
        }

        public static bool RightPressed
        {
            get
            {
                return right == 1;
            }
        }

        /// <summary>
        /// True on every update from the first held one until release.
        /// </summary>
        public static bool AcceptDown
        {
            get
            {
                return accept > 0;
            }
        }

        public static bool DenyDown
        {
            get
            {
                return deny > 0;
            }
        }

        public static bool JumpDown
        {
            get
            {
                return jump > 0;
            }
        }

        public static bool ActDown
        {
            get
            {
                return act > 0;
            }
        }

        public static bool MenuDown
        {
            get { return menu > 0; }
        }

        public static bool LDown
        {
            get
            {
                return l > 0;
            }
        }

        public static bool RDown
        {
            get
            {
                return r > 0;
            }
        }

        public static bool StartDown
        {
            get
            {
                return start > 0;
            }
        }

        public static bool BackDown
        {
            get
            {
                return back > 0;
            }
        }

        public static bool UpDown
        {
            get
            {
                return up > 0;
            }
        }

        public static bool DownDown
        {
            get
            {
                return down > 0;
            }
        }

        public static bool LeftDown
        {
            get
            {
                return left > 0;
            }
        }

        public static bool RightDown
        {
            get
            {
                return right > 0;
            }
        }

        /// <summary>
        /// Raw counter: n frames held, 0 idle, or -1 on the release update.
        /// </summary>
        public static int AcceptDownTime
        {
            get
            {
                return accept;
            }
        }

        public static int DenyDownTime
        {
            get
            {
                return deny;
            }
        }

        public static int JumpDownTime
        {
            get
            {
                return jump;
            }
        }

        public static int ActDownTime
        {
            get
            {
                return act;
            }
        }

        public static int MenuDownTime
        {
            get { return menu; }
        }

        public static int LDownTime
        {
            get
            {
                return l;
            }
        }

        public static int RDownTime
        {
            get
            {
                return r;
            }
        }

        public static int StartDownTime
        {
            get
            {
                return start;
            }
        }

        public static int BackDownTime
        {
            get
            {
                return back;
            }
        }

        public static int UpDownTime
        {
            get
            {
                return up;
            }
        }

        public static int DownDownTime
        {
            get
            {
                return down;
            }
        }

        public static int LeftDownTime
        {
            get
            {
                return left;
            }
        }

        public static int RightDownTime
        {
            get
            {
                return right;
            }
        }

        /// <summary>
        /// True for exactly one update after release; the next update resets the counter to 0.
        /// </summary>
        public static bool AcceptReleased
        {
            get
            {
                return accept == -1;
            }
        }

        public static bool DenyReleased
        {
            get
            {
                return deny == -1;
            }
        }

        public static bool JumpReleased
        {
            get
            {
                return jump == -1;
            }
        }

        public static bool ActReleased
        {
            get
            {
                return act == -1;
            }
        }

        public static bool MenuReleased
        {
            get { return menu == -1; }
        }

        public static bool LReleased
        {
            get
            {
                return l == -1;
            }
        }

        public static bool RReleased
        {
            get
            {
                return r == -1;
            }
        }

        public static bool StartReleased
        {
            get
            {
                return start == -1;
            }
        }

        public static bool BackReleased
        {
            get
            {
                return back == -1;
            }
        }

        public static bool UpReleased
        {
            get
            {
                return up == -1;
            }
        }

        public static bool DownReleased
        {
            get
            {
                return down == -1;
            }
        }

        public static bool LeftReleased
        {
            get
            {
                return left == -1;
            }
        }

        public static bool RightReleased
        {
            get
            {
                return right == -1;
            }
        }

        /// <summary>
        /// Only flips the mode; counters keep their values until the keyboard update next writes
        /// them.
        /// </summary>
        public static void LostGamepad()
        {
            gamepadmode = false;
        }

        /// <summary>
        /// Clearing the counters first keeps a press still in progress from reading as Pressed once
        /// the rebinding ends. waitforrelease stops the button that opened the rebinding from being
        /// taken for function 0.
        /// </summary>
        public static void StartInputCheck()
        {
            ClearStates();
            checkinginput = true;
            currentfunction = 0;
            waitforrelease = true;
        }

        /// <summary>
        /// Binds at most one function per call and returns true when it does. It does not test
        /// checkinginput itself.
        /// </summary>
        public static bool CheckForInput(GamePadState state)
        {
            bool check = false;

            if (waitforrelease)
            {
                // All twelve bindable buttons must be up before the next press counts, so one held
                // press cannot fill several functions in a row.
                if (!(state.Buttons.A == ButtonState.Pressed ||
                    state.Buttons.B == ButtonState.Pressed ||
                    state.Buttons.X == ButtonState.Pressed ||
                    state.Buttons.Y == ButtonState.Pressed ||
                    state.Buttons.Start == ButtonState.Pressed ||
                    state.Buttons.Back == ButtonState.Pressed ||
                    state.Buttons.LeftShoulder == ButtonState.Pressed ||
                    state.Buttons.RightShoulder == ButtonState.Pressed ||
                    state.DPad.Up == ButtonState.Pressed ||
                    state.DPad.Down == ButtonState.Pressed ||
                    state.DPad.Left == ButtonState.Pressed ||
                    state.DPad.Right == ButtonState.Pressed))
                {
                    waitforrelease = false;
                }
            }
            else
            {
                // When several buttons are down, the first in this chain wins: A, B, X, Y, Start,
                // Back, shoulders, then the D-pad.
                if (state.Buttons.A == ButtonState.Pressed)
                {
                    check = true;
                    buttons[currentfunction] = B_A;
                }
                else if (state.Buttons.B == ButtonState.Pressed)
                {
                    check = true;
                    buttons[currentfunction] = B_B;
                }
                else if (state.Buttons.X == ButtonState.Pressed)
                {
                    check = true;
                    buttons[currentfunction] = B_X;
                }
                else if (state.Buttons.Y == ButtonState.Pressed)
                {
                    check = true;
                    buttons[currentfunction] = B_Y;
                }
                else if (state.Buttons.Start == ButtonState.Pressed)
                {
                    check = true;
                    buttons[currentfunction] = B_START;
                }
                else if (state.Buttons.Back == ButtonState.Pressed)
                {
                    check = true;
                    buttons[currentfunction] = B_BACK;
                }
                else if (state.Buttons.LeftShoulder == ButtonState.Pressed)
                {
                    check = true;
                    buttons[currentfunction] = B_L;
                }
                else if (state.Buttons.RightShoulder == ButtonState.Pressed)
                {
                    check = true;
                    buttons[currentfunction] = B_R;
                }
                else if (state.DPad.Up == ButtonState.Pressed)
                {
                    check = true;
                    buttons[currentfunction] = B_DUP;
                }
                else if (state.DPad.Down == ButtonState.Pressed)
                {
                    check = true;
                    buttons[currentfunction] = B_DDOWN;
                }
                else if (state.DPad.Left == ButtonState.Pressed)
                {
                    check = true;
                    buttons[currentfunction] = B_DLEFT;
                }
                else if (state.DPad.Right == ButtonState.Pressed)
                {
                    check = true;
                    buttons[currentfunction] = B_DRIGHT;
                }
            }

            if (check)
            {
                // Any rebinding marks the mapping as custom, even if it matches the defaults.
                usingdefaults = false;
                currentfunction++;
                // Menu is never asked for. After act (3) the sequence jumps to L (5), and menu
                // later copies accept's button.
                if (currentfunction == F_MENU) currentfunction++;
                // After right (12) the counter reaches 13. The sequence then finishes, menu takes
                // accept's button and the config is saved.
                if (currentfunction == FUNCTIONCOUNT)
                {
                    buttons[F_MENU] = buttons[F_ACCEPT];
                    checkinginput = false;
                    util.FileHandler.SaveConfig();
                }
                // Set again after every assignment, so the next function waits for the current
                // button to be released.
                waitforrelease = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs even in keyboard mode, because it must notice gamepad input in order to switch
        /// modes. Counters change only in gamepad mode.
        /// </summary>
        public static void update(GamePadState state)
        {
            if (!gamepadmode)
            {
                // X, Y and the right stick are not in this list, so pressing only those keeps the
                // keyboard mode. A left-stick tilt beyond 0.3 on either axis does switch.
                if (state.Buttons.A == ButtonState.Pressed ||
                    state.Buttons.B == ButtonState.Pressed ||
                    state.Buttons.Start == ButtonState.Pressed ||
                    state.Buttons.Back == ButtonState.Pressed ||
                    state.DPad.Up == ButtonState.Pressed ||
                    state.DPad.Down == ButtonState.Pressed ||
                    state.DPad.Left == ButtonState.Pressed ||
                    state.DPad.Right == ButtonState.Pressed ||
                    Math.Abs(state.ThumbSticks.Left.X) > 0.3f ||
                    Math.Abs(state.ThumbSticks.Left.Y) > 0.3f ||
                    state.Buttons.LeftShoulder == ButtonState.Pressed ||
                    state.Buttons.RightShoulder == ButtonState.Pressed)
                {
                    gamepadmode = true;
                }
            }

            // Each function's bound button is sampled once, so two functions bound to the same
            // button read identical states.
            bool[] buttonstates = new bool[FUNCTIONCOUNT];
            for (int i = 0; i < FUNCTIONCOUNT; i++)
            {
                switch (buttons[i])
                {
                    case B_A:
                        buttonstates[i] = state.Buttons.A == ButtonState.Pressed;
                        break;
                    case B_B:
                        buttonstates[i] = state.Buttons.B == ButtonState.Pressed;
                        break;
                    case B_X:
                        buttonstates[i] = state.Buttons.X == ButtonState.Pressed;
                        break;
                    case B_Y:
                        buttonstates[i] = state.Buttons.Y == ButtonState.Pressed;
                        break;
                    case B_START:
                        buttonstates[i] = state.Buttons.Start == ButtonState.Pressed;
                        break;
                    case B_BACK:
                        buttonstates[i] = state.Buttons.Back == ButtonState.Pressed;
                        break;
                    case B_L:
                        buttonstates[i] = state.Buttons.LeftShoulder == ButtonState.Pressed;
                        break;
                    case B_R:
                        buttonstates[i] = state.Buttons.RightShoulder == ButtonState.Pressed;
                        break;
                    case B_DUP:
                        // D-pad codes also accept the left stick past 0.3: a stick Y of 0.5 counts
                        // as up, and -0.5 as down.
                        buttonstates[i] = state.DPad.Up == ButtonState.Pressed || state.ThumbSticks.Left.Y > 0.3f;
                        break;
                    case B_DDOWN:
                        buttonstates[i] = state.DPad.Down == ButtonState.Pressed || state.ThumbSticks.Left.Y < -0.3f;
                        break;
                    case B_DLEFT:
                        buttonstates[i] = state.DPad.Left == ButtonState.Pressed || state.ThumbSticks.Left.X < -0.3f;
                        break;
                    case B_DRIGHT:
                        buttonstates[i] = state.DPad.Right == ButtonState.Pressed || state.ThumbSticks.Left.X > 0.3f;
                        break;
                    // Codes outside the B_ range leave the state false.
                    default:
                        break;
                }
            }

            if (gamepadmode)
            {
                connected = state.IsConnected;
                // On disconnect the mode drops to keyboard, but this update still writes the
                // counters from the disconnected state.
                if (!connected) gamepadmode = false;

                // Accept also counts while the start binding is held, and deny while the back
                // binding is held. The keyboard update below does not merge these.
                accept = buttonstates[F_ACCEPT] || buttonstates[F_START] ? accept + 1 : accept > 0 ? -1 : 0;
                deny = buttonstates[F_DENY] || buttonstates[F_BACK] ? deny + 1 : deny > 0 ? -1 : 0;
                // Counter step: held adds 1, and release after a hold gives -1, then 0. A press on
                // the update right after a release takes -1 to 0, so it shows as down and pressed
                // one update later.
                jump = buttonstates[F_JUMP] ? jump + 1 : jump > 0 ? -1 : 0;
                act = buttonstates[F_ACT] ? act + 1 : act > 0 ? -1 : 0;
                menu = buttonstates[F_MENU] ? menu + 1 : menu > 0 ? -1 : 0;
                l = buttonstates[F_L] ? l + 1 : l > 0 ? -1 : 0;
                r = buttonstates[F_R] ? r + 1 : r > 0 ? -1 : 0;
                start = buttonstates[F_START] ? start + 1 : start > 0 ? -1 : 0;
                back = buttonstates[F_BACK] ? back + 1 : back > 0 ? -1 : 0;
                up = buttonstates[F_UP] ? up + 1 : up > 0 ? -1 : 0;
                down = buttonstates[F_DOWN] ? down + 1 : down > 0 ? -1 : 0;
                left = buttonstates[F_LEFT] ? left + 1 : left > 0 ? -1 : 0;
                right = buttonstates[F_RIGHT] ? right + 1 : right > 0 ? -1 : 0;

                lstick = state.ThumbSticks.Left;
                rstick = state.ThumbSticks.Right;

                ltrigger = state.Triggers.Left;
                rtrigger = state.Triggers.Right;
            }
        }

        /// <summary>
        /// Only the navigation and menu keys switch away from the gamepad. The jump, act and menu
        /// keys alone do not.
        /// </summary>
        public static void update(KeyboardState state)
        {
            if (gamepadmode)
            {
                if (state.IsKeyDown(keys[F_ACCEPT]) ||
                    state.IsKeyDown(keys[F_DENY]) ||
                    state.IsKeyDown(keys[F_START]) ||
                    state.IsKeyDown(keys[F_BACK]) ||
                    state.IsKeyDown(keys[F_UP]) ||
                    state.IsKeyDown(keys[F_DOWN]) ||
                    state.IsKeyDown(keys[F_LEFT]) ||
                    state.IsKeyDown(keys[F_RIGHT]) ||
                    state.IsKeyDown(keys[F_L]) ||
                    state.IsKeyDown(keys[F_R]))
                {
                    gamepadmode = false;
                }
            }

            if (!gamepadmode)
            {
                // The keyboard counts as a connected controller whenever it drives input.
                connected = true;
                // Same counter step as in the gamepad update, reading the bound key for each
                // function.
                accept = state.IsKeyDown(keys[F_ACCEPT]) ? accept + 1 : accept > 0 ? -1 : 0;
                deny = state.IsKeyDown(keys[F_DENY]) ? deny + 1 : deny > 0 ? -1 : 0;
                jump = state.IsKeyDown(keys[F_JUMP]) ? jump + 1 : jump > 0 ? -1 : 0;
                act = state.IsKeyDown(keys[F_ACT]) ? act + 1 : act > 0 ? -1 : 0;
                menu = state.IsKeyDown(keys[F_MENU]) ? menu + 1 : menu > 0 ? -1 : 0;
                l = state.IsKeyDown(keys[F_L]) ? l + 1 : l > 0 ? -1 : 0;
                r = state.IsKeyDown(keys[F_R]) ? r + 1 : r > 0 ? -1 : 0;
                start = state.IsKeyDown(keys[F_START]) ? start + 1 : start > 0 ? -1 : 0;
                back = state.IsKeyDown(keys[F_BACK]) ? back + 1 : back > 0 ? -1 : 0;
                up = state.IsKeyDown(keys[F_UP]) ? up + 1 : up > 0 ? -1 : 0;
                down = state.IsKeyDown(keys[F_DOWN]) ? down + 1 : down > 0 ? -1 : 0;
                left = state.IsKeyDown(keys[F_LEFT]) ? left + 1 : left > 0 ? -1 : 0;
                right = state.IsKeyDown(keys[F_RIGHT]) ? right + 1 : right > 0 ? -1 : 0;

                // Zeroed so readers of the analog values get nothing left over from gamepad mode.
                lstick = Vector2.Zero;
                rstick = Vector2.Zero;

                ltrigger = 0f;
                rtrigger = 0f;
            }
        }

        /// <summary>
        /// Resets counters and analog values but leaves the key and button bindings and the mode as
        /// they are. Nothing reads as Pressed or Released until the next update.
        /// </summary>
        public static void ClearStates()
        {
            accept = 0;
            deny = 0;
            jump = 0;
            act = 0;
            menu = 0;
            l = 0;
            r = 0;
            start = 0;
            back = 0;
            up = 0;
            down = 0;
            left = 0;
            right = 0;

            lstick = Vector2.Zero;
            rstick = Vector2.Zero;

            ltrigger = 0f;
            rtrigger = 0f;
        }

        /// <summary>
        /// No bounds check: function must be an F_ index below FUNCTIONCOUNT.
        /// </summary>
        public static void SetKey(int function, Keys key)
        {
            keys[function] = key;
        }

        /// <summary>
        /// Clears usingdefaults on every call, including calls from SetDefaultButtons, which
        /// restores the flag afterwards.
        /// </summary>
        public static void SetButton(int function, int button)
        {
            usingdefaults = false;
            buttons[function] = button;
        }

        /// <summary>
        /// Returns the stored B_ code for an F_ index; function must be below FUNCTIONCOUNT.
        /// </summary>
        public static int GetButton(int function)
        {
            return buttons[function];
        }
    }
}
