/*
 * A popup drawn over a gameplay screen that slides down into place and shows the level pack and
 * level as counter digits. It then plays a timed sequence: a short pause, a fanfare sound, up to
 * three score lights each with its own sound, and finally an optional award popup. Activate loads
 * textures and lowers the song volume, and ExitScreen raises it again. Update advances the
 * sequence and, once the slide-in finishes, moves the button tap areas to where Draw puts the
 * buttons. Derived screens add LabelButtons, set the sound IDs and durations, and may set
 * awardPopup.
 */
using System;
using System.IO.IsolatedStorage;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;

namespace MatchRemoveGame2NameSpace
{
    class PhonePopupScreen : PhoneMenuScreen
    {
        // Storage containers
        public GameplayScreen screenParent; //!< Parent gameplay screen of the popup screen
        public Texture2D backgroundTexture; //!< Rear background layer
        public Texture2D counterTexture;    //!< Score counter
        public Texture2D titleTexture;      //!< Title transponder
        protected string TitleString;       //!< Title string
        protected Color TitleStringColor;   //!< Title string color

        /// <summary>
        /// Static, so all popups share one array; Activate refills it with off lights on each fresh
        /// activation.
        /// </summary>
        private static Texture2D[] greenLightTexture;   //!< LED light texture
        public string TitleContentString;
        public string BackgroundContentString;
        
        public int LevelPack;   //!< Level pack number
        public int Level;   //!< Level number
        private int Score;  //!< Score counter
        /// <summary>
        /// Highest light reached so far, from 0 to 3; Draw turns the matching entry on.
        /// </summary>
        private int lightUpLed; //!< On LED settings
        private ActionState actionState;    //!< Current transition state of the popup screen
        /// <summary>
        /// Milliseconds spent in the current state; the state changes once this reaches
        /// actionDuration.
        /// </summary>
        private int actionElapsedTime;  //!< Elapsed time of current state
        private int actionDuration;     //!< Duration of current state
        private int preActionDuration;  //!< Pre action duration
        protected int fanfareDuration;  //!< Fanfare duration
        protected int ledDuration;  //!<  On LED duration

        /// <summary>
        /// A sound ID of 0 means no sound, and the state machine skips playback for it.
        /// </summary>
        protected int fanfareSoundID = 0;   //!< Screen-specific sound ID of fanfare
        protected int ledSoundID = 0;   //!< LED sound ID
        protected int led2SoundID = 0;  //!< LED 2 sound ID
        protected int led3SoundID = 0;  //!< LED 3 sound ID

        /// <summary>
        /// When above zero, PostAction opens an AwardPopupScreen with this value, once.
        /// </summary>
        protected int awardPopup = 0;   //!< Award screen ID

        /*! Transition states of popup screen */
        private enum ActionState
        {
            PreAction,  //!< pre-transition state
            Fanfare,    //!< Play fanfare state
            Led1,       //!< Light up first LED
            Led2,       //!< Light up second LED
            Led3,       //!< Light up third LED
            PostAction, //!< post transition state
            Idle        //!< idle state
        }

        public PhonePopupScreen(GameplayScreen screen, int levelPack, int level, int score, string titleContentString, string titleString, Color titleColor)
            : base("")
        {
            screenParent = screen;
            IsPopup = true;

            LevelPack = levelPack;
            Level = level;
            Score = score;
            lightUpLed = 0;

            TitleString = titleString;
            TitleStringColor = titleColor;
            TitleContentString = titleContentString;
            BackgroundContentString = "background_popup";

            actionDuration = 0;
            actionElapsedTime = 0;
            // The sequence waits 700 ms after the first update before the fanfare. The fanfare and
            // light durations stay 0 unless a derived screen sets them.
            preActionDuration = 700;
            fanfareDuration = 0;
            ledDuration = 0;

            actionState = ActionState.PreAction;
            // Marks the popup as not serializable, so it is left out when screens are serialized.
            IsSerializable = false;
        }

