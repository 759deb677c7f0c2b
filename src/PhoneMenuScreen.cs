/*
 * Base screen for touch menus: it holds a list of buttons, fades them with the screen transition,
 * and routes phone taps and the Back button to them. Activate fetches the IAudioPolicy service and
 * loads three click sounds, and it must run before input is handled because HandleInput plays
 * through audioPolicy. Each frame, Update copies TransitionAlpha into every button, and
 * HandleInput passes each tap to the buttons in list order until one claims it. Derived screens
 * fill MenuButtons and override OnCancel.
 */
using System;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Phone.Tasks;
using GameStateManagement;

namespace MatchRemoveGame2NameSpace
{
    class PhoneMenuScreen : GameScreen
    {
        /// <summary>
        /// Set in Activate from the game's service container; null until then.
        /// </summary>
        public IAudioPolicy audioPolicy;
        // Storage containers
        public ContentManager content;    //!< Content manager instance
        #region Private Members
        // Menu title text
        public string menuTitle;

        // Menu action input mapping
        private InputAction menuCancel;

        // sound effect variables
        public int buttonSoundID = 0;
        public int rockerSoundID = 0;
        public int boxSoundID = 0;
        #endregion
        #region Properties
        /// <summary>
        /// Gets the list of menu buttons, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected IList<Button> MenuButtons
        {
            // Derived screens add buttons here, and list order is the order in which taps are
            // tested.
            get { return menuButtons; }
        }
        private List<Button> menuButtons = new List<Button>();
        #endregion
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public PhoneMenuScreen(string title)
        {
            menuTitle = title;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // hook up menu event handlers
            menuCancel = new InputAction(
                new Buttons[]{Buttons.Back},
                null,
                true);

            EnabledGestures = GestureType.Tap;

            menuButtons = new List<Button>();
        }
        #endregion
        #region Load / Unload
        public override void Activate(bool instancePreserved)
        {
            // The game must register an IAudioPolicy service. With none, the as-cast gives null
            // and the LoadSound call below throws.
            audioPolicy = ScreenManager.Game.Services.GetService(typeof(IAudioPolicy)) as IAudioPolicy;
            buttonSoundID = audioPolicy.LoadSound("Matches_button_click_2");	// load from audio
            rockerSoundID = audioPolicy.LoadSound("Matches_rocker_switch"); 	// load from audio
            boxSoundID = audioPolicy.LoadSound("Matches_pack_selection");  		// load from audio
            base.Activate(instancePreserved);
        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,bool coveredByOtherScreen)
        {
            // Buttons draw with their own Alpha, so copying TransitionAlpha here makes them fade
            // in and out with the screen.
            foreach (Button button in MenuButtons)
                button.Alpha = TransitionAlpha;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Event handler for when the Cancel menu entry is selected.
        /// </summary>
        protected virtual void OnCancel()
        {

        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            // give menu entries a chance to raise events in response to the input.
            PlayerIndex playerIndex;
            // The Back button triggers OnCancel, which does nothing here; derived screens decide
            // what cancel means.
            if (menuCancel.Evaluate(input, ControllingPlayer, out playerIndex))
                OnCancel();

            foreach (GestureSample gesture in input.Gestures)
            {
                // handle phone's tap input
                if (gesture.GestureType == GestureType.Tap)
                    foreach (Button entry in menuButtons)
                    {
                        // Gesture coordinates are floats and are truncated to whole pixels for the
                        // rectangle test.
                        Point tap = new Point();
                        tap.X = (int)gesture.Position.X;
                        tap.Y = (int)gesture.Position.Y;
                        if (entry.HandleTap(tap))
                        {
                            int soundID = buttonSoundID;
                            // Sound choice uses exact type checks, so subclasses of LabelButton or
                            // LevelPackButton get the plain click. A switch label button plays the
                            // rocker sound, and a LevelPackButton plays the box sound.
                            if (entry.GetType() == typeof(LabelButton))
                                if (((LabelButton)entry).ButtonType == LabelButton.LabelButtonType.OnOffButton)
                                    soundID = rockerSoundID;
                            if (entry.GetType() == typeof(LevelPackButton))
                                soundID = boxSoundID;
                            audioPolicy.PlaySound(soundID, 1f, 0f, false, false);
                            // Stop after the first button that handled the tap, so overlapping
                            // buttons never both fire for one tap.
                            break;
                        }
                    }
            }

            base.HandleInput(gameTime, input);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
        #endregion
    }
}
