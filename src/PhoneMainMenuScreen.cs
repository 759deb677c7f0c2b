/*
 * Builds the start menu. The constructor adds Play, Awards and a sound on/off switch to
 * MenuButtons. Activate starts the looping menu song, matches the switch to the audio policy and,
 * on a fresh activation, creates four small image buttons that open web pages or the store review
 * page. Update fades those icons with the screen transition, and HandleInput tests taps against
 * them before handing the same input to the base menu. Update, HandleInput and Draw all
 * dereference the icons, so Activate must first run once without a preserved instance; backing out
 * exits the game and restores the media player settings.
 */
#region Using Statements
using System;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using GameStateManagement;
#endregion

namespace MatchRemoveGame2NameSpace
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up
    /// </summary>
    class PhoneMainMenuScreen : PhoneMenuScreen
    {
        #region Properties
        Texture2D backgroundTexture;
        Texture2D facebookTexture;
        Texture2D twitterTexture;
        Texture2D renlevanTexture;
        Texture2D ratingTexture;

        /// <summary>
        /// These stay null until the first activation without a preserved instance, because
        /// Activate creates them only in that case.
        /// </summary>
        TinyButton facebookButton;
        TinyButton twitterButton;
        TinyButton renlevanButton;
        TinyButton ratingButton;

        ILevelHandler levelhandler;

        /// <summary>
        /// Kept as a field, unlike Play and Awards, because Activate sets its on/off state from the
        /// audio policy and its handler switches sound on or off.
        /// </summary>
        LabelButton sfxButton;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public PhoneMainMenuScreen()
            : base("Main Menu")
        {
            // Create our menu entries.
            LabelButton playButton = new LabelButton(new Vector2(108, 280), Localization.String_Button_Play,
                LabelButton.LabelButtonType.PressButton, 15);

            LabelButton awardsButton = new LabelButton(new Vector2(108, 350), Localization.String_Button_Awards,
                LabelButton.LabelButtonType.PressButton, 15);

            sfxButton = new LabelButton(new Vector2(108, 440), Localization.String_Button_Sounds,
                LabelButton.LabelButtonType.OnOffButton, 0);

            //Set the functions to be called when the buttons are selected
            playButton.Tapped += new EventHandler<EventArgs>(playButton_Tapped);
            awardsButton.Tapped += new EventHandler<EventArgs>(awardsButton_Tapped);
            sfxButton.Tapped += new EventHandler<EventArgs>(sfxButton_Tapped);

            //Add all the buttons to the menu list
            MenuButtons.Add(playButton);
            MenuButtons.Add(awardsButton);
            MenuButtons.Add(sfxButton);

        }
      
        public override void Activate(bool instancePreserved)
        {
            base.Activate(instancePreserved);

            // A screen restored from a preserved instance skips this block and keeps the song,
            // textures and icons from its earlier activation. LoadSong returns the existing ID if
            // the menu song was loaded before. PlaySong with restart false does nothing while that
            // ID is still the current song, so returning to the menu keeps the music running. It
            // also does nothing when the user's own music owned the player at policy start-up.
            if (!instancePreserved)
            {
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services, "Content");

                //Load music to MediaLibrary
                int s = audioPolicy.LoadSong("Matches_menu");
                //Start playing, repeating
                audioPolicy.PlaySong(s, true, false);

                // The policy took its sound flag from the saved settings at start-up, so the
                // switch shows the choice the player last made.
                if (audioPolicy.GetSoundState())
                    sfxButton.SetOnOffValue(LabelButton.OnOffValue.On);
                else
                    sfxButton.SetOnOffValue(LabelButton.OnOffValue.Off);

                // The background is read as a jpg stream straight from the Content\graphics
                // folder, not through the content manager used for the four icons.
                backgroundTexture = Global.LoadTextureStream(ScreenManager.Game.GraphicsDevice, "background_menu_start_screen.jpg");
                facebookTexture = content.Load<Texture2D>("graphics/facebook");
                twitterTexture = content.Load<Texture2D>("graphics/twitter");
                renlevanTexture = content.Load<Texture2D>("graphics/renlevan");
                ratingTexture = content.Load<Texture2D>("graphics/rating");

                // Create our menu entries.
                facebookButton = new TinyButton(new Vector2(104, 526), facebookTexture);
                facebookButton.Tapped += new EventHandler<EventArgs>(facebookButton_Tapped);

                // The icons share the row at y 526, roughly 72 pixels apart; TinyButton gives each
                // a 56 by 56 size.
                twitterButton = new TinyButton(new Vector2(176, 526), twitterTexture);
                twitterButton.Tapped += new EventHandler<EventArgs>(twitterButton_Tapped);

                renlevanButton = new TinyButton(new Vector2(247, 526), renlevanTexture);
                renlevanButton.Tapped += new EventHandler<EventArgs>(renlevanButton_Tapped);

                ratingButton = new TinyButton(new Vector2(320, 526), ratingTexture);
                ratingButton.Tapped += new EventHandler<EventArgs>(ratingButton_Tapped);
            }
        }


        #endregion

        #region Handle Input

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void playButton_Tapped(object sender, EventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, null, 0, 0, new MatchRemoveGame2NameSpace.Screens.LevelPackSelectionScreen());
        }

        /// <summary>
        /// Event handler for when the Awards menu entry is selected.
        /// </summary>
        void awardsButton_Tapped(object sender, EventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, null, 0, 0, new MatchRemoveGame2NameSpace.Screens.AwardScreen());
        }

        void sfxButton_Tapped(object sender, EventArgs e)
        {
            LabelButton button = sender as LabelButton;

            // An Off setting turns sound off; any other setting turns it back on.
            if (button.OnOffSetting == LabelButton.OnOffValue.Off)
            {
                int ID = 0;

                // The click has to play before SetSoundState(false), because PlaySound ignores
                // every request while the sound flag is false. allowQueue is false, so the click
                // is simply dropped if the policy refuses it. LoadSound returns the cached ID on
                // later taps.
                ID = audioPolicy.LoadSound("Matches_rocker_switch");
                audioPolicy.PlaySound(ID, 1.0f, 0, false, false);

                audioPolicy.SetSoundState(false);
            }
            else
            {
                audioPolicy.SetSoundState(true);
            }
            
        }


        /// <summary>
        /// Any exception from Show is swallowed so a failed launch leaves the menu running; the
        /// other three icon handlers follow the same pattern.
        /// </summary>
        void facebookButton_Tapped(object sender, EventArgs e)
        {
            string uri = "http://www.facebook.com/ExampleStudio";

            WebBrowserTask browser = new WebBrowserTask();
            browser.Uri = new Uri(uri);
            try
            {
                browser.Show();
            }
            catch (Exception)
            {
            }
        }


        void twitterButton_Tapped(object sender, EventArgs e)
        {
            string uri = "http://www.twitter.com/ExampleStudio";

            WebBrowserTask browser = new WebBrowserTask();
            browser.Uri = new Uri(uri);
            browser.Uri = new Uri(uri);
            try
            {
                browser.Show();
            }
            catch (Exception)
            {
            }
        }


        void renlevanButton_Tapped(object sender, EventArgs e)
        {
          string uri = "http://www.examplestudio.example";

            WebBrowserTask browser = new WebBrowserTask();
            browser.Uri = new Uri(uri);

            try
            {
                browser.Show();
            }
            catch (Exception)
            {
            }
        }

        void ratingButton_Tapped(object sender, EventArgs e)
        {
            MarketplaceReviewTask task = new MarketplaceReviewTask();

            try
            {
                task.Show();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// When the user cancels the main menu, exit the game
        /// and restore the media player settings.
        /// </summary>
        protected override void OnCancel()
        {
            // After Exit is requested, ResumeMediaPlayerSettings stops the song and puts back the
            // volume, repeat and mute values saved at policy start-up. It does this only if the
            // game had control of the player then.
            ScreenManager.Game.Exit();

            audioPolicy.ResumeMediaPlayerSettings();

            base.OnCancel();
        }
        #endregion

        #region Update

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // TinyButton uses Alpha for all three colour channels, so during a transition the
            // icons darken toward black instead of turning transparent.
            facebookButton.Alpha = TransitionAlpha;
            twitterButton.Alpha = TransitionAlpha;
            renlevanButton.Alpha = TransitionAlpha;
            ratingButton.Alpha = TransitionAlpha;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        #endregion

        #region HandleInput

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            Point point;

            // Only Tap gestures are tested. The first icon hit plays the shared button sound at
            // half volume and leaves the loop, so later gestures in the same frame are not checked
            // against the icons. base.HandleInput still receives the whole input afterwards.
            foreach (GestureSample gesture in input.Gestures)
            {
                if (gesture.GestureType == GestureType.Tap)
                {
                    // The hit test works in whole pixels, so the gesture position is truncated.
                    point = new Point();
                    point.X = (int)gesture.Position.X;
                    point.Y = (int)gesture.Position.Y;

                    if (facebookButton.HandleTap(point))
                    {
                        audioPolicy.PlaySound(buttonSoundID, 0.5f, 0.0f, false, false);
                        break;
                    }
                    else if (twitterButton.HandleTap(point))
                    {
                        audioPolicy.PlaySound(buttonSoundID, 0.5f, 0.0f, false, false);
                        break;
                    }
                    else if (renlevanButton.HandleTap(point))
                    {
                        audioPolicy.PlaySound(buttonSoundID, 0.5f, 0.0f, false, false);
                        break;
                    }
                    else if (ratingButton.HandleTap(point))
                    {
                        audioPolicy.PlaySound(buttonSoundID, 0.5f, 0.0f, false, false);
                        break;
                    }
                }
            }
            base.HandleInput(gameTime, input);
        }


        #endregion

        #region Draw
        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice graphics = ScreenManager.GraphicsDevice;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.titleFont;

            spriteBatch.Begin();

            // GetStringDrawPosition returns minus half the measured size, which centers the title
            // on (240,220). The version text is drawn at scale 0.5, so its offset is halved as
            // well. For example, a measured 80 by 40 gives (-40,-20), halved to (-20,-10), which
            // keeps it centered on (140,627).
            string text = Localization.String_GameName.ToUpper();
            // Every colour is multiplied by TransitionAlpha so the whole menu fades in and out
            // with the screen.
            spriteBatch.Draw(backgroundTexture, new Vector2(0, 0), Color.White * TransitionAlpha);

            //Game name
            spriteBatch.DrawString(ScreenManager.titleFont, text, new Vector2(240, 220) +
                Global.GetStringDrawPosition(text, ScreenManager.titleFont),
                new Color(161, 162, 167) * TransitionAlpha);

            //Version
            spriteBatch.DrawString(ScreenManager.titleFont, "V1.0", new Vector2(140, 627) +
                Global.GetStringDrawPosition("V1.0", ScreenManager.titleFont) * 0.5f,
                new Color(48, 48, 48) * TransitionAlpha,
                0, Vector2.Zero, 0.5f, 
                SpriteEffects.None, 0);

            //Draw buttons
            foreach (LabelButton button in MenuButtons)
            {
                button.Draw(this, 0);
            }

            facebookButton.Draw(this);
            twitterButton.Draw(this);
            renlevanButton.Draw(this);
            ratingButton.Draw(this);

           
            // The batch is ended before base.Draw, so anything the base screen draws comes after
            // this batch is flushed.
            spriteBatch.End();

            base.Draw(gameTime);
        }


        #endregion
    }
}