        #region Load / Unload / Exit
        public override void Activate(bool instancePreserved)
        {
            // Base Activate runs first because it sets audioPolicy, which the volume call below
            // uses.
            base.Activate(instancePreserved);
            if (!instancePreserved)
            {
                // The content manager is created lazily and reused. BackgroundContentString and
                // TitleContentString name assets under graphics/, so a derived constructor must
                // set them before activation.
                if (content == null) content = new
                ContentManager(ScreenManager.Game.Services, "Content");

                backgroundTexture = content.Load<Texture2D>("graphics/" + BackgroundContentString);
                titleTexture = content.Load<Texture2D>("graphics/" + TitleContentString);
                counterTexture = content.Load<Texture2D>("graphics/counter_numbers");
                // Every light starts off, and Draw switches entries on as lightUpLed rises.
                greenLightTexture = new Texture2D[3];
                greenLightTexture[0] = ScreenManager.greenLightOff;
                greenLightTexture[1] = ScreenManager.greenLightOff;
                greenLightTexture[2] = ScreenManager.greenLightOff;

                // Ducks the music while the popup is up; ExitScreen restores full volume.
                audioPolicy.SetSongVolume(0.05f, 0.05f);
            }
        }

        public override void ExitScreen()
        {
            audioPolicy.SetSongVolume(1f, 0.05f);
            base.ExitScreen();
        }

        protected override void OnCancel()
        {
            ExitScreen();
            base.OnCancel();
        }
        #endregion
        #region Update and Draw
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            ScreenState previous = this.ScreenState;
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // On the frame the slide-in ends, tap areas are moved by the same offset Draw applies,
            // so taps hit the drawn buttons. TransitionPosition is 0 at that point, giving an
            // offset of -46, so every tap rectangle moves 46 px up once per transition-on.
            if ((previous == ScreenState.TransitionOn) && (this.ScreenState == ScreenState.Active))
            {
                float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
                transitionOffset *= -200;
                transitionOffset -= 46;
                // The loop casts every entry, so MenuButtons may only hold LabelButtons here and
                // in Draw.
                foreach (LabelButton entry in MenuButtons)
                {
                    entry.TapArea.Y += (int)transitionOffset;
                    entry.SecondaryTapArea.Y += (int)transitionOffset;
                }
            }

