/*
 * Builds the level-selection menu for one level pack. Activate reads the pack's level list, scores
 * and name from the level handler and creates a fixed grid of 20 level buttons, wiring taps only
 * on unlocked ones. A tap turns the button's index in MenuButtons into a level number and loads
 * the gameplay screen through the loading screen, while back returns to pack selection. Draw
 * paints the background, the optional pack label, the pack name and every button within one sprite
 * batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace MatchRemoveGame2NameSpace.Screens
{
    class LevelSelectionScreen : PhoneMenuScreen
    {
        int levelPack;
        String packName;
        Vector2 packNameSize;
        Texture2D backgroundMenuTexture;
        Texture2D labelTexture;

        public LevelSelectionScreen(int pack)
            : base("")
        {
            levelPack = pack;
        }

        ILevelHandler levelHandler;

        public override void Activate(bool instancePreserved)
        {
            base.Activate(instancePreserved);

            if (!instancePreserved)
            {
                if (content == null)
                {
                    content = new ContentManager(ScreenManager.Game.Services, "Content");
                }
            }

            // Looked up on every activation, unlike the content manager; a missing handler throws.
            levelHandler = ScreenManager.Game.Services.GetService(typeof(ILevelHandler)) as ILevelHandler;
            if (levelHandler == null)
            {
                throw new InvalidOperationException("Game.Services must contain an IScreenFactory in order to activate the ScreenManager.");
            }

            List<GamePlayScreen.LevelInfo> levelNames = levelHandler.levelNames(levelPack);
            List<int> scores = levelHandler.packScores(levelPack);
            
            packName = levelHandler.packName(levelPack).ToUpper();

            levelHandler.packData();
            int packLevelCount = levelNames.Count;

            backgroundMenuTexture = Global.LoadTextureStream(this.ScreenManager.Game.GraphicsDevice, "background_menu.jpg");

            packNameSize = ScreenManager.titleFont.MeasureString(packName);

            // Packs 1 to 6 have a label picture; any other pack leaves labelTexture null and Draw
            // skips it.
            switch (levelPack)
            {
                case 1:
                    {
                        labelTexture = content.Load<Texture2D>("graphics/label_office");
                        break;
                    }
                case 2:
                    {
                        labelTexture = content.Load<Texture2D>("graphics/label_lazy_lab");
                        break;
                    }
                case 3:
                    {
                        labelTexture = content.Load<Texture2D>("graphics/label_staff_sergeant");
                        break;
                    }
                case 4:
                    {
                        labelTexture = content.Load<Texture2D>("graphics/label_uranium_ut");
                        break;
                    }
                case 5:
                    {
                        labelTexture = content.Load<Texture2D>("graphics/label_funny_forester");
                        break;
                    }
                case 6:
                    {
                        labelTexture = content.Load<Texture2D>("graphics/label_royale");
                        break;
                    }

            }

            int music = audioPolicy.LoadSong("Matches_menu");
            audioPolicy.PlaySong(music, true, false);

            // Always 20 slots in two columns of ten rows. For example slot 5 sits at x = 20 + 1 ×
            // 230 = 250 and y = 120 + 2 × 61 = 242.
            for (int i = 0; i < 20; i++)
            {
                int yPos = 120 + i / 2 * 61;
                int xPos = 20 + (i % 2) * 230;
                int score;
                bool locked = false;

                // Slots past the pack's level count are locked. A level with a score entry is
                // locked when the pack number is above 0 and the previous level scored 0, and a
                // level with no entry is locked unless it is the first. With scores [3, 0, 0],
                // level 2 is open and level 3 is locked.
                if (i < packLevelCount)
                {
                    locked = false;
                    if (i < scores.Count)
                    {
                        score = scores[i];
                        if (!locked && levelPack > 0 && i > 0 && scores[i - 1] == 0)
                        {
                            locked = true;
                        }
                    }
                    else
                    {
                        score = 0;
                        if (i > 0)
                        {
                            locked = true;
                        }

                    }

                }
                else
                {
                    score = 0;
                    locked = true;
                }

                LevelButton btLevel = new LevelButton(new Vector2(xPos, yPos), i + 1, score, locked);
                // Locked buttons get no Tapped handler, so tapping them does nothing here.
                if (!locked)
                {
                    btLevel.Tapped += new EventHandler<EventArgs>(levelButton_Tapped);
                }
                btLevel.Size = new Vector2(88, 88);

                MenuButtons.Add(btLevel);
            }
        }

        void levelButton_Tapped(object sender, EventArgs e)
        {
            LevelButton btLevel = sender as LevelButton;
            // The level number is the button's index plus one, which relies on Activate adding the
            // buttons in level order.
            int level = this.MenuButtons.IndexOf(btLevel) + 1;
            LoadingScreen.Load(ScreenManager, true, PlayerIndex.One, levelPack, level, new GameplayScreen(levelPack, level));
        }

        protected override void OnCancel()
        {
            // Back loads the pack selection screen with false for the flag that a level tap passes
            // as true, and with no pack or level.
            LoadingScreen.Load(ScreenManager, false, null, 0, 0, new LevelPackSelectionScreen());
            base.OnCancel();
        }

        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle destinationRec = new Rectangle(0, 0, viewport.Width, viewport.Height);

            SpriteBatch batch = ScreenManager.SpriteBatch;
            batch.Begin();

            // The colour is grey scaled by TransitionAlpha at full alpha, so the background
            // darkens toward black during transitions instead of turning transparent.
            batch.Draw(backgroundMenuTexture, destinationRec, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
            if (labelTexture != null)
                batch.Draw(labelTexture, new Vector2(370, 44), labelTexture.Bounds, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
            // The pack name is centred on (210, 79) by subtracting half its measured size.
            batch.DrawString(ScreenManager.titleFont, packName, new Vector2(210, 79) - packNameSize / 2f, new Color(161, 162, 167) * TransitionAlpha);

            foreach (LevelButton lButton in MenuButtons)
            {
                // Each button draws itself inside this batch, between Begin and End.
                lButton.Draw(this);
            }
            batch.End();
        }


    }
}
