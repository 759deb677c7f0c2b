using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace GameStateManagement
{
    /// <summary>
    /// Helper for reading input from keyboard, gamepad, and touch input. This class
    /// tracks both the current and previous state of the input devices, and implements
    /// query methods for high level input actions such as "move up through the menu"
    /// or "pause the game". It is read once a frame by the ScreenManager.
    /// </summary>
    public class InputState
    {
        public const int MaxInputs = 4;

        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly GamePadState[] CurrentGamePadStates;

        public readonly KeyboardState[] LastKeyboardStates;
        public readonly GamePadState[] LastGamePadStates;

        public readonly bool[] GamePadWasConnected;

        public TouchCollection TouchState;

        public readonly List<GestureSample> Gestures = new List<GestureSample>();

        // MonoGame DesktopGL does not hand the mouse to the touch panel itself, though the panel
        // takes mouse events (EnableMouseTouchPoint, EnableMouseGestures) through this method.
        static readonly MethodInfo addTouchEvent = typeof(TouchPanel).GetMethod("AddEvent",
            BindingFlags.Static | BindingFlags.NonPublic, null,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) }, null);

        MouseState lastMouseState;

        /// <summary>
        /// Constructs a new input state.
        /// </summary>
        public InputState()
        {
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];

            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];

            GamePadWasConnected = new bool[MaxInputs];
        }

        /// <summary>
        /// Reads the latest state of the keyboard, gamepads and touch panel.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                // The PC has one keyboard: every player reads it.
                CurrentKeyboardStates[i] = Keyboard.GetState();
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                // Keep track of whether a gamepad has ever been
                // connected, so we can detect if it is unplugged.
                if (CurrentGamePadStates[i].IsConnected)
                    GamePadWasConnected[i] = true;
            }

            // Touches (the mouse on this machine) and the gestures read this frame.
            HandMouseToTouchPanel();
            TouchState = TouchPanel.GetState();

            Gestures.Clear();
            while (TouchPanel.IsGestureAvailable)
                Gestures.Add(TouchPanel.ReadGesture());
        }

        /// <summary>
        /// Gives the touch panel the mouse's left button as a finger: pressed, moved and released.
        /// </summary>
        void HandMouseToTouchPanel()
        {
            MouseState mouse = Mouse.GetState();
            bool down = mouse.LeftButton == ButtonState.Pressed;
            bool wasDown = lastMouseState.LeftButton == ButtonState.Pressed;

            TouchLocationState state = TouchLocationState.Invalid;
            if (down && !wasDown)
                state = TouchLocationState.Pressed;
            else if (!down && wasDown)
                state = TouchLocationState.Released;
            else if (down && mouse.Position != lastMouseState.Position)
                state = TouchLocationState.Moved;

            if (state != TouchLocationState.Invalid)
                addTouchEvent.Invoke(null, new object[] { 0, state, new Vector2(mouse.X, mouse.Y), true });
            lastMouseState = mouse;
        }

        /// <summary>
        /// Helper for checking if a key is currently pressed by the given player
        /// (or by any player when controllingPlayer is null). The output parameter
        /// tells which player pressed it.
        /// </summary>
        public bool IsKeyPressed(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return Check(controllingPlayer, out playerIndex,
                i => CurrentKeyboardStates[i].IsKeyDown(key));
        }

        /// <summary>
        /// Helper for checking if a button is currently pressed.
        /// </summary>
        public bool IsButtonPressed(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return Check(controllingPlayer, out playerIndex,
                i => CurrentGamePadStates[i].IsButtonDown(button));
        }

        /// <summary>
        /// Helper for checking if a key was newly pressed during this update.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return Check(controllingPlayer, out playerIndex,
                i => CurrentKeyboardStates[i].IsKeyDown(key) && LastKeyboardStates[i].IsKeyUp(key));
        }

        /// <summary>
        /// Helper for checking if a button was newly pressed during this update.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return Check(controllingPlayer, out playerIndex,
                i => CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button));
        }

        /// <summary>
        /// Runs a test for the controlling player, or for each player in turn
        /// when input is accepted from any player.
        /// </summary>
        bool Check(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex, System.Func<int, bool> test)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                return test((int)playerIndex);
            }

            for (int i = 0; i < MaxInputs; i++)
            {
                if (test(i))
                {
                    playerIndex = (PlayerIndex)i;
                    return true;
                }
            }

            playerIndex = PlayerIndex.One;
            return false;
        }
    }
}