            // The sequence is paused while another screen covers the popup, such as the award
            // popup it opens.
            if (!coveredByOtherScreen)
            {
                // handle action state
                actionElapsedTime += gameTime.ElapsedGameTime.Milliseconds;
                // Each pass moves one state and restarts the timer, and with zero durations
                // several states pass in one update. Trace: the first update leaves PreAction at
                // once, since the duration is 0, and sets a 700 ms wait. After 700 ms the fanfare
                // plays and the wait becomes fanfareDuration; then each light step waits
                // ledDuration.
                while ((actionElapsedTime >= actionDuration) && (actionState != ActionState.Idle))
                {
                    actionElapsedTime = 0;
                    switch (actionState)
                    {
                        case ActionState.PreAction: // pre-transition
                            actionState = ActionState.Fanfare;
                            actionDuration = preActionDuration;
                            break;
                        case ActionState.Fanfare:   // play fanfare
                            if (fanfareSoundID != 0)
                                audioPolicy.PlaySound(fanfareSoundID, 1f, 0f, false, true);
                            actionState = ActionState.Led1;
                            actionDuration = fanfareDuration;
                            break;
                        case ActionState.Led1:  // light up first LED if any
                            // Score gates the lights: with Score 2, the first two steps light up
                            // and the third step changes nothing.
                            if (Score > 0)
                            {
                                lightUpLed = 1;
                                if (ledSoundID != 0)
                                    audioPolicy.PlaySound(ledSoundID, 1f, 0f, false, true);
                            }
                            actionDuration = ledDuration;
                            actionState = ActionState.Led2;
                            break;
                        case ActionState.Led2:  // light up second LED if any
                            if (Score > 1)
                            {
                                lightUpLed = 2;
                                if (led2SoundID != 0)
                                    audioPolicy.PlaySound(led2SoundID, 1f, 0f, false, true);
                            }
                            actionDuration = ledDuration;
                            actionState = ActionState.Led3;
                            break;
                        case ActionState.Led3:  // light up third LED if any
                            if (Score > 2)
                            {
                                lightUpLed = 3;
                                if (led3SoundID != 0)
                                    audioPolicy.PlaySound(led3SoundID, 1f, 0f, false, true);
                            }
                            actionDuration = ledDuration;
                            actionState = ActionState.PostAction;
                            break;
                        case ActionState.PostAction:   // post transition
                            // awardPopup is cleared after use so the award screen is added only
                            // once.
                            if (awardPopup > 0)
                            {
                                ScreenManager.AddScreen(new AwardPopupScreen(0,awardPopup), ControllingPlayer);
                                awardPopup = 0;
                            }
                            actionState = ActionState.Idle;
                            break;
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice graphics = ScreenManager.GraphicsDevice;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.titleFont;

            // The offset is squared in TransitionPosition: fully hidden (1) gives -246 and fully
            // shown (0) gives -46, so the popup slides down 200 px and eases into place.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            transitionOffset *= -200;
            transitionOffset -= 46;
            spriteBatch.Begin();

            // Each digit picks a 33x33 cell from counterTexture whose Y falls 30 px per digit
            // value; the pack shows one digit and the level two. For level 12, tens 1 gives Y 272
            // and units 2 gives Y 242.
            Rectangle packSrc = new Rectangle(0, 302 - 30 * (LevelPack % 10), 33, 33);
            Rectangle levelSrc = new Rectangle(0, 302 - 30 * (Level / 10), 33, 33);
            Rectangle levelSrc2 = new Rectangle(0, 302 - 30 * (Level % 10), 33, 33);

            spriteBatch.Draw(counterTexture, new Vector2(235, 356 + transitionOffset), packSrc, Color.White * TransitionAlpha);
            spriteBatch.Draw(counterTexture, new Vector2(290, 356 + transitionOffset), levelSrc, Color.White * TransitionAlpha);
            spriteBatch.Draw(counterTexture, new Vector2(328, 356 + transitionOffset), levelSrc2, Color.White * TransitionAlpha);

            // Centres the background horizontally in the viewport.
            int leftBackgroundPanePosition = graphics.Viewport.Width / 2 - backgroundTexture.Width / 2;

            spriteBatch.Draw(backgroundTexture, new Vector2(leftBackgroundPanePosition, transitionOffset), Color.White * TransitionAlpha);
            spriteBatch.Draw(titleTexture, new Vector2(67, 252 + transitionOffset), Color.White * TransitionAlpha);

            spriteBatch.DrawString(ScreenManager.transponderFont, TitleString, new Vector2(97, 267 + transitionOffset), TitleStringColor * TransitionAlpha);

            spriteBatch.DrawString(font, Localization.String_Label_Level.ToUpper(),
                new Vector2(113, 359 + transitionOffset), new Color(161, 162, 167) * TransitionAlpha,
                0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, Localization.String_Label_Score.ToUpper(),
                new Vector2(113, 397 + transitionOffset), new Color(161, 162, 167) * TransitionAlpha,
                0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);

            // Entries are only ever switched on, so lights lit earlier stay lit on later frames.
            if (lightUpLed == 1)
                greenLightTexture[0] = ScreenManager.greenLightOn;
            else if (lightUpLed == 2)
                greenLightTexture[1] = ScreenManager.greenLightOn;
            else if (lightUpLed == 3)
                greenLightTexture[2] = ScreenManager.greenLightOn;

            Vector2 leftLightPosition = new Vector2(221, 367 + transitionOffset);
            for (int i = 0; i < 3; i++)
            {
                spriteBatch.Draw(greenLightTexture[i], leftLightPosition, Color.White * TransitionAlpha);
                leftLightPosition.X += 40;
            }

            // Buttons draw inside this Begin/End pair, using the same SpriteBatch and the same
            // vertical offset as the popup.
            foreach (LabelButton button in MenuButtons)
                button.Draw(this, (int)transitionOffset);

            spriteBatch.End();
            base.Draw(gameTime);
        }

        public enum PopUpTextureType
        {
            Large,
            Small
        }

 #endregion  
    }
}
