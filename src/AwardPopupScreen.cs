/*
 * Shows a full-screen award popup: a paper background and centred lines of text slide down into
 * place. Activate picks the title and two opening lines from type. It then picks the medal
 * picture, award name and three achievement lines from medalID, falling back to type when medalID
 * is not 1 to 9, and measures every string once so Draw can centre it. Draw sets the visible flag
 * once the slide-in has nearly finished. Only after that does HandleInput accept a released touch,
 * which goes through OnCancel to restore the music volume and close the screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using GameStateManagement;

namespace MatchRemoveGame2NameSpace
{
    /// <summary>
    /// Constructed with medalID choosing one of the fixed badges (1 to 9) and type choosing the
    /// wording. As a popup the screen beneath stays drawn, and it is marked not serializable, so
    /// the screen manager leaves it out when saving screen state.
    /// </summary>
    class AwardPopupScreen : PhoneMenuScreen
    {
        // Texture2D
        Texture2D backgroundTexture;
        Texture2D medalTexture;

        // Fonts
        SpriteFont titleFont;
        SpriteFont textFont;

        // Strings
        String titleString;
        /// <summary>
        /// Top two text lines under the title, chosen by type in Activate.
        /// </summary>
        String initialString1;
        String initialString2;
        /// <summary>
        /// Award name, drawn in a darker colour than the other lines; for pack results it holds the
        /// pack name.
        /// </summary>
        String awardString;
        /// <summary>
        /// Three achievement lines under the award; an empty string draws nothing but still keeps
        /// its vertical slot.
        /// </summary>
        String achievementString1;
        String achievementString2;
        String achievementString3;

        // Centroids
        Vector2 titleStringCentroid;
        /// <summary>
        /// Half the measured size of each string, passed as the DrawString origin so every line is
        /// centred on its position.
        /// </summary>
        Vector2 initialString1Centroid;
        Vector2 initialString2Centroid;
        Vector2 awardStringCentroid;
        Vector2 achievementString1Centroid;
        Vector2 achievementString2Centroid;
        Vector2 achievementString3Centroid;

        /// <summary>
        /// Vertical step between text lines, derived in Activate from the first line's measured
        /// height.
        /// </summary>
        float textLineSpacing;
        float textScale;

        int medalID;
        int type;

        /// <summary>
        /// Set by Draw once the slide-in is nearly complete; HandleInput ignores touches until
        /// then.
        /// </summary>
        bool visible;
        /// <summary>
        /// Once set, HandleInput calls OnCancel on every update from then on.
        /// </summary>
        bool exitScreen;

        public AwardPopupScreen(int medalID, int type)
            : base("")
        {
            IsPopup = true;
            this.medalID = medalID;
            this.type = type;
            IsSerializable = false;
        }

        /// <summary>
        /// Fetched from the game services only in the pack-result branch, to turn a pack number
        /// into its name.
        /// </summary>
        ILevelHandler levelHandler;

        public override void Activate(bool instancePreserved)
        {
            base.Activate(instancePreserved);

            // Loading runs only on a fresh activation; a preserved instance keeps the fields it
            // already has.
            if (!instancePreserved)
            {
                if (content == null)
                {
                    content = new ContentManager(ScreenManager.Game.Services, "Content");
                }

                backgroundTexture = Global.LoadTextureStream(this.ScreenManager.Game.GraphicsDevice, "background_award_paper.jpg");
                // Lowers the background music while the popup is shown; OnCancel raises it back to
                // full.
                audioPolicy.SetSongVolume(0.2f, 0.05f);

                titleFont = ScreenManager.titleFont;
                // Both fonts refer to the same title font; the smaller text lines come from
                // drawing at textScale instead.
                textFont = ScreenManager.titleFont;

                textScale = 0.62f;

                // Types 0 and 1 get the same certificate wording, 2 and 3 each get their own
                // diploma wording, and every other value, including the pack results above 10,
                // gets the completed-pack wording.
                switch (type)
                {
                    case 0: // Odznak získán
                        {
                            titleString = Localization.String_Award_CertificateTitle.ToUpper();
                            initialString1 = Localization.String_Award_CertificateLine1.ToUpper();
                            initialString2 = Localization.String_Award_CertificateLine2.ToUpper();
                            break;
                        }

                    case 1: // Další odznak
                        {
                            titleString = Localization.String_Award_CertificateTitle.ToUpper();
                            initialString1 = Localization.String_Award_CertificateLine1.ToUpper();
                            initialString2 = Localization.String_Award_CertificateLine2.ToUpper();
                            break;
                        }
                    case 2: // Nova odznak - odkopl
                        {
                            titleString = Localization.String_Award_DiplomaTitle.ToUpper();
                            initialString1 = Localization.String_Award_DroppedLine1.ToUpper();
                            initialString2 = Localization.String_Award_DroppedLine2.ToUpper();
                            break;
                        }
                    case 3: // Nova odznak - hral
                        {
                            titleString = Localization.String_Award_DiplomaTitle.ToUpper();
                            initialString1 = Localization.String_Award_PlayedLine1.ToUpper();
                            initialString2 = Localization.String_Award_PlayedLine2.ToUpper();
                            break;
                        }
                    default: // Nova odznak balicek
                        {
                            titleString = Localization.String_Award_DiplomaTitle.ToUpper();
                            initialString1 = Localization.String_Award_CompletedLine1.ToUpper();
                            initialString2 = Localization.String_Award_CompletedLine2.ToUpper();
                            break;
                        }
                }

                titleStringCentroid = titleFont.MeasureString(titleString) / 2f;
                initialString1Centroid = textFont.MeasureString(initialString1) / 2f;
                initialString2Centroid = textFont.MeasureString(initialString2) / 2f;
                // Spacing is the scaled line height plus 5 pixels. A line measuring 40 pixels high
                // gives a centroid Y of 20, so 20 × 0.62 × 2 + 5 = 29.8.
                textLineSpacing = initialString1Centroid.Y * textScale * 2 + 5;


                // Values 1 to 9 each pick a fixed badge texture and text set; any other medalID is
                // resolved from type in the default branch.
                switch (medalID)
                {
                    case (1):
                        {
                            medalTexture = content.Load<Texture2D>("graphics/badge_matches_500");
                            awardString = Localization.String_Award_BadgeBronzeCollapsticks.ToUpper();
                            achievementString1 = Localization.String_Award_Collapsticks500Line1.ToUpper();
                            achievementString2 = Localization.String_Award_Collapsticks500Line2.ToUpper();
                            achievementString3 = Localization.String_Award_Collapsticks500Line3.ToUpper();

                            break;
                        }
                    case (2):
                        {
                            medalTexture = content.Load<Texture2D>("graphics/badge_matches_1000");
                            awardString = Localization.String_Award_BadgeSilverCollapsticks.ToUpper();
                            achievementString1 = Localization.String_Award_Collapsticks1000Line1.ToUpper();
                            achievementString2 = Localization.String_Award_Collapsticks1000Line2.ToUpper();
                            achievementString3 = Localization.String_Award_Collapsticks1000Line3.ToUpper();
                            break;
                        }
                    case (3):
                        {
                            medalTexture = content.Load<Texture2D>("graphics/badge_matches_5000");
                            awardString = Localization.String_Award_BadgeGoldenCollapsticks.ToUpper();
                            achievementString1 = Localization.String_Award_Collapsticks5000Line1.ToUpper();
                            achievementString2 = Localization.String_Award_Collapsticks5000Line2.ToUpper();
                            achievementString3 = Localization.String_Award_Collapsticks5000Line3.ToUpper();
                            break;
                        }
                    case (4):
                        {
                            medalTexture = content.Load<Texture2D>("graphics/badge_games_100");
                            awardString = Localization.String_Award_BadgeDistinguishedService.ToUpper();
                            achievementString1 = Localization.String_Award_Service100Line1.ToUpper();
                            achievementString2 = Localization.String_Award_Service100Line2.ToUpper();
                            achievementString3 = Localization.String_Award_Service100Line3.ToUpper();
                            break;
                        }
                    case (5):
                        {
                            medalTexture = content.Load<Texture2D>("graphics/badge_games_500");
                            awardString = Localization.String_Award_BadgeImperialService.ToUpper();
                            achievementString1 = Localization.String_Award_Service500Line1.ToUpper();
                            achievementString2 = Localization.String_Award_Service500Line2.ToUpper();
                            achievementString3 = Localization.String_Award_Service500Line3.ToUpper();
                            break;
                        }
                    case (6):
                        {
                            medalTexture = content.Load<Texture2D>("graphics/badge_games_1000");
                            awardString = Localization.String_Award_BadgeSovereignService.ToUpper();
                            achievementString1 = Localization.String_Award_Service1000Line1.ToUpper();
                            achievementString2 = Localization.String_Award_Service1000Line2.ToUpper();
                            achievementString3 = Localization.String_Award_Service1000Line3.ToUpper();
                            break;
                        }
                    case (7):
                        {
                            medalTexture = content.Load<Texture2D>("graphics/badge_burned_matches");
                            awardString = Localization.String_Award_BadgeExtinguishedIgnition.ToUpper();
                            achievementString1 = Localization.String_Award_Burn100Line1.ToUpper();
                            achievementString2 = Localization.String_Award_Burn100Line2.ToUpper();
                            achievementString3 = Localization.String_Award_Burn100Line3.ToUpper();
                            break;
                        }
                    case (8):
                        {
                            medalTexture = content.Load<Texture2D>("graphics/badge_dropped_diamonds");
                            awardString = Localization.String_Award_BadgeRoyalePreciousStone.ToUpper();
                            achievementString1 = Localization.String_Award_Diamond100Line1.ToUpper();
                            achievementString2 = Localization.String_Award_Diamond100Line2.ToUpper();
                            achievementString3 = Localization.String_Award_Diamond100Line3.ToUpper();
                            break;
                        }
                    case (9):
                        {
                            medalTexture = content.Load<Texture2D>("graphics/badge_persistence");
                            awardString = Localization.String_Award_BadgeGrandmasterPersistence.ToUpper();
                            achievementString1 = Localization.String_Award_PersistenceLine1.ToUpper();
                            achievementString2 = Localization.String_Award_PersistenceLine2.ToUpper();
                            achievementString3 = Localization.String_Award_PersistenceLine3.ToUpper();
                            break;
                        }
                    default:
                        {
                            // Nova odznak
                            if (type == 2) // sbirka 1* odznak
                            {
                                medalTexture = content.Load<Texture2D>("graphics/badge_seal");

                                // Here medalID is inserted into the localized format string, so it
                                // carries a number for the text rather than a badge index.
                                awardString = String.Format(Localization.String_Award_DroppedLine3.ToUpper(), medalID);
                                achievementString1 = "";
                                achievementString2 = "";
                                achievementString3 = Localization.String_Award_LineGoodWork.ToUpper();
                            }
                            else if (type == 3) // sbirka 1** odznak
                            {
                                medalTexture = content.Load<Texture2D>("graphics/badge_seal");

                                awardString = String.Format(Localization.String_Award_PlayedLine3.ToUpper(), medalID);
                                achievementString1 = "";
                                achievementString2 = "";
                                achievementString3 = Localization.String_Award_LineTrueHero.ToUpper();
                            }
                            else if (type > 10) // zdolany level, dostan GUI a balicek
                            {
                                levelHandler = ScreenManager.Game.Services.GetService(typeof(ILevelHandler)) as ILevelHandler;

                                medalTexture = content.Load<Texture2D>("graphics/badge_seal");

                                // type encodes both the result and the pack. Above 20 means three
                                // stars for pack type - 20, and 11 to 20 means one star for pack
                                // type - 10; for example type 23 names pack 3 and type 15 names
                                // pack 5.
                                if (type > 20) // 3 hvezdky
                                {
                                    awardString = levelHandler.packName(type - 20).ToUpper();

                                    achievementString1 = Localization.String_Award_CompletedLine3ThreeLeds.ToUpper();
                                    achievementString3 = Localization.String_Award_LineWellDone.ToUpper();
                                }
                                else  // 1 hvezdka
                                {
                                    awardString = levelHandler.packName(type - 10).ToUpper();

                                    achievementString1 = Localization.String_Award_CompletedLine3OneLed.ToUpper();
                                    achievementString3 = Localization.String_Award_LineGoForThreeLeds.ToUpper();
                                }
                                // A single space keeps the middle achievement line blank between
                                // the result line and the closing line.
                                achievementString2 = " ";
                            }
                            else // Zadna odznak
                            {
                                // With no matching medal or result, Draw skips the medal picture
                                // and the lower lines render empty. Type 0, type 1 and types 4 to
                                // 10 with an unmatched medalID end here.
                                medalTexture = null;
                                awardString = "";
                                achievementString1 = "";
                                achievementString2 = "";
                                achievementString3 = "";
                            }
                            break;
                        }

                }

                // Measured after the switch because awardString and the achievement lines are only
                // known at this point.
                awardStringCentroid = textFont.MeasureString(awardString) / 2f;
                achievementString1Centroid = textFont.MeasureString(achievementString1) / 2f;
                achievementString2Centroid = textFont.MeasureString(achievementString2) / 2f;
                achievementString3Centroid = textFont.MeasureString(achievementString3) / 2f;

                // The fanfare and the highscore call run for every type above 0; type 0 opens
                // silently.
                if (type > 0)
                {
                    // Zahraj fanfary
                    int music = audioPolicy.LoadSound("Matches_award_fanfare");
                    audioPolicy.PlaySound(music, 1.0f, 0, false, true);

                    ILevelHandler handler = ScreenManager.Game.Services.GetService(typeof(ILevelHandler)) as ILevelHandler;
                    // Called with three zero arguments on each fresh activation that plays the
                    // fanfare.
                    handler.updateHighscores(0, 0, 0);
                }
            }
        }

        protected override void OnCancel()
        {
            // Restores the music volume that Activate lowered to 0.2, passing the same 0.05 second
            // argument.
            audioPolicy.SetSongVolume(1.0f, 0.05f);

            ExitScreen();
            base.OnCancel();
        }


        public override void HandleInput(GameTime gameTime, InputState input)
        {

            // Only the first touch point is checked, and only its release counts. A finger resting
            // on the screen does not close the popup until it is lifted.
            if (visible && input.TouchState.Count > 0)
            {
                if (input.TouchState[0].State == TouchLocationState.Released)
                {
                    exitScreen = true;
                }
            }

            if (exitScreen)
            {
                OnCancel();
            }
            base.HandleInput(gameTime, input);
        }


        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice graphics = ScreenManager.GraphicsDevice;
            SpriteBatch batch = ScreenManager.SpriteBatch;

            // The offset is -200 × TransitionPosition², so the popup eases in from 200 pixels
            // above: position 1 gives -200, 0.5 gives -50, and 0 gives 0.
            float plusPosition = (float)Math.Pow((double)TransitionPosition,2);
            plusPosition *= -200;

            // The offset is above -0.1 only when TransitionPosition is below about 0.022, so taps
            // count only after the slide-in has essentially finished.
            if (plusPosition > -0.1)
                visible = true;

            batch.Begin();
            // The background is centred horizontally on the viewport and moves with the slide
            // offset. Every element multiplies its colour by TransitionAlpha to fade with the
            // transition.
            int posX = graphics.Viewport.Width / 2 - backgroundTexture.Width / 2;
            batch.Draw(backgroundTexture, new Vector2(posX, plusPosition), Color.White * TransitionAlpha);

            // Text is centred at x = 240 on fixed y positions: title at 120, first line at 200,
            // then steps of textLineSpacing, with 10 extra pixels before the award line and before
            // the first achievement line.
            float yPos = 120;

            batch.DrawString(titleFont, titleString, new Vector2(240, yPos + plusPosition), new Color(214, 133, 85) * TransitionAlpha,
                0, titleStringCentroid, 1, SpriteEffects.None, 0);

            yPos = 200;
            batch.DrawString(textFont, initialString1, new Vector2(240, yPos + plusPosition), new Color(214, 133, 85) * TransitionAlpha,
                0, initialString1Centroid, textScale, SpriteEffects.None, 0);
            yPos += textLineSpacing;
            batch.DrawString(textFont, initialString2, new Vector2(240, yPos + plusPosition), new Color(214, 133, 85) * TransitionAlpha,
                0, initialString2Centroid, textScale, SpriteEffects.None, 0);
            yPos += textLineSpacing + 10;
            batch.DrawString(textFont, awardString, new Vector2(240, yPos + plusPosition), new Color(106, 85, 35) * TransitionAlpha,
                0, awardStringCentroid, textScale, SpriteEffects.None, 0);
            yPos += textLineSpacing + 10;
            batch.DrawString(textFont, achievementString1, new Vector2(240, yPos + plusPosition), new Color(214, 133, 85) * TransitionAlpha,
                0, achievementString1Centroid, textScale, SpriteEffects.None, 0);
            yPos += textLineSpacing;
            batch.DrawString(textFont, achievementString2, new Vector2(240, yPos + plusPosition), new Color(214, 133, 85) * TransitionAlpha,
                0, achievementString2Centroid, textScale, SpriteEffects.None, 0);
            yPos += textLineSpacing;
            batch.DrawString(textFont, achievementString3, new Vector2(240, yPos + plusPosition), new Color(214, 133, 85) * TransitionAlpha,
                0, achievementString3Centroid, textScale, SpriteEffects.None, 0);

            // No medal is drawn when Activate found none; otherwise it is centred on (240, 520)
            // plus the slide offset.
            if (medalTexture != null)
                batch.Draw(medalTexture, new Vector2(240 - medalTexture.Width / 2, 520 - medalTexture.Height / 2 + plusPosition),
                Color.White * TransitionAlpha);

            batch.End();
            base.Draw(gameTime);
        }

    }
}
