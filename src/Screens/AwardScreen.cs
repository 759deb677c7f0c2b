/*
 * Shows a grid of nine medal badges and draws only the ones the player has earned. Activate reads
 * the player's running statistics from the ILevelHandler game service, loads each badge texture
 * and sets the matching medalAwarded flag. HandleInput and Draw then use the same index-aligned
 * arrays (medalTexture, medalPosition, medalAwarded). Tapping an earned badge pushes an
 * AwardPopupScreen, and cancelling goes back to the main menu through the loading screen. Activate
 * must run before HandleInput or Draw, because both read the textures it loads.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using GameStateManagement;

namespace MatchRemoveGame2NameSpace.Screens
{
    /// <summary>
    /// The screen showing the medals the player has been awarded
    /// </summary>
    class AwardScreen : PhoneMenuScreen
    {
        /// <summary>
        /// Reloaded from a stream on every Activate and stretched over the whole viewport in Draw.
        /// </summary>
        Texture2D backgroundTexture;
        /// <summary>
        /// One texture per medal. Index i lines up with medalPosition[i] and medalAwarded[i], so
        /// all three arrays must keep nine entries in the same order.
        /// </summary>
        Texture2D[] medalTexture = new Texture2D[9];
        /// <summary>
        /// Top-left screen position of each badge, three rows of three. It sets where the badge is
        /// drawn and the corner of its tap hit box.
        /// </summary>
        Vector2[] medalPosition = { new Vector2(45, 170), new Vector2(189, 170), new Vector2(325, 170), 
                                 new Vector2(49, 349), new Vector2(182, 349), new Vector2(322, 349),
                                 new Vector2(43, 559), new Vector2(182, 544), new Vector2(303, 561) };

        /// <summary>
        /// Whether medal i has been earned. It is rebuilt from the current statistics on every
        /// Activate.
        /// </summary>
        bool[] medalAwarded = new bool[9];
        
        /// <summary>
        /// The base title is empty because Draw renders the screen title itself.
        /// </summary>
        public AwardScreen() : base("")
        {
        }

        protected override void OnCancel()
        {
            // Swaps this screen for the main menu through the loading screen, then lets the base
            // class finish the cancel.
            LoadingScreen.Load(ScreenManager, false, null, 0, 0, new PhoneMainMenuScreen());
            base.OnCancel();
        }

        public override void Activate(bool instancePreserved)
        {
            // The as cast gives null instead of throwing when the service is missing or has a
            // different type.
            ILevelHandler levelHandler = ScreenManager.Game.Services.GetService(typeof(ILevelHandler)) as ILevelHandler;
            List<GamePlayScreen.PackInfo> packInfoList = levelHandler.packData();
            int packCount = packInfoList.Count;

            if (levelHandler == null)
                throw new InvalidOperationException("Game.Services must contain an IScreenFactory in order to activate the ScreenManager.");
        
            // A new ContentManager is made only on a fresh activation with none already present; a
            // preserved instance keeps its existing one.
            if (!instancePreserved)
            {
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            backgroundTexture = Global.LoadTextureStream(ScreenManager.Game.GraphicsDevice, "background_menu_awards.jpg");

            // The switch maps each index to its badge texture and its threshold. For example,
            // matchesDropped of 1200 earns medals 0 and 1 but not 2.
            for (int i = 0; i < 9; i++)
            {
                // Cleared first so a flag only stays set when the current statistics still meet
                // the threshold.
                medalAwarded[i] = false;
                switch (i)
                {
                    // Cases 0 to 2 test matchesDropped against 500, 1000 and 5000. The test is
                    // inclusive, so exactly 500 earns medal 0.
                    case 0:
                        medalTexture[i] = content.Load<Texture2D>("graphics/badge_matches_500");
                        if (levelHandler.getScoreList().matchesDropped >= 500)
                            medalAwarded[i] = true;
                        break;
                    case 1:
                        medalTexture[i] = content.Load<Texture2D>("graphics/badge_matches_1000");
                        if (levelHandler.getScoreList().matchesDropped >= 1000)
                            medalAwarded[i] = true;
                        break;
                    case 2:
                        medalTexture[i] = content.Load<Texture2D>("graphics/badge_matches_5000");
                        if (levelHandler.getScoreList().matchesDropped >= 5000)
                            medalAwarded[i] = true;
                        break;
                    // Cases 3 to 5 test totalPlayed against 100, 500 and 1000, also inclusive.
                    case 3:
                        medalTexture[i] = content.Load<Texture2D>("graphics/badge_games_100");
                        if (levelHandler.getScoreList().totalPlayed >= 100)
                            medalAwarded[i] = true;
                        break;
                    case 4:
                        medalTexture[i] = content.Load<Texture2D>("graphics/badge_games_500");
                        if (levelHandler.getScoreList().totalPlayed >= 500)
                            medalAwarded[i] = true;
                        break;
                    case 5:
                        medalTexture[i] = content.Load<Texture2D>("graphics/badge_games_1000");
                        if (levelHandler.getScoreList().totalPlayed >= 1000)
                            medalAwarded[i] = true;
                        break;
                    // Case 6 tests matchesBurned and case 7 tests diamondsDropped, each against
                    // 100.
                    case 6:
                        medalTexture[i] = content.Load<Texture2D>("graphics/badge_burned_matches");
                        if (levelHandler.getScoreList().matchesBurned >= 100)
                            medalAwarded[i] = true;
                        break;
                    case 7:
                        medalTexture[i] = content.Load<Texture2D>("graphics/badge_dropped_diamonds");
                        if (levelHandler.getScoreList().diamondsDropped >= 100)
                            medalAwarded[i] = true;
                        break;
                    // This medal has no threshold: the stored boolean is copied straight into the
                    // flag.
                    case 8:
                        medalTexture[i] = content.Load<Texture2D>("graphics/badge_persistence");
                        medalAwarded[i] = levelHandler.getScoreList().persistencyAward;
                        break;
                }
            }
        }

        /// <summary>
        /// Adds no behaviour of its own beyond the base update.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Responds to user input, opening the popup of a tapped awarded medal.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {            
            // Only taps are handled here; other gestures are ignored by this screen and left for
            // the base handler.
            foreach (var t in input.Gestures)
            {
                if (t.GestureType == GestureType.Tap)
                {
                    // The gesture position is truncated to whole pixels so it can be tested with
                    // Rectangle.Contains.
                    Point touchPoint = new Point();
                    touchPoint.X = (int)t.Position.X;
                    touchPoint.Y = (int)t.Position.Y;

                    for (int i = 0; i < 9; i++)
                    {
                        // The hit box starts at the badge's draw position and reaches 15 pixels
                        // past its texture size to the right and down. For example, a 100x100
                        // badge at (45,170) accepts x from 45 to 159 and y from 170 to 284.
                        Rectangle iconRect = new Rectangle((int)medalPosition[i].X, (int)medalPosition[i].Y, medalTexture[i].Width +15, medalTexture[i].Height +15);
                        bool awarded = medalAwarded[i];

                        // The loop does not stop at the first hit, so every hit box containing the
                        // point is tested. Unearned badges are never drawn, and taps on their
                        // slots open nothing. The popup gets the 1-based medal number.
                        if (iconRect.Contains(touchPoint))
                        {
                            if (awarded)
                            ScreenManager.AddScreen(new AwardPopupScreen(i+1,0), ControllingPlayer);
                        }
                    }
                }
            }
        // Called after the tap checks so the base menu input handling still runs.
        base.HandleInput(gameTime, input);
        }
                  
        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            // Draw background image
            spriteBatch.Draw(backgroundTexture, fullscreen,
                             new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));

            // Shadow
            string message = Localization.String_Button_Awards.ToUpper();

            // The offset from GetStringDrawPosition is scaled by the same factor, so it matches
            // the text as drawn at 0.6 scale.
            float titleScale = 0.6F;
            Vector2 titleCenterPoints = Global.GetStringDrawPosition(message, ScreenManager.titleFont) * titleScale;
                        
            // The title is built by overdrawing one string at small offsets around (240,108), and
            // later draws cover earlier ones. These six lighter copies, spread from x 237 to 243
            // and y 106 to 110, form the wide outer shadow.
            spriteBatch.DrawString(ScreenManager.titleFont, message, new Vector2(237 + 1, 110) + titleCenterPoints, new Color(149, 121, 91) * TransitionAlpha, 0, Vector2.Zero, titleScale, SpriteEffects.None, 1);
            spriteBatch.DrawString(ScreenManager.titleFont, message, new Vector2(237 + 1, 110 - 4) + titleCenterPoints, new Color(149, 121, 91) * TransitionAlpha, 0, Vector2.Zero, titleScale, SpriteEffects.None, 1);
            spriteBatch.DrawString(ScreenManager.titleFont, message, new Vector2(237, 110 - 2) + titleCenterPoints, new Color(149, 121, 91) * TransitionAlpha, 0, Vector2.Zero, titleScale, SpriteEffects.None, 1);

            spriteBatch.DrawString(ScreenManager.titleFont, message, new Vector2(237 + 5, 110) + titleCenterPoints, new Color(149, 121, 91) * TransitionAlpha, 0, Vector2.Zero, titleScale, SpriteEffects.None, 1);
            spriteBatch.DrawString(ScreenManager.titleFont, message, new Vector2(237 + 5, 110 - 4) + titleCenterPoints, new Color(149, 121, 91) * TransitionAlpha, 0, Vector2.Zero, titleScale, SpriteEffects.None, 1);
            spriteBatch.DrawString(ScreenManager.titleFont, message, new Vector2(237 + 1 + 5, 110 - 2) + titleCenterPoints, new Color(149, 121, 91) * TransitionAlpha, 0, Vector2.Zero, titleScale, SpriteEffects.None, 1);

            // A darker copy at y 106, then a white copy at y 107, sit just above the final
            // position and show as a thin highlight edge.
            spriteBatch.DrawString(ScreenManager.titleFont, message, new Vector2(237 + 3, 110 - 4) + titleCenterPoints, new Color(129, 101, 71) * TransitionAlpha, 0, Vector2.Zero, titleScale, SpriteEffects.None, 1);
            spriteBatch.DrawString(ScreenManager.titleFont, message, new Vector2(237 + 3, 110 - 3) + titleCenterPoints, new Color(255, 255, 255) * TransitionAlpha, 0, Vector2.Zero, titleScale, SpriteEffects.None, 1);

            // Three darker copies one pixel below, left and right of (240,108) form a tight
            // outline around the face.
            spriteBatch.DrawString(ScreenManager.titleFont, message, new Vector2(237 + 3, 110 - 1) + titleCenterPoints, new Color(119, 91, 61) * TransitionAlpha, 0, Vector2.Zero, titleScale, SpriteEffects.None, 1);
            spriteBatch.DrawString(ScreenManager.titleFont, message, new Vector2(237 + 2, 110 - 2) + titleCenterPoints, new Color(119, 91, 61) * TransitionAlpha, 0, Vector2.Zero, titleScale, SpriteEffects.None, 1);
            spriteBatch.DrawString(ScreenManager.titleFont, message, new Vector2(237 + 4, 110 - 2) + titleCenterPoints, new Color(119, 91, 61) * TransitionAlpha, 0, Vector2.Zero, titleScale, SpriteEffects.None, 1);

            // The face colour is drawn last, exactly at (240,108), so it sits on top of every
            // shadow layer.
            spriteBatch.DrawString(ScreenManager.titleFont, message, new Vector2(237 + 3, 110 - 2) + titleCenterPoints, new Color(229, 209, 171) * TransitionAlpha, 0, Vector2.Zero, titleScale, SpriteEffects.None, 1);

            // Only earned medals are drawn, faded by TransitionAlpha along with the rest of the
            // screen.
            for (int i = 0; i < 9; i++)
            {
                if (medalAwarded[i])
                    spriteBatch.Draw(medalTexture[i], medalPosition[i], Color.White * TransitionAlpha);
            }
            spriteBatch.End();
        }
    }
}
