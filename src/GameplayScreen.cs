/*
 * Runs one level of a physics puzzle in which matches are boxed, dropped off the bottom of the
 * screen or burned. Activate loads textures, sounds and the level for the chosen pack, and
 * initializeLevel, which Reset also calls, builds a fresh physics world from the level's floors,
 * objects, moving objects, matches and diamonds and clears the per-attempt counters. HandleInput
 * selects and drags matches, boxes them by release or flick, and arms the box-press auto-flick.
 * Update steps the world, runs the pack 3 and pack 4 timers, grades the attempt and opens award,
 * pass, fail or credits screens. removedMatches, droppedMatches, burnedMatches and
 * flickedMatchesCount are shared by input, the two animation callbacks and Update; the level is
 * finished once the first three cover every match and no flick is in flight, and the gauge or a
 * fallen diamond can fail it sooner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;

using Microsoft.Phone.Shell;

using MatchRemoveGame2NameSpace;

using GameStateManagement;

using MatchRemoveGame2NameSpace.Screens;
using MatchRemoveGame2NameSpace.Screens.GamePlayScreen;

namespace MatchRemoveGame2NameSpace
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    class GameplayScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Created on the first Activate and emptied in Unload, which frees every asset loaded
        /// through it at once; textures built in code or read by Global.LoadTextureStream bypass it
        /// and are disposed by hand.
        /// </summary>
        ContentManager content;

        /// <summary>
        /// Static, so each Activate overwrites it for every reader of the class; numberFont is
        /// loaded only for pack 4 and otherwise keeps whatever an earlier screen left in it.
        /// </summary>
        public static SpriteFont gameFont;
        public static SpriteFont numberFont;

        /// <summary>
        /// Fixed in initializeLevel to (420, 70) and 340 degrees; both feed the target points of
        /// every flick, so moving the box means changing these values, not only the MatchBox.
        /// </summary>
        private Vector2 matchBoxPosition = Vector2.Zero;
        private float matchBoxRotation;

        private int counterPosition;

        /// <summary>
        /// Step direction of the uu_foreground pulse in pack 4: +1 while it brightens, -1 after it
        /// passes 0.95.
        /// </summary>
        private int uu_direction = 1;

        public static Texture2D matchNormalTexture;
        public static Texture2D matchSelectedTexture;
        public static Texture2D matchShadowTexture;
        public static Texture2D diamondTexture;
        public static Texture2D diamondBlingTexture;
        public static Texture2D diamondShadowTexture;

        public static Texture2D floorTexture;

        /// <summary>
        /// Indexed by static object type, with slots 0 to 10; each pack fills only the slots its
        /// objects use, so a slot this pack never loads stays null in the array the constructor
        /// created.
        /// </summary>
        public static Texture2D[] objectTexture;
        public static Texture2D[] objectShadowTexture;

        /// <summary>
        /// Animation frames for moving objects: three copies of one bullet texture in pack 3, ten
        /// bug frames in pack 5.
        /// </summary>
        public static Texture2D[] movingObjectTexture;

        public static Texture2D[] snailTexture;
        public static Texture2D[] burnTexture;

        /// <summary>
        /// Created only for pack 4; loaded in the order white, green, yellow, red, and the whole
        /// array is handed to each of the 27 button objects.
        /// </summary>
        public static Texture2D[] uu_buttonTexture;

        public static Texture2D[] diceTexture;
        public static Texture2D[] awardTexture;

        public static Texture2D slimeTexture;

        public static Texture2D movingObjectShadowTexture;

        public static Texture2D matchBoxTexture;
        public static Texture2D matchBoxInsideTexture;
        public static Texture2D matchBoxShadowTexture;
        public static Texture2D matchBoxInsideShadowTexture;
        public static Texture2D matchBoxInsideShadowSmallTexture;

        private Texture2D backgroundTexture;
        private Texture2D foregroundTexture;
        private Texture2D foregroundTexture2;

        private Texture2D instructionTexture;

        private Texture2D counterTopTexture;
        private Texture2D counterGreenTexture;
        private Texture2D counterLightTexture;
        private Texture2D counterTexture;
        private Texture2D lightOnTexture;
        private Texture2D lightOffTexture;

        private Texture2D gaugeTexture;
        private Texture2D gaugeShadowTexture;

        private float gaugeRotation;

        private Texture2D blackBoxTexture;

        public static Texture2D arrowTexture;
        /// <summary>
        /// Hazard sounds for packs 3 and 4; they stay null in other packs, which is why
        /// stopSpecialSounds and Unload test for null first.
        /// </summary>
        public SoundEffectInstance specialSoundInstance;
        public SoundEffectInstance specialSoundInstance2;

        /// <summary>
        /// Shared static generator, replaced on each Activate and used for object rotations, dice
        /// faces, pack 4 button toggles, sound pan, flick heights and screen shake.
        /// </summary>
        public static Random random;

        /// <summary>
        /// 0 means hint mode is off; any other value is the match type being hinted, compared
        /// against the selected match's type in HandleInput and Draw, while initMatch only learns
        /// whether it is non-zero.
        /// </summary>
        public static int showHint = 0;

        public ILevelHandler levelHandler;

        public IAudioPolicy audioPolicy;

        private int songID;

        public Screens.GamePlayScreen.Level level;

        /// <summary>
        /// Drops counted after the bronze quota is met; compared with silverTarget - bronzeTarget
        /// and goldTarget - bronzeTarget to grade the attempt.
        /// </summary>
        private int bonusDrops;
        private MatchBox matchBox;

        public static World world;

        /// <summary>
        /// removedMatches counts matches put in the box, droppedMatches unburned matches that fell
        /// past y 880, burnedMatches finished burn animations; their sum reaching the match count
        /// is what finishes a level.
        /// </summary>
        private int removedMatches;
        private int burnedMatches;
        private int droppedMatches;

        private int numberOfMatches;
        /// <summary>
        /// Starts at level.bronzeTarget and counts down on each drop; it stops at 0, after which
        /// drops go to bonusDrops instead.
        /// </summary>
        private int matchesToDrop;
        private int numberOfFloors;
        private int numberOfObjects;
        private int numberOfMovingObjects;

        private int score;
        /// <summary>
        /// Scroll offset for the counter digits: set to 25 on a drop, then Draw turns it into 5 and
        /// then 0, giving a short roll of the digit strip.
        /// </summary>
        private int scorechanged;

        private Match selectedMatch;
        /// <summary>
        /// Where the held match is drawn; it follows the finger rather than the physics body, and
        /// its rotation is frozen at the moment of selection.
        /// </summary>
        private Vector2 selectedObjectPosition;
        private float selectedObjectRotation;

        /// <summary>
        /// -1 when idle; set to 1 when the box is pressed, after which Update subtracts frame
        /// milliseconds and flicks every remaining match once it goes below zero.
        /// </summary>
        private int prepareFlickedCountdown;
        /// <summary>
        /// Matches flying toward the box: incremented when a flick starts and decremented in
        /// flickMatchAnim_Completed; the level cannot finish while it is non-zero.
        /// </summary>
        private int flickedMatchesCount;

        /// <summary>
        /// Tutorial arrow reveal counter: reset to 66 and reduced by 4 per draw down to 14, sliding
        /// the arrow's source rectangle.
        /// </summary>
        private int arrowAnim;

        public int levelNum, packNum;

        /// <summary>
        /// Between 0 and 1; rises by 1/32 per update while another screen covers this one and falls
        /// by the same step otherwise, and Draw fades to black by up to half of it.
        /// </summary>
        private float pauseAlpha;

        /// <summary>
        /// Divisor on the physics step; only ever set to 1 here, so the world runs at normal speed.
        /// </summary>
        private int slowMotion;

        /// <summary>
        /// Set during pack 3's explosion window in Update and read by Draw to jitter the viewport.
        /// </summary>
        bool shaking = false;

        /// <summary>
        /// elapsedMilliSeconds counts from the start of the attempt and drives the pack 4 gauge;
        /// elapsedSpecialMillis counts since the last pack 3 explosion and is set to -2900 when one
        /// plays. Only active updates add to them.
        /// </summary>
        int elapsedMilliSeconds;
        int elapsedSpecialMillis;

        /// <summary>
        /// Opacity multiplier for the pack 4 foreground flash, pulsing between about 0.44 and 0.96
        /// once the gauge passes 0.3.
        /// </summary>
        private float uu_foreground;

        private Matrix _view;
        private Vector2 _cameraPosition;
        private Vector2 _screenCenter;

        /// <summary>
        /// Recomputed from the counters on every draw by InstructionsDraw, so the value set in
        /// Activate is replaced on the first frame.
        /// </summary>
        private int instructionState;

        private Vector2 instructionCoordinates = Vector2.Zero;
        private Vector2 instructionSize = new Vector2(480, 0);

        private LevelScoreList scoreList;

        /// <summary>
        /// 0 means nothing pending; small values are award codes and values above 10 are play-count
        /// milestones. Update shows it once and clears it.
        /// </summary>
        private int showAward;

        private int pointSoundID;
        private int boxedSoundID;

        /// <summary>
        /// Red-tint pulse for a hinted selected match: falls by 2 per draw from 200 and wraps back
        /// to 200 below 100, a cycle of 50 draws.
        /// </summary>
        private int hintGlow = 200;

        #endregion

        #region Initialization

        /// <summary>
        /// Start or Back on a gamepad, or Escape; the true argument makes it fire only on a fresh
        /// press, so holding the button does not stack pause screens.
        /// </summary>
        private InputAction pauseAction;

        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen(int levelPack, int gameLevel)
        {
            // Long fade in, short fade out; Draw turns TransitionAlpha into the black overlay.
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Without this flag the touch panel reports no flick gestures and HandleInput could
            // never set flicked.
            EnabledGestures |= GestureType.Flick;

            pauseAction = new InputAction(
                new Buttons[] { Buttons.Start, Buttons.Back },
                new Keys[] { Keys.Escape },
                true);

            levelNum = gameLevel;
            packNum = levelPack;

            // Sized for the largest index any pack loads: object types 0 to 10, ten bug frames,
            // six snail frames, 36 burn frames, ten award frames and six dice faces. The fields
            // are static, so a new screen replaces the arrays the previous one filled.
            objectTexture = new Texture2D[11];
            objectShadowTexture = new Texture2D[11];
            movingObjectTexture = new Texture2D[10];
            snailTexture = new Texture2D[6];

            burnTexture = new Texture2D[36];
            awardTexture = new Texture2D[10];
            diceTexture = new Texture2D[6];
        }

        /// <summary>
        /// The full load runs only when the instance was not preserved; a preserved instance keeps
        /// its level, world and textures as they were.
        /// </summary>
        public override void Activate(bool instancePreserved)
        {
            if (!instancePreserved)
            {
                // Reused if it already exists, so a later unpreserved activation loads into the
                // same manager.
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services, "Content");

                // Must be registered as a game service; if it is not, the cast yields null and the
                // first LoadSound throws.
                audioPolicy =
                   (IAudioPolicy)ScreenManager.Game.Services.GetService(
                       typeof(IAudioPolicy));

                pointSoundID = audioPolicy.LoadSound("Matches_plus_one");
                boxedSoundID = audioPolicy.LoadSound("Matches_matchbox");

                // Keeps the phone from idling off during play; Unload turns it back on.
                Guide.IsScreenSaverEnabled = false;

                _view = Matrix.Identity;
                _cameraPosition = Vector2.Zero;
                _screenCenter = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2f, ScreenManager.GraphicsDevice.Viewport.Height / 2f);

                gameFont = content.Load<SpriteFont>(@"pencilfont");

                matchNormalTexture = content.Load<Texture2D>(@"graphics/match_normal");
                matchSelectedTexture = content.Load<Texture2D>(@"graphics/match_selected");
                matchShadowTexture = content.Load<Texture2D>(@"graphics/match_shadow");


                counterTopTexture = content.Load<Texture2D>(@"graphics/reset_button");

                counterGreenTexture = content.Load<Texture2D>(@"graphics/reset_light_green");
                counterLightTexture = content.Load<Texture2D>(@"graphics/reset_light");
                counterTexture = content.Load<Texture2D>(@"graphics/counter_numbers");

                lightOnTexture = content.Load<Texture2D>(@"graphics/green_light_on");
                lightOffTexture = content.Load<Texture2D>(@"graphics/green_light_off");

                matchBoxShadowTexture = content.Load<Texture2D>(@"graphics/matchbox_shadow");
                matchBoxInsideTexture = content.Load<Texture2D>(@"graphics/matchbox_inside");
                matchBoxInsideShadowTexture = content.Load<Texture2D>(@"graphics/matchbox_inside_shadow");
                matchBoxInsideShadowSmallTexture = content.Load<Texture2D>(@"graphics/matchbox_inside_shadow_small");


                // Frame names are padded to two digits after a fixed prefix: i = 7 gives "07" and
                // the asset burn_0007, stored at index 6, so the array runs 0 to 35.
                for (int i = 1; i <= 36; i++)
                {
                    string filename = i.ToString().PadLeft(2, '0');
                    burnTexture[i-1] = content.Load<Texture2D>(@"graphics/burning/burn_00" + filename);
                }
                
                // Same scheme for the ten award frames: i = 3 loads points_frame_003 and i = 10
                // loads points_frame_010.
                for (int i = 1; i <= 10; i++)
                {
                    string filename = i.ToString().PadLeft(2, '0');
                    awardTexture[i-1] = content.Load<Texture2D>(@"graphics/award/points_frame_0" + filename);
                }

                // packNum must be 1 to 6; any other value loads no song, background, floor or box
                // texture.
                switch (packNum)
                {
                    case 1: // Office Supplies
                        songID = audioPolicy.LoadSong("Matches_gameplay_background_office");
                        audioPolicy.PlaySong(songID, true, false);

                        floorTexture = content.Load<Texture2D>(@"graphics/floor");
                        // Read through Global.LoadTextureStream rather than the content manager,
                        // so content.Unload does not free it and Unload disposes it itself.
                        backgroundTexture = Global.LoadTextureStream(ScreenManager.Game.GraphicsDevice, "background_game.jpg");

                        matchBoxTexture = content.Load<Texture2D>(@"graphics/matchbox");

                        objectTexture[0] = content.Load<Texture2D>(@"graphics/eraser");
                        objectShadowTexture[0] = content.Load<Texture2D>(@"graphics/eraser_shadow");
                        objectTexture[1] = content.Load<Texture2D>(@"graphics/pencil");
                        objectShadowTexture[1] = content.Load<Texture2D>(@"graphics/pencil_shadow");
                        objectTexture[2] = content.Load<Texture2D>(@"graphics/pin");

                        // Only pack 1 loads the arrow, and InstructionsDraw draws captions only
                        // for pack 1 levels.
                        arrowTexture = content.Load<Texture2D>(@"graphics/arrow");

                        blackBoxTexture = new Texture2D(ScreenManager.GraphicsDevice, 1, 1);
                        blackBoxTexture.SetData(new[] { Color.Black });
                        break;
                    case 2: // Lazy Labs
                        songID = audioPolicy.LoadSong("Matches_gameplay_background_lab");
                        audioPolicy.PlaySong(songID, true, false);

                        floorTexture = content.Load<Texture2D>(@"graphics/floor_white");
                        backgroundTexture = Global.LoadTextureStream(ScreenManager.Game.GraphicsDevice, "background_game_lazy_lab.jpg");

                        matchBoxTexture = content.Load<Texture2D>(@"graphics/matchbox_lazy_lab");

                        objectTexture[3] = content.Load<Texture2D>(@"graphics/test_tube_red");
                        objectTexture[4] = content.Load<Texture2D>(@"graphics/test_tube_cyan");
                        objectShadowTexture[3] = content.Load<Texture2D>(@"graphics/test_tube_shadow");
                        // Both tube colours share one shadow texture.
                        objectShadowTexture[4] = objectShadowTexture[3];
                        objectTexture[5] = content.Load<Texture2D>(@"graphics/chemical");
                        break;
                    case 3: // Staff Sergeant
                        songID = audioPolicy.LoadSong("Matches_gameplay_background_sergeant");
                        audioPolicy.PlaySong(songID, true, false);

                        floorTexture = content.Load<Texture2D>(@"graphics/floor_fuse");
                        backgroundTexture = Global.LoadTextureStream(ScreenManager.Game.GraphicsDevice, "background_game_staff_sgt.jpg");

                        matchBoxTexture = content.Load<Texture2D>(@"graphics/matchbox_staff_sgt");

                        // All three frames used by pack 3 moving objects load the same texture.
                        movingObjectShadowTexture = content.Load<Texture2D>(@"graphics/pistol_bullet_shadow");
                        movingObjectTexture[0] = content.Load<Texture2D>(@"graphics/pistol_bullet");
                        movingObjectTexture[1] = content.Load<Texture2D>(@"graphics/pistol_bullet");
                        movingObjectTexture[2] = content.Load<Texture2D>(@"graphics/pistol_bullet");

                        objectTexture[2] = content.Load<Texture2D>(@"graphics/5th_army_button");
                        objectShadowTexture[2] = content.Load<Texture2D>(@"graphics/5th_army_button_shadow");

                        int boom = audioPolicy.LoadSound("Matches_explosion");
                        // Created only if none exists, unlike pack 4, which always creates fresh
                        // instances.
                        if (specialSoundInstance == null)
                            specialSoundInstance = audioPolicy.CreateSoundInstance(boom);

                        break;
                    case 4:
                        songID = audioPolicy.LoadSong("Matches_gameplay_background_uranium");
                        audioPolicy.PlaySong(songID, true, false);

                        floorTexture = content.Load<Texture2D>(@"graphics/floor_wire");
                        backgroundTexture = Global.LoadTextureStream(ScreenManager.Game.GraphicsDevice, "background_game_uranium_ut.jpg");

                        matchBoxTexture = content.Load<Texture2D>(@"graphics/matchbox_uranium_ut");
                        numberFont = content.Load<SpriteFont>(@"button");

                        int warning = audioPolicy.LoadSound("Matches_radiation_warning");
                        int emergency = audioPolicy.LoadSound("Matches_radiation_emergency");
                        // Two looping sounds: Update starts the first when the gauge passes 0.3
                        // and switches to the second past 0.6.
                        specialSoundInstance = audioPolicy.CreateSoundInstance(warning);
                        specialSoundInstance2 = audioPolicy.CreateSoundInstance(emergency);
                        specialSoundInstance.IsLooped = true;
                        specialSoundInstance2.IsLooped = true;

                        objectTexture[6] = content.Load<Texture2D>(@"graphics/cigaret_stub");
                        objectShadowTexture[6] = content.Load<Texture2D>(@"graphics/cigaret_stub_shadow");

                        // Order matters: index 0 white, 1 green, 2 yellow, 3 red, as handed to
                        // every button.
                        uu_buttonTexture = new Texture2D[4];
                        uu_buttonTexture[0] = content.Load<Texture2D>(@"graphics/uranium_ut_button_white");
                        uu_buttonTexture[1] = content.Load<Texture2D>(@"graphics/uranium_ut_button_green");
                        uu_buttonTexture[2] = content.Load<Texture2D>(@"graphics/uranium_ut_button_yellow");
                        uu_buttonTexture[3] = content.Load<Texture2D>(@"graphics/uranium_ut_button_red");

                        gaugeTexture = content.Load<Texture2D>(@"graphics/gauge_needle");
                        gaugeShadowTexture = content.Load<Texture2D>(@"graphics/gauge_needle_shadow");

                        // Two full-screen 480 by 800 textures filled in code rather than loaded,
                        // so Unload must dispose them for pack 4.
                        foregroundTexture = new Texture2D(ScreenManager.GraphicsDevice, 480, 800, false, SurfaceFormat.Color);
                        foregroundTexture2 = new Texture2D(ScreenManager.GraphicsDevice, 480, 800, false, SurfaceFormat.Color);

                        Color[] colorData = new Color[480 * 800];
                        Color[] colorData2 = new Color[480 * 800];

                        // Fills both textures from the top; red and red2 fall by one every 800
                        // pixels, which is one and two-thirds rows of the 480-wide texture. The
                        // first texture is grey starting at 80 and the second red starting at 124,
                        // so both are brightest at the top.
                        int red = 81;
                        int red2 = 125;
                        for (int i = 0; i < colorData.Length; i++)
                        {
                            if (i % 800 == 0)
                            {
                                red--;
                                red2--;
                            }
                            colorData[i] = new Color(red, red, red);
                            colorData2[i] = new Color(red2, 0, 0);
                        }
                        foregroundTexture.SetData<Color>(colorData);
                        foregroundTexture2.SetData<Color>(colorData2);

                        break;
                    case 5:
                        songID = audioPolicy.LoadSong("Matches_gameplay_background_forest");
                        audioPolicy.PlaySong(songID, true, false);

                        floorTexture = content.Load<Texture2D>(@"graphics/floor_stick");
                        backgroundTexture = Global.LoadTextureStream(ScreenManager.Game.GraphicsDevice, "background_game_forest.jpg");

                        matchBoxTexture = content.Load<Texture2D>(@"graphics/matchbox_forest");
                        // These come from the content manager, so content.Unload frees them and
                        // Unload does not dispose them.
                        foregroundTexture = content.Load<Texture2D>(@"graphics/leaves_1");
                        foregroundTexture2 = content.Load<Texture2D>(@"graphics/leaves_2");

                        objectTexture[2] = content.Load<Texture2D>(@"graphics/forest_sapling");
                        objectShadowTexture[2] = content.Load<Texture2D>(@"graphics/forest_sapling_shadow");

                        movingObjectShadowTexture = content.Load<Texture2D>(@"graphics/bug/bug_shadow");
                        // Ten bug frames fill every slot of movingObjectTexture; the last two hold
                        // the extra frames named after frame 4.
                        movingObjectTexture[0] = content.Load<Texture2D>(@"graphics/bug/bug_frame_001");
                        movingObjectTexture[1] = content.Load<Texture2D>(@"graphics/bug/bug_frame_002");
                        movingObjectTexture[2] = content.Load<Texture2D>(@"graphics/bug/bug_frame_003");
                        movingObjectTexture[3] = content.Load<Texture2D>(@"graphics/bug/bug_frame_004");
                        movingObjectTexture[4] = content.Load<Texture2D>(@"graphics/bug/bug_frame_005");
                        movingObjectTexture[5] = content.Load<Texture2D>(@"graphics/bug/bug_frame_006");
                        movingObjectTexture[6] = content.Load<Texture2D>(@"graphics/bug/bug_frame_007");
                        movingObjectTexture[7] = content.Load<Texture2D>(@"graphics/bug/bug_frame_008");
                        movingObjectTexture[8] = content.Load<Texture2D>(@"graphics/bug/bug_frame_004_p1");
                        movingObjectTexture[9] = content.Load<Texture2D>(@"graphics/bug/bug_frame_004_p2");

                        snailTexture[0] = content.Load<Texture2D>(@"graphics/snail/snail_frame_001");
                        snailTexture[1] = content.Load<Texture2D>(@"graphics/snail/snail_frame_002");
                        snailTexture[2] = content.Load<Texture2D>(@"graphics/snail/snail_frame_003");
                        snailTexture[3] = content.Load<Texture2D>(@"graphics/snail/snail_frame_004");
                        snailTexture[4] = content.Load<Texture2D>(@"graphics/snail/snail_frame_005");
                        snailTexture[5] = content.Load<Texture2D>(@"graphics/snail/snail_frame_006");
                        slimeTexture = content.Load<Texture2D>(@"graphics/snail/slime_track");
                        break;
                    case 6:
                        songID = audioPolicy.LoadSong("Matches_gameplay_background_royale");
                        audioPolicy.PlaySong(songID, true, false);

                        floorTexture = content.Load<Texture2D>(@"graphics/floor_royal");
                        backgroundTexture = Global.LoadTextureStream(ScreenManager.Game.GraphicsDevice, "background_game_royale.jpg");

                        matchBoxTexture = content.Load<Texture2D>(@"graphics/matchbox_royale");

                        objectTexture[8] = content.Load<Texture2D>(@"graphics/token_blue");
                        objectShadowTexture[8] = content.Load<Texture2D>(@"graphics/token_shadow");
                        objectTexture[9] = content.Load<Texture2D>(@"graphics/token_yellow");
                        objectShadowTexture[9] = content.Load<Texture2D>(@"graphics/token_shadow");

                        diamondTexture = content.Load<Texture2D>(@"graphics/diamond");
                        diamondShadowTexture = content.Load<Texture2D>(@"graphics/diamond_shadow");
                        diamondBlingTexture = content.Load<Texture2D>(@"graphics/diamond_bling");

                        // Dice faces 1 to 6 go to indices 0 to 5.
                        for (int i = 1; i <= 6; i++)
                        {
                            diceTexture[i-1] = content.Load<Texture2D>(@"graphics/dice_" + i);
                        }
                        // Default face for object type 10; initializeLevel replaces this slot with
                        // a random face before each die is initialised.
                        objectTexture[10] = diceTexture[4];
                        objectShadowTexture[10] = content.Load<Texture2D>(@"graphics/dice_shadow");
                        break;
                }

                // Only pack 1, level 1 loads the instruction texture.
                if (levelNum == 1 && packNum == 1)
                {
                    instructionState = 1;
                    instructionTexture = content.Load<Texture2D>(@"graphics/instruction");
                }

                // Create gameplay objects, level generators, components etc.
                random = new Random();

                // Uses as, so a missing service leaves levelHandler null and loadLevel throws.
                levelHandler = ScreenManager.Game.Services.GetService(
                        typeof(ILevelHandler)) as ILevelHandler;

                // The returned level holds the floor, object, moving object, match and diamond
                // lists that initializeLevel puts into the physics world.
                level = levelHandler.loadLevel(packNum, levelNum);

                scoreList = levelHandler.getScoreList();

                // Levels without diamonds may come back with a null list; the foreach loops in
                // Update and Draw need an empty list instead.
                if (level.diamonds == null)
                    level.diamonds = new List<Diamond>();

                initializeLevel();

                // Discards the loading time so the first update does not add it to
                // elapsedMilliSeconds and elapsedSpecialMillis, which drive the pack 3 and pack 4
                // timers.
                ScreenManager.Game.ResetElapsedTime();

            }
            bool value = PhoneApplicationService.Current.State.ContainsKey("PlayerPosition");
        }

        /// <summary>
        /// Read by initializeLevel when matches are built and by HandleInput and Draw when a match
        /// is selected; Reset overwrites it from its own flag.
        /// </summary>
        public void setHint(int hint)
        {
            showHint = hint;
        }

        public override void Deactivate()
        {
            base.Deactivate();
        }

        public override void Unload()
        {
            // Free all objects for the next game!
            // Matches are reused so they don't need freeing.
            for (int i = 0; i < numberOfMovingObjects; i++)
            {
                level.movingObjects[i].FreeObject();
            }

            // Disposed through audioPolicy and nulled, so stopSpecialSounds and the null check in
            // a later pack 3 Activate see no instance.
            if (specialSoundInstance != null)
            {
                audioPolicy.DisposeSoundInstance(specialSoundInstance);
                specialSoundInstance = null;
            }

            if (specialSoundInstance2 != null)
            {
                audioPolicy.DisposeSoundInstance(specialSoundInstance2);
                specialSoundInstance2 = null;
            }

            // Restores the idle timeout turned off in Activate.
            Guide.IsScreenSaverEnabled = true;

            backgroundTexture.Dispose();
            // Only pack 4 builds its foreground textures in code; pack 5's come from content and
            // go with content.Unload.
            if (packNum == 4)
            {
                foregroundTexture.Dispose();
                foregroundTexture2.Dispose();
            }

            content.Unload();
        }

        /// <summary>
        /// Restarts the current attempt in place: clears the box, sets hint mode from the flag,
        /// strips pack 4's generated buttons, removes every match and diamond, then rebuilds
        /// everything through initializeLevel.
        /// </summary>
        public void Reset(bool hint)
        {
            matchBox.EmptyBox();

            if (hint)
                showHint = 1;
            else
                showHint = 0;

            // numberOfObjects still holds the object count from before initializeLevel appended
            // the 27 buttons, so this removes exactly those; without it the next initializeLevel
            // would count them as level objects and append 27 more.
            if (packNum == 4 && level.objects.Count > 26)
            {
                level.objects.RemoveRange(numberOfObjects, 27);
            }

            // Each old match and diamond is removed before initializeLevel re-initialises the same
            // objects in a new world.
            foreach (Match match in level.matches)
                match.Remove();

            foreach (Diamond diamond in level.diamonds)
            {
                diamond.Remove();
            }

            initializeLevel();
        }

        /// <summary>
        /// Builds a fresh physics world and puts every level element into it, resets all
        /// per-attempt counters and the drop quota, and records a play for award milestones.
        /// Activate and Reset both rely on it.
        /// </summary>
        public void initializeLevel()
        {
            // Counts are taken before pack 4 appends its buttons, so numberOfObjects excludes
            // them; Reset and the button lookup in Update both depend on that.
            numberOfMatches = level.matches.Count;
            numberOfFloors = level.floors.Count;
            numberOfObjects = level.objects.Count;
            numberOfMovingObjects = level.movingObjects.Count;
            // The gauge starts at -0.9, the low end of its sweep; only pack 4 moves it, so the >
            // 0.95 fail check in Update never fires in other packs.
            gaugeRotation = -0.9f;
            arrowAnim = 66;
            slowMotion = 1;
            elapsedMilliSeconds = 0;
            uu_foreground = 0;
            counterPosition = -500;
            droppedMatches = 0;
            burnedMatches = 0;
            // -1 means no box-press flick is pending.
            prepareFlickedCountdown = -1;
            flickedMatchesCount = 0;
            

            // Gravity of 20 along +Y, which points down the screen; a new world each attempt
            // leaves every body of the previous one behind with the old world.
            world = new World(Vector2.UnitY * 20);

            matchBoxPosition = new Vector2(420, 70);
            // 340 degrees; the same rotation aims every flick toward the box.
            matchBoxRotation = Global.DegreesToRadians(340);
                matchBox = new MatchBox(matchBoxTexture, matchBoxShadowTexture, matchBoxInsideTexture, matchBoxInsideShadowTexture, matchBoxInsideShadowSmallTexture, matchNormalTexture, matchShadowTexture, world, matchBoxPosition, matchBoxRotation);

            //Initialize Game Objects
            for (int i = 0; i < numberOfFloors; i++)
            {
                level.floors[i].initFloor(world, floorTexture);
            }

            for (int i = 0; i < numberOfObjects; i++)
            {
                // Type 2 objects without a rotation get a random one in packs 3 and 5: Next(0,
                // 314) / 100 gives 0.00 to 3.13 radians.
                if (level.objects[i].type == 2 && level.objects[i].rotation == 0f)
                    if (packNum == 3 || packNum == 5)
                        level.objects[i].rotation = random.Next(0, 314) / 100.0f;

                // Rewriting slot 10 just before each die is initialised lets each die pick up its
                // own random face 1 to 6.
                if (level.objects[i].type == 10)
                {
                    objectTexture[10] = diceTexture[random.Next(0, 6)];
                }
                

                // Each object receives the whole texture arrays and the content manager rather
                // than one texture.
                level.objects[i].initObject(world, objectTexture, objectShadowTexture, content);
            }

            // Pack 4 appends a 9 by 3 grid of 27 buttons after the level's own objects, passing no
            // shadow textures.
            if (packNum == 4)
            {
                for (int i = numberOfObjects; i < 27 + numberOfObjects; i++)
                {
                    level.objects.Add(new StaticObject());
                    level.objects[i].type = 7;
                    level.objects[i].width = 56;
                    level.objects[i].rotation = 0;
                    level.objects[i].bounce = 0.4f;
                    // For button k = i - numberOfObjects: x = 22 + (k % 9) * 56 and y = 675 +
                    // floor(k / 9) * 56, so k = 0 is at (22, 675), k = 8 at (470, 675) and k = 26
                    // at (470, 787).
                    level.objects[i].x = 22 + ((i - numberOfObjects) % 9) * 56;
                    level.objects[i].y = (int)(675 + Math.Floor((i - numberOfObjects) / 9.0f) * 56);
                    level.objects[i].initObject(world, uu_buttonTexture, null, content);
                }
            }

            for (int i = 0; i < numberOfMovingObjects; i++)
            {
                // Each moving object is freed before being initialised in the new world, so Reset
                // can run this loop on objects that were already set up.
                level.movingObjects[i].FreeObject();
                level.movingObjects[i].initObject(ScreenManager.Game, world);
            }

            // Initialize Matches
            for (int i = 0; i < numberOfMatches; i++)
            {
                // burnMatchAnim_Completed is attached to every match, and showHint > 0 tells the
                // match whether hint mode is on.
                level.matches[i].initMatch(ScreenManager.Game, world, packNum, matchNormalTexture, matchSelectedTexture, matchShadowTexture, burnTexture,
                    new EventHandler<EventArgs>(burnMatchAnim_Completed), showHint > 0);
            }

            if (level.diamonds == null)
                level.diamonds = new List<Diamond>();

            // Diamonds are built with the pack 6 textures; in other packs those static fields hold
            // whatever was loaded before, or null.
            foreach (Diamond diamond in level.diamonds)
                diamond.initDiamond(ScreenManager.Game, world, diamondTexture, diamondBlingTexture, diamondShadowTexture);

            //NEW LEVEL
            score = 0;
            scorechanged = 0;
            bonusDrops = 0;

            removedMatches = 0;

            matchBox.EmptyBox();

            // The bronze target is the number of drops needed to pass; a level with bronzeTarget 0
            // starts with the quota already met.
            matchesToDrop = level.bronzeTarget;

            // When addPlayTime returns 100 for this level, award 9 is queued once, with
            // persistencyAward preventing repeats.
            if (levelHandler.addPlayTime(packNum, levelNum) == 100 && !scoreList.persistencyAward)
            {
                scoreList.persistencyAward = true;
                showAward = 9;
            }

            // Total-play milestones 100, 500 and 1000 queue award codes 4, 5 and 6; every later
            // multiple of 1000 queues the count itself, such as 3000, which Update shows as a
            // milestone because it exceeds 10. A milestone overwrites a persistency award set in
            // the same call, and a count of 0 passes the modulo test but sets showAward to 0.
            if (scoreList.totalPlayed == 100)
            {
                showAward = 4;
            }
            else if (scoreList.totalPlayed == 500)
            {
                showAward = 5;
            }
            else if (scoreList.totalPlayed == 1000)
            {
                showAward = 6;
            }
            else if (scoreList.totalPlayed % 1000 == 0)
            {
                showAward = scoreList.totalPlayed;
            }
        }


        #endregion

        #region Handle Input

        /// <summary>
        /// Calls Awake on every match and diamond; HandleInput calls it after each boxing.
        /// </summary>
        public void Awake()
        {
            foreach (Match match in level.matches)
            {
                match.Awake();
            }

            foreach (Diamond diamond in level.diamonds)
            {
                diamond.Awake();
            }
        }

        /// <summary>
        /// Restarts the pack's song and opens LevelClearedScreen with the current score, the same
        /// screen Update opens when no credits are due.
        /// </summary>
        public void creditExit()
        {
            audioPolicy.PlaySong(songID, true, false);
            ScreenManager.AddScreen(new LevelClearedScreen(this, levelNum, packNum, score), ControllingPlayer);
        }

        /// <summary>
        /// Stops each hazard sound only if it exists and is playing; called before every pause,
        /// pass and fail screen.
        /// </summary>
        public void stopSpecialSounds()
        {
            if (specialSoundInstance != null && specialSoundInstance.State == SoundState.Playing)
                specialSoundInstance.Stop();

            if (specialSoundInstance2 != null && specialSoundInstance2.State == SoundState.Playing)
                specialSoundInstance2.Stop();
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Runs one frame: while active it steps the physics world and the pack hazards, grades the
        /// attempt and opens award, pass, fail or credits screens; the box and the matches update
        /// even while inactive, and matches falling off the bottom are counted here.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Passes false for coveredByOtherScreen so the base class keeps this screen
            // transitioned on under the pause screen; the real flag still drives pauseAlpha below.
            base.Update(gameTime, otherScreenHasFocus, false);

            // Shows the award queued by initializeLevel on the first update after it: values above
            // 10 are milestone counts and use popup type 3, the rest use type 1, so 9 gives (9, 1)
            // and 2000 gives (2000, 3).
            if (showAward > 0)
            {
                // You can earn it!
                int awardType = 1;

                // Youve reached a milestone
                if (showAward > 10)
                {
                    awardType = 3;
                }

                ScreenManager.AddScreen(new AwardPopupScreen(showAward, awardType), ControllingPlayer);
                showAward = 0;
            }

            // Gradually fade in or out depending on whether we are covered by the pause screen.
            if (coveredByOtherScreen)
                pauseAlpha = Math.Min(pauseAlpha + 1f / 32, 1);
            else
                pauseAlpha = Math.Max(pauseAlpha - 1f / 32, 0);

            if (IsActive)
            {
                TimeSpan ts = gameTime.ElapsedGameTime;
                // Frame time in seconds, capped at 1/60: a 33 ms frame still steps 0.0167 s, so
                // slow frames slow the game down rather than taking larger physics steps.
                float timeStep = Math.Min((float)ts.TotalMilliseconds * 0.001f, 1.0f / 60.0f);
                world.Step(timeStep / slowMotion);
                elapsedMilliSeconds += gameTime.ElapsedGameTime.Milliseconds;
                elapsedSpecialMillis += gameTime.ElapsedGameTime.Milliseconds;

                // The countdown of 1 set by a box press runs out on the next active update of 2 ms
                // or more; then every match still in play is flicked toward the box together.
                if (prepareFlickedCountdown > 0)
                {
                    prepareFlickedCountdown -= gameTime.ElapsedGameTime.Milliseconds;
                    if (prepareFlickedCountdown < 0)
                    {
                        matchBox.ResetTouchState();
                        foreach (Match match in level.matches)
                        {
                            Texture2D[] burnTexture = null;

                            Vector2 position = match.GetPosition();
                            // A second point 100 to 199 pixels above the match, chosen at random,
                            // passed to Flicked along with its current position.
                            Vector2 position2 = match.GetPosition() + new Vector2(0, -100 - random.Next(0, 100));
                            // Two targets offset from the box position by (0, 130) and (0, 100)
                            // and turned by the box rotation; the end rotation is the box angle
                            // minus pi.
                            Vector2 offsetOpen = matchBoxPosition + Global.RotateVector(new Vector2(0, 130), Vector2.Zero, matchBoxRotation);
                            Vector2 offsetClosed = matchBoxPosition + Global.RotateVector(new Vector2(0, 100), Vector2.Zero, matchBoxRotation);
                            float endRotationFlick = matchBoxRotation - MathHelper.Pi;
                            // Twice the distance to the closed target, in the argument where a
                            // finger flick passes 1000; a match 300 pixels away gets 600.
                            int distance = (int)((position - offsetClosed).Length()) * 2;
                                
                            // Burned matches are only woken, removed ones are skipped, and every
                            // other match starts a flick that is counted in flickedMatchesCount.
                            if (match.IsBurned())
                            {
                                match.Awake();
                            }
                            else if (!match.IsRemoved())
                            {
                                match.Flicked(position, position2, offsetOpen, offsetClosed, 0, distance,
                                match.GetRotation(), endRotationFlick, new EventHandler<EventArgs>(flickMatchAnim_Completed), burnTexture);
                                flickedMatchesCount++;
                            }
                        }

                        foreach (Diamond diamond in level.diamonds)
                            diamond.Awake();
                    }
                }

                // UU specific.
                if (packNum == 4 && random.Next(0, 20) == 0)
                {
                    // On about one active update in 20, pack 4 toggles one of seven chosen buttons
                    // out of the 27; x is numberOfObjects, where the buttons begin.
                    int x = numberOfObjects;
                    int which = random.Next(0, 7);
                    int pos = 0;
                    // The seven fixed indices 0, 5, 7, 12, 19, 23 and 26 are offsets into the
                    // button grid; 12, for example, is row 1, column 3, at (190, 731).
                    switch (which)
                    {
                        case 0:
                            pos = 0;
                            break;
                        case 1:
                            pos = 5;
                            break;
                        case 2:
                            pos = 7;
                            break;
                        case 3:
                            pos = 12;
                            break;
                        case 4:
                            pos = 19;
                            break;
                        case 5:
                            pos = 23;
                            break;
                        case 6:
                            pos = 26;
                            break;
                    }

                    int status = level.objects[pos + x].uu_ChangeState();
                    // A state result of 0 wakes every unremoved match lower than y 500.
                    if (status == 0)
                    {
                        foreach (Match match in level.matches)
                        {
                            if (!match.IsRemoved() && match.GetPosition().Y > 500)
                            {
                                match.Awake();
                            }
                        }
                    }

                }

                // Taken before this frame's drops are counted further down; a level of 10 matches
                // is done when, say, 6 are boxed, 3 dropped and 1 burned.
                bool isLevelDone = (removedMatches + droppedMatches + burnedMatches) >= level.matches.Count;

                // Pack 3 explosion cycle for levels with a timer: once elapsedSpecialMillis passes
                // level.timer and the sound is idle, it plays with pan -1, 0 or 1 and the counter
                // restarts at -2900. The pan shrinks by 1 % per update up to 0 ms, updates between
                // 0 and 600 ms shake the screen and turn moving objects while the sound still
                // plays, and then shaking stops. With a timer of 5000 an explosion comes about
                // every 7.9 seconds.
                if (packNum == 3 && level.timer != 0)
                {
                    if (elapsedSpecialMillis > level.timer && specialSoundInstance.State != SoundState.Playing)
                    {
                        specialSoundInstance.Pan = (float)random.Next(-1, 2);

                        // When the policy reports sound off, the volume is zeroed but the sound
                        // still plays, so the state checks and the shake keep working.
                        if (!audioPolicy.GetSoundState())
                            specialSoundInstance.Volume = 0;

                        specialSoundInstance.Play();

                        elapsedSpecialMillis = -2900;
                    }
                    else if (elapsedSpecialMillis <= 0) // Fade out pan between 3secs and the start.
                    {
                        specialSoundInstance.Pan *= 0.99f;
                    }
                    else if (elapsedSpecialMillis > 0 && elapsedSpecialMillis < 600 && specialSoundInstance.State == SoundState.Playing)
                    {
                        shaking = true;
                        foreach (Screens.GamePlayScreen.MovingObject movingObject in level.movingObjects)
                        {
                            movingObject.randomTurn();
                        }
                    }
                    else
                    {
                        shaking = false;
                    }
                }

                // The pack 4 gauge sweeps from -0.9 to 0.9 as elapsedMilliSeconds reaches
                // level.timer, plus jitter between -10/350 and 9/350. With a timer of 60000 it
                // reads 0 at 30 s, passes 0.3 near 40 s, 0.6 near 50 s and 0.95 near 61.7 s, which
                // fails the level.
                if (packNum == 4 && level.timer > 0)
                {
                    gaugeRotation = ((float)elapsedMilliSeconds / (float)level.timer) * 1.8f - 0.9f;
                    gaugeRotation += (float)random.Next(-10, 10) / 350;

                    // Show some occasional lights
                    if (gaugeRotation > 0.3f && uu_foreground < 0.5f)
                    {
                        if (specialSoundInstance.State == SoundState.Stopped)
                        {
                            if (!audioPolicy.GetSoundState())
                                specialSoundInstance.Volume = 0;

                            specialSoundInstance.Play();
                        }

                        uu_foreground = 0.5f;
                        uu_direction = 1;
                    }

                    // Past 0.6 the warning stops and the emergency loop takes over; Play is called
                    // on every update from then on.
                    if (gaugeRotation > 0.6f)
                    {
                        if (specialSoundInstance.State == SoundState.Playing)
                            specialSoundInstance.Stop();

                        if (!audioPolicy.GetSoundState())
                            specialSoundInstance2.Volume = 0;

                        specialSoundInstance2.Play();
                    }

                    // Pulse: +0.015 per update from 0.5 until above 0.95, then down until it
                    // reaches about 0.44, where the growth test stops it and the 0.3 check resets
                    // it to 0.5, roughly 65 updates per cycle.
                    if (uu_foreground > 0.95f)
                    {
                        uu_direction = -1;
                    }

                    if (uu_foreground > 0.44f)
                        uu_foreground += 0.015f * uu_direction;
                }

                // While active, moving objects update with true; the inactive branch below passes
                // false.
                foreach (Screens.GamePlayScreen.MovingObject movingObject in level.movingObjects)
                {
                    movingObject.Update(true);
                }
                
                // Grades the attempt. With bronzeTarget 4, silverTarget 5 and goldTarget 6, four
                // drops give 1 once at least one match is boxed, a fifth drop gives 2 and a sixth
                // gives 3. With bronzeTarget 0 only grade 1 is possible, and only after a match is
                // boxed.
                if ((bonusDrops >= level.goldTarget - level.bronzeTarget) && level.bronzeTarget != 0 && matchesToDrop == 0)
                    score = 3;
                else if ((bonusDrops >= level.silverTarget - level.bronzeTarget) && level.bronzeTarget != 0 && matchesToDrop == 0)
                    score = 2;
                else if (matchesToDrop == 0 && removedMatches > 0)
                    score = 1;

                // Waits for every flick in flight to land; pack 1 levels 1 and 2 also wait until
                // the box reports Released.
                if (isLevelDone && flickedMatchesCount == 0)
                {
                    if ((packNum != 1 || levelNum != 1) && (packNum != 1 || levelNum != 2) || matchBox.GetTouchState() == TouchLocationState.Released)
                    {
                        matchBox.ResetTouchState();

                        stopSpecialSounds();

                        // An unmet quota is a failure even though every match is gone.
                        if (matchesToDrop > 0)
                        {
                            matchBox.CloseBox(true);
                            ScreenManager.AddScreen(new LevelFailedScreen(this, packNum, levelNum), ControllingPlayer);
                        }
                        else
                        {
                            matchBox.CloseBox(true);

                            // Index into scoreList.scores for this level: pack 6, level 20 gives
                            // 119 and pack 1, level 20 gives 19.
                            int point = ((packNum - 1) * 20) + (levelNum - 1);
                            // Credits follow a final level: in trial mode, level 20 of pack 1 or 6
                            // with 39 levels unlocked and no earlier score, or level 20 of pack 6
                            // with 40 unlocked and grade 3; in the full game the same rules with
                            // packs 5 or 6 and 119 or 120 levels.
                            bool doCreditsScreen = false;

                            // check if unlocking credits
                            if (ScreenManager.trialMode)
                            {
                                if (levelNum == 20)
                                {
                                    if (packNum == 1 || packNum == 6)
                                    {
                                        if (scoreList.unlockedLevels == 39 && scoreList.scores[point].score == 0)
                                        {
                                            doCreditsScreen = true;
                                        }
                                    }
                                }

                                if (levelNum == 20 && packNum == 6 && scoreList.unlockedLevels == 40 && score == 3)
                                {
                                    doCreditsScreen = true;
                                }
                            }
                            else
                            {
                                if (levelNum == 20)
                                {
                                    if (packNum == 5 || packNum == 6)
                                    {
                                        if (scoreList.unlockedLevels == 119 && scoreList.scores[point].score == 0)
                                        {
                                            doCreditsScreen = true;
                                        }
                                    }
                                }

                                if (levelNum == 20 && packNum == 6 && scoreList.unlockedLevels == 120 && score == 3)
                                {
                                    doCreditsScreen = true;
                                }
                            }

                            if (doCreditsScreen)
                            {
                                ScreenManager.AddScreen(new CreditsScreen(ScreenManager.Game, this), ControllingPlayer);
                            }
                            else
                            {
                                ScreenManager.AddScreen(new LevelClearedScreen(this, levelNum, packNum, score), ControllingPlayer);
                            }
                        }

                        // Hint mode ends once the attempt is resolved.
                        showHint = 0;
                    }
                }

                // Only pack 4's gauge can pass 0.95.
                if (gaugeRotation > 0.95f)
                {
                    stopSpecialSounds();

                    selectedMatch = null;
                    showHint = 0;

                    ScreenManager.AddScreen(new LevelFailedScreen(this, packNum, levelNum), ControllingPlayer);
                }

                // Update Diamond
                foreach (Diamond diamond in level.diamonds)
                {
                    diamond.Update(gameTime);
                    // A diamond past y 880 has fallen out and fails the level, except that at 99
                    // earlier drops the award popup shows instead and the diamond stays; on the
                    // next active update the count is 100 and the level fails then.
                    if (diamond.GetPosition().Y > 880)
                    {
                        if (scoreList.diamondsDropped == 99)
                        {
                            ScreenManager.AddScreen(new AwardPopupScreen(8, 1), ControllingPlayer);
                        }
                        else
                        {
                            diamond.Remove();
                            matchBox.CloseBox(true);
                            selectedMatch = null;
                            showHint = 0;

                            ScreenManager.AddScreen(new LevelFailedScreen(this, packNum, levelNum), ControllingPlayer);
                        }
                        // Counted in both branches.
                        scoreList.diamondsDropped += 1;
                    }
                }
            }
            else
            {
                foreach (Screens.GamePlayScreen.MovingObject movingObject in level.movingObjects)
                {
                    // While inactive, moving objects still update with false and the shake is
                    // switched off.
                    movingObject.Update(false);
                }
                shaking = false;
            }

            // The box and the matches update whether or not the screen is active.
            matchBox.Update(gameTime);

            // Update Matches. Check if it has gone through the trap door.
            foreach (Match match in level.matches)
            {
                match.Update(gameTime);
                // A match past y 880 that is not removed plays the point sound panned by its x: (x
                // - 240) / 240 clamped to ±0.3, so x = 264 pans 0.1 and x = 400 pans 0.3.
                if (match.GetPosition().Y > 880 && !match.IsRemoved())
                {
                    float pan = MathHelper.Clamp((match.GetPosition().X - 240) / (240), -0.3f, 0.3f);
                    audioPolicy.PlaySound(pointSoundID, 0.8f, pan, false, true);

                    if (selectedMatch == match)
                    {// Stop crapping out when a match is falling but the level is not done.
                        // Clearing the selection means a later release or flick cannot also box a
                        // match that has already fallen.
                        selectedMatch = null;
                    }

                    // Burned matches play the sound but are not counted here;
                    // burnMatchAnim_Completed counts them.
                    if (!match.IsBurned())
                    {
                        scorechanged = 25;
                        droppedMatches++;
                        match.Dropped();

                        // Order matters: bonusDrops is tested before the quota falls, so the drop
                        // that brings matchesToDrop to 0 is not a bonus.
                        if (matchesToDrop <= 0)
                            bonusDrops++;
                        if (matchesToDrop > 0)
                            matchesToDrop--;

                        scoreList.matchesDropped += 1;

                        // Determine which Award to show :)
                        {
                            // Lifetime drop awards: exactly 500, 1000 and 5000 give codes 1, 2 and
                            // 3; every later multiple of 5000 shows the count itself with type 2,
                            // for example 10000.
                            if (scoreList.matchesDropped == 500)
                            {
                                ScreenManager.AddScreen(new AwardPopupScreen(1, 1), ControllingPlayer);
                            }
                            else if (scoreList.matchesDropped == 1000)
                            {
                                ScreenManager.AddScreen(new AwardPopupScreen(2, 1), ControllingPlayer);
                            }
                            else if (scoreList.matchesDropped == 5000)
                            {
                                ScreenManager.AddScreen(new AwardPopupScreen(3, 1), ControllingPlayer);
                            }
                            else if (scoreList.matchesDropped % 5000 == 0)
                            {
                                ScreenManager.AddScreen(new AwardPopupScreen(scoreList.matchesDropped, 2), ControllingPlayer);
                            }
                        }

                    }
                }
            }

        }
        #endregion

        #region Animation
        /// <summary>
        /// Burn animation callback attached in initializeLevel: counts the burned match toward
        /// finishing the level and shows award 7 at exactly 100 lifetime burns.
        /// </summary>
        private void burnMatchAnim_Completed(object sender, EventArgs e)
        {
            burnedMatches++;

            scoreList.matchesBurned += 1;
            if (scoreList.matchesBurned == 100)
            {
                ScreenManager.AddScreen(new AwardPopupScreen(7, 1), ControllingPlayer);
            }
        }

        private void dropMatchAnim_Completed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Flick landing callback: the counter changes here are what let Update finish the level
        /// once every flight has landed.
        /// </summary>
        private void flickMatchAnim_Completed(object sender, EventArgs e)
        {
            // Match has made it into Box! YAY!
            matchBox.AddMatch(random);
            audioPolicy.PlaySound(boxedSoundID, 1, 0, false, true);
            flickedMatchesCount--;
            removedMatches++;
        }
        #endregion

        #region Handle Input

        /// <summary>
        /// Pauses on Back, Start, Escape or a lost gamepad; otherwise reads the latest flick and
        /// the first touch point, offers the touch to the box, and then boxes the held match, arms
        /// or cancels the box-press auto-flick, selects the nearest match, drags it or lets it go.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            PlayerIndex playerIndex = (PlayerIndex)ControllingPlayer;

            var keyboardState = input.CurrentKeyboardStates[(int)playerIndex];
            var gamePadState = input.CurrentGamePadStates[(int)playerIndex];

            // True while a pad that was connected earlier is now missing, which pauses the game.
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[(int)playerIndex];

            PlayerIndex player;
            bool flicked = false;
            Vector2 vector = Vector2.Zero;

            // Pausing stops hazard sounds, and no touch or gesture is handled in that frame.
            if (pauseAction.Evaluate(input, ControllingPlayer, out player) || gamePadDisconnected)
            {
                stopSpecialSounds();
                ScreenManager.AddScreen(new PhonePauseScreen(this, packNum, levelNum), ControllingPlayer);
            }
            else
            {
                // Only flicks faster than 1000 pixels per second count; if several arrive in one
                // frame the last one supplies the direction.
                foreach (GestureSample sample in input.Gestures)
                {
                    if (sample.GestureType == GestureType.Flick)
                    {
                        vector = sample.Delta;
                        if (vector.Length() > 1000)
                            flicked = true;
                    }
                }

                if (input.TouchState.Count > 0)
                {
                    // Only the first touch point is used; other fingers are ignored.
                    TouchLocationState touchState = input.TouchState[0].State;
                    Vector2 position = input.TouchState[0].Position;

                    Global.Vector2ToPoint(position);

                    // Every touch goes to the box first; the state it returns decides boxing and
                    // box-press handling below.
                    TouchLocationState boxState = matchBox.TouchEvent(position, touchState);

                    if (selectedMatch != null)
                    {
                        // A held match is boxed either by a fast flick anywhere or when the box
                        // reports Released.
                        if (boxState == TouchLocationState.Released || flicked) // Drag box
                        {
                            if (flicked)
                            {
                                Texture2D[] burnTexture = null;

                                Vector2 positionFlick = position;
                                // Flick target: the hold point plus a tenth of the flick velocity,
                                // so a (0, -1500) flick aims 150 pixels above it; the fixed 1000
                                // below stands where the auto-flick passes twice the distance.
                                Vector2 position2 = selectedObjectPosition + vector / 10;
                                Vector2 offsetOpen = matchBoxPosition + Global.RotateVector(new Vector2(0, 130), Vector2.Zero, matchBoxRotation);
                                Vector2 offsetClosed = matchBoxPosition + Global.RotateVector(new Vector2(0, 100), Vector2.Zero, matchBoxRotation);
                                float endRotationFlick = matchBoxRotation - MathHelper.Pi;

                                selectedMatch.Flicked(positionFlick, position2, offsetOpen, offsetClosed, 0,
                                    1000, selectedObjectRotation, endRotationFlick,
                                    new EventHandler<EventArgs>(flickMatchAnim_Completed), burnTexture);

                                flickedMatchesCount++;
                            }
                            else
                            {
                                // Boxed at once without animation, so removedMatches rises here
                                // rather than in the flick callback.
                                selectedMatch.Remove();
                                matchBox.AddMatch(random);
                                audioPolicy.PlaySound(boxedSoundID, 1, 0, false, true);
                                removedMatches++;
                            }

                            // Stop the hinting if done correctly
                            if (showHint > 0 && selectedMatch.type != showHint)
                                showHint = 0;
                            else if (showHint > 0 && selectedMatch.type == showHint) // prepare to stop hint
                                showHint++;

                            // After the hint update above (a wrong type turns it off, the right
                            // type moves it on to the next type number), the selection clears and
                            // every match and diamond is woken.
                            selectedMatch = null;
                            Awake(); // Awake all restful diamonds? :)
                            matchBox.ResetTouchState();
                        }
                    }
                    else if (boxState == TouchLocationState.Pressed)
                    {
                        // Pressing the box with nothing held opens it, readies every match for
                        // flicking and arms the countdown Update uses to flick them all.
                        matchBox.OpenBox(true);
                        foreach (Match match in level.matches)
                            match.PrepareFlicked(true);
                        // Set Timer to flick
                        prepareFlickedCountdown = 1;
                    }
                    else if (boxState == TouchLocationState.Released)
                    {
                        // Releasing before the countdown fires cancels it; the box closes only if
                        // nothing has been boxed or is in flight.
                        foreach (Match match in level.matches)
                            match.PrepareFlicked(false);

                        prepareFlickedCountdown = -1;
                        if (removedMatches == 0 && flickedMatchesCount == 0)
                            matchBox.CloseBox(true);
                    }


                    // Selection on touch down: the closest unremoved match strictly within 54
                    // pixels wins, so a touch 60 pixels from every match selects nothing.
                    if (touchState == TouchLocationState.Pressed)
                    {
                        if (selectedMatch == null)
                        {
                            // touch down - select a object
                            float smallestDistance = 54;
                            foreach (Match match in level.matches)
                            {
                                if (!match.IsRemoved())
                                {
                                    float distance = Vector2.Distance(position, match.GetPosition());

                                    if (distance < smallestDistance)
                                    {
                                        smallestDistance = distance;
                                        selectedMatch = match;
                                    }
                                }
                            }

                            if (selectedMatch != null)
                            {
                                // select object closest to touched point
                                selectedMatch.Select(true);
                                selectedObjectPosition = position;
                                selectedObjectRotation = selectedMatch.GetRotation();
                                // The box opens on the first selection of an attempt and stays
                                // open once something has been boxed.
                                if (removedMatches == 0)
                                    matchBox.OpenBox(true);

                                // Reset the touch state so we don't open the box when you just selected a match.
                                matchBox.ResetTouchState();

                                return;
                            }
                        }
                    }
                    else if (touchState == TouchLocationState.Released)
                    {
                        // end of touch - unselect a object
                        if (selectedMatch != null)
                        {
                            // Letting go without boxing resets the tutorial arrow and closes the
                            // box if nothing has been boxed or is in flight yet.
                            arrowAnim = 66;
                            selectedMatch.Select(false);
                            if (removedMatches == 0 && flickedMatchesCount == 0)
                                matchBox.CloseBox(true);
                        }
                        selectedMatch = null;
                        return;
                    }
                    else if (touchState == TouchLocationState.Moved)
                    {
                        // Dragging only moves the drawn position; the physics body is not touched
                        // here.
                        if (selectedMatch != null)
                            selectedObjectPosition = position;
                    }
                }
            }
        }
        #endregion
        #region Draw

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Kept unchanged so the shake offset applied below can be undone after the batch ends.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Shake: the viewport moves right 0 to 7 and down 0 to 15 pixels and shrinks by the
            // same amounts, chosen anew on each draw.
            if (shaking == true)
            {
                int screenOffsetX = random.Next(0, 8);
                int screenOffsetY = random.Next(0, 16);
                Viewport newViewport = viewport;
                newViewport.X += screenOffsetX;
                newViewport.Width -= screenOffsetX;
                newViewport.Y += screenOffsetY;
                newViewport.Height -= screenOffsetY;
                ScreenManager.GraphicsDevice.Viewport = newViewport;
            }

            // BackToFront sorting makes layer depth decide overlap: 1 is the back, so the
            // background at 1 and instruction text at 0.99 lie under almost everything, while pack
            // 4's foreground at 0.05 covers every sprite drawn with a higher depth.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            // This draws the games Background
            spriteBatch.Draw(backgroundTexture, fullscreen, backgroundTexture.Bounds, Color.White,
                0, Vector2.Zero, SpriteEffects.None, 1f);

            // Draw the Gauge.
            if (packNum == 4)
            {
                // The needle pivots at texture point (1, 90) placed at (63, 190); its shadow is
                // offset by (-5, 2) and sits just behind it.
                spriteBatch.Draw(gaugeShadowTexture, new Vector2(63, 190) + new Vector2(-5, 2), gaugeTexture.Bounds, Color.White,
                        gaugeRotation, new Vector2(1, 90), 1, SpriteEffects.None, 0.95f);
                spriteBatch.Draw(gaugeTexture, new Vector2(63, 190), gaugeTexture.Bounds, Color.White,
                        gaugeRotation, new Vector2(1, 90), 1, SpriteEffects.None, 0.94f);
                // Foreground by gauge reading: below 0.6 the grey texture tinted 170 and scaled by
                // uu_foreground, below 0.89 the red texture scaled by uu_foreground, beyond that
                // both at full strength.
                if (gaugeRotation < 0.6f)
                {
                    spriteBatch.Draw(foregroundTexture, Vector2.Zero, foregroundTexture.Bounds, new Color(170, 170, 170) * uu_foreground,
                        0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                }
                else if (gaugeRotation < 0.89f)
                {
                    spriteBatch.Draw(foregroundTexture2, Vector2.Zero, foregroundTexture.Bounds, new Color(255, 255, 255) * uu_foreground,
                        0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                }
                else
                {
                    spriteBatch.Draw(foregroundTexture, Vector2.Zero, foregroundTexture.Bounds, new Color(255, 255, 255),
                        0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                    spriteBatch.Draw(foregroundTexture2, Vector2.Zero, foregroundTexture.Bounds, new Color(255, 255, 255),
                        0, Vector2.Zero, 1, SpriteEffects.None, 0.05f);
                }
            }

            // Draw Floor
            foreach (Floor floor in level.floors)
            {
                floor.Draw(spriteBatch);
            }

            // Draw Static Objects
            foreach (var obj in level.objects)
            {
                obj.Draw(spriteBatch);
            }

            // Draw Moving Objects
            foreach (MovingObject movingObject in level.movingObjects)
            {
                movingObject.Draw(spriteBatch, IsActive);
            }

            // We are in the range where we keep falling
            if (droppedMatches > 0 && counterPosition < 0)
                counterPosition += 25;

            // Counter digits come from one strip with digits 30 pixels apart and 0 at y 302; the
            // source y is 302 - 30 * digit - scorechanged. With matchesToDrop just changed to 6
            // and scorechanged 25, the ones digit reads from 97, then 117, then 122 over three
            // draws.
            int digitStep = 0;
            // When the ones digit becomes 9 the tens digit has just dropped, so it rolls too: for
            // 9 the tens reads from 277, then 297, then 302.
            if (matchesToDrop % 10 == 9 && scorechanged > 0) digitStep = 1;

            Rectangle numberQuota1 = new Rectangle(0, 302 - (30 * (matchesToDrop / 10) + digitStep * scorechanged), 33, 33);
            Rectangle numberQuota2 = new Rectangle(0, 302 - (30 * (matchesToDrop % 10) + scorechanged), 33, 33);

            // Once bonus drops begin, the tens digit shows the strip entry at 332 and the ones
            // digit counts bonusDrops, rolling the other way: one bonus drop reads 297, then 277,
            // then 272, with the tens at 322 during that first roll.
            if (bonusDrops > 0)
            {
                numberQuota1 = new Rectangle(0, 332, 33, 33);
            }
            if (bonusDrops > 0)
            {
                numberQuota2 = new Rectangle(0, 302 - (30 * bonusDrops - scorechanged), 33, 33);
            }

            if (bonusDrops == 1 && scorechanged != 0)
            {
                numberQuota1 = new Rectangle(0, 322, 33, 33);
            }

            // Checking 5 before 25 gives the 25, 5, 0 sequence over successive draws; the reverse
            // order would turn 25 into 0 in a single draw.
            if (scorechanged == 5)
                scorechanged = 0;
            if (scorechanged == 25)
                scorechanged = 5;

            Texture2D mTexture;

            // Green lamp once a grade has been earned and at least one match has dropped.
            if (score > 0 && droppedMatches > 0)
                mTexture = counterGreenTexture;
            else
                mTexture = counterLightTexture;

            // Draw Info Counter
                spriteBatch.Draw(mTexture, new Vector2(172, 718), mTexture.Bounds, 
                    Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.4f);

            // Draw Number Count
            spriteBatch.Draw(counterTexture, new Vector2(85, 726), numberQuota1, Color.White,
                0, Vector2.Zero, 1, SpriteEffects.None, 0.4f);
            spriteBatch.Draw(counterTexture, new Vector2(123, 726), numberQuota2, Color.White,
                0, Vector2.Zero, 1, SpriteEffects.None, 0.4f);

            // Draw top info counter
            spriteBatch.Draw(counterTopTexture, new Vector2(0, 696), counterTopTexture.Bounds, Color.White,
                0, Vector2.Zero, 1, SpriteEffects.None, 0.3f);

            // Draw Matches, not dropped, in the box
            matchBox.Draw(spriteBatch);

            // Draw the selected match above it all.
            if (selectedMatch != null)
            {
                // Hinted selections pulse red: glow falls by 2 per draw from 200 and wraps below
                // 100, so the green and blue channels run from about 200 to 100.
                int glow = 255;
                if (showHint > 0 && selectedMatch.type == showHint)
                {
                    hintGlow -= 2;
                    if (hintGlow < 100)
                        hintGlow = 200;
                    glow = hintGlow;                
                }

                // It doesnt have its own shadow so use that of a normal match instead
                spriteBatch.Draw(matchShadowTexture, selectedObjectPosition + new Vector2(-5, 8),
                    null, Color.White, selectedObjectRotation, Global.GetTextureCentroid(matchShadowTexture), 1, SpriteEffects.None, 0.31f);
                // Drawn just in front of its shadow, at depths 0.30 and 0.31.
                spriteBatch.Draw(matchNormalTexture, selectedObjectPosition, null, new Color(255, glow, glow), 
                    selectedObjectRotation, Global.GetTextureCentroid(matchNormalTexture), 1, SpriteEffects.None, 0.30f);
            }


            // Called every frame; outside pack 1 levels 1 and 2 every caption alpha stays at 0, so
            // nothing is drawn.
            InstructionsDraw(spriteBatch);

            // Pack 5's leaves sit at depth 0.3, above most of the scene.
            if (packNum == 5)
            {
                spriteBatch.Draw(foregroundTexture, new Vector2(0, 0), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.3f);
                spriteBatch.Draw(foregroundTexture2, new Vector2(282, 684), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.3f);
            }

            // Draw Matches
            foreach (Match match in level.matches)
            {
                match.Draw(spriteBatch);
            }

            // Draw Diamonds
            foreach (Diamond diamond in level.diamonds)
            {
                diamond.Draw(spriteBatch);
            }
            
            spriteBatch.End();

            // If the game is transitioning on or off, fade it out to black.
            ScreenManager.GraphicsDevice.Viewport = viewport;
            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                // Fully on and fully paused gives Lerp(0, 1, 0.5) = 0.5, a half-dark overlay;
                // during a transition the fade follows TransitionAlpha.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);
                ScreenManager.FadeBackBufferToBlack(alpha);
            }
        }

        /// <summary>
        /// Chooses one tutorial caption for pack 1 levels 1 and 2 from the counters, fades it in
        /// and the others out, and draws every caption whose alpha is above 0 with its arrows.
        /// </summary>
        private void InstructionsDraw(SpriteBatch spriteBatch)
        {
            instructionState = 0;

            // Level 1 states: 1 before anything is boxed with nothing held, 2 while a match is
            // held, 3 while fewer than five matches are accounted for, then 4 if more than one was
            // boxed or 5 if exactly one was boxed and four dropped.
            if (packNum == 1 && levelNum == 1)
            {
                if (removedMatches == 0 && flickedMatchesCount == 0)
                {
                    if (selectedMatch == null)
                        instructionState = 1;
                    else
                        instructionState = 2;
                }
                else if ((removedMatches + flickedMatchesCount) > 0 && (droppedMatches + removedMatches + flickedMatchesCount) < 5)
                    instructionState = 3;
                else if (removedMatches > 1 && droppedMatches + removedMatches == 5)
                    instructionState = 4;
                else if (removedMatches == 1 && droppedMatches == 4)
                    instructionState = 5;
            }
            else if (packNum == 1 && levelNum == 2)
            {
                // Level 2 states by boxed and dropped counts: 6 at the start, 7 to 10 for 2/1,
                // 3/1, 1/2 and 2/2, and 11 once four are boxed.
                if (removedMatches == 0 && selectedMatch == null && flickedMatchesCount == 0)
                    instructionState = 6;
                else if (removedMatches == 2 && droppedMatches == 1)
                    instructionState = 7;
                else if (removedMatches == 3 && droppedMatches == 1)
                    instructionState = 8;
                else if (removedMatches == 1 && droppedMatches == 2)
                    instructionState = 9;
                else if (removedMatches == 2 && droppedMatches == 2)
                    instructionState = 10;
                else if (removedMatches == 4)
                    instructionState = 11;
            }

            // State n drives instructionAlpha[n - 1]; each draw moves every alpha 0.05 toward 0.8
            // or 0, so a caption fades in over 16 draws.
            for (int i = 0; i < 11; i++)
            {
                instructionAlpha[i] += (instructionState == (i + 1)) ? 0.05f : -0.05f;
                instructionAlpha[i] = MathHelper.Clamp(instructionAlpha[i], 0, 0.8f);

            }

            Vector2 pos = Vector2.Zero;

            if (instructionAlpha[0] > 0)
            {
                float alpha = instructionAlpha[0];
                pos = Global.GetStringDrawPosition(Localization.String_Help_Collect4Points, gameFont);
                spriteBatch.DrawString(gameFont, Localization.String_Help_Collect4Points, new Vector2(200, 520) + pos, new Color(60, 60, 60) * alpha,
                    0, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                // The arrow's length grows with the y of the caption's draw offset.
                spriteBatch.Draw(arrowTexture, new Vector2(130, 700), new Rectangle(0, 500, 20, 180 + (int)pos.Y), Color.White * alpha,
                    3.3f, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                pos = Global.GetStringDrawPosition(Localization.String_Help_PointForMatch, gameFont);
                spriteBatch.DrawString(gameFont, Localization.String_Help_PointForMatch, new Vector2(320, 640) + pos, new Color(60, 60, 60) * alpha,
                    0, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                spriteBatch.Draw(arrowTexture, new Vector2(330, 790), new Rectangle(0, 500, 20, 150 + (int)pos.Y), Color.White * alpha,
                    3.14f, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

            }

            if (instructionAlpha[1] > 0)
            {
                float alpha = instructionAlpha[1];
                pos = Global.GetStringDrawPosition(Localization.String_Help_RemoveMatch, gameFont);
                spriteBatch.DrawString(gameFont, Localization.String_Help_RemoveMatch, new Vector2(180, 100) + pos, new Color(60, 60, 60) * alpha,
                    0, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                // arrowAnim moves the top of the source rectangle: 66 gives y 236, and the final
                // 14 gives 444.
                if (arrowAnim > 15)
                    arrowAnim -= 4;

                // Arrow from (400, 115) to the held match: the rotation is its angle plus pi/2 and
                // the length is the distance. A match at (400, 415) gives angle -pi/2, rotation 0
                // and a 300-pixel arrow drawn straight down to it.
                Vector2 posdiff = new Vector2(400 - selectedObjectPosition.X, 115 - selectedObjectPosition.Y);
                float rotation = (float)Math.Atan2(posdiff.Y, posdiff.X) + MathHelper.PiOver2;

                Rectangle arrowRectangle = new Rectangle(0, 500 - (arrowAnim * 4), 20, (int)posdiff.Length());
                spriteBatch.Draw(arrowTexture, new Vector2(400, 115), arrowRectangle, Color.White * alpha,
                    rotation, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

            }

            if (instructionAlpha[2] > 0)
            {
                float alpha = instructionAlpha[2];
                pos = Global.GetStringDrawPosition(Localization.String_Help_FallingFalling, gameFont);
                spriteBatch.DrawString(gameFont, Localization.String_Help_FallingFalling, new Vector2(240, 525) + pos, new Color(60, 60, 60) * alpha,
                    0, Vector2.Zero, 1, SpriteEffects.None, 0.99f);
            }

            if (instructionAlpha[3] > 0)
            {
                float alpha = instructionAlpha[3];
                pos = Global.GetStringDrawPosition(Localization.String_Help_TapRetry, gameFont);
                spriteBatch.DrawString(gameFont, Localization.String_Help_TapRetry, new Vector2(230, 315) + pos, new Color(60, 60, 60) * alpha,
                    0, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                spriteBatch.Draw(arrowTexture, new Vector2(360, 100), new Rectangle(0, 500, 20, 220 + (int)pos.Y), Color.White * alpha,
                    0.5f, Vector2.Zero, 1, SpriteEffects.None, 0.99f);


                // Singular word when removedMatches is 2; the number shown is removedMatches - 1,
                // so 3 boxed matches shows 2 with the plural word.
                string point = (removedMatches == 2) ? Localization.String_Help_Point : Localization.String_Help_Points;

                string str = String.Format(Localization.String_Help_YouNeedMorePoints, removedMatches - 1, point);
                pos = Global.GetStringDrawPosition(str, gameFont);
                spriteBatch.DrawString(gameFont, str, new Vector2(240, 545) + pos, new Color(60, 60, 60) * alpha,
                    0, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                spriteBatch.Draw(arrowTexture, new Vector2(150, 700), new Rectangle(0, 500, 20, 150 + (int)pos.Y), Color.White * alpha,
                    3.5f, Vector2.Zero, 1, SpriteEffects.None, 0.99f);
            }
            
            
            if (instructionAlpha[4] > 0)
            {
                float alpha = instructionAlpha[4];
                pos = Global.GetStringDrawPosition(Localization.String_Help_TapProceedSeeScore, gameFont);
                spriteBatch.DrawString(gameFont, Localization.String_Help_TapProceedSeeScore, new Vector2(250, 315) + pos, new Color(60, 60, 60) * alpha,
                    0, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                spriteBatch.Draw(arrowTexture, new Vector2(360, 100), new Rectangle(0, 500, 20, 220 + (int)pos.Y), Color.White * alpha,
                    0.5f, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                pos = Global.GetStringDrawPosition(Localization.String_Help_GreatAllPoints, gameFont);
                spriteBatch.DrawString(gameFont, Localization.String_Help_GreatAllPoints, new Vector2(245, 555) + pos, new Color(60, 60, 60) * alpha,
                    0, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                spriteBatch.Draw(arrowTexture, new Vector2(150, 700), new Rectangle(0, 500, 20, 150 + (int)pos.Y), Color.White * alpha,
                    3.5f, Vector2.Zero, 1, SpriteEffects.None, 0.99f);
            }

            if (instructionAlpha[5] > 0)
            {
                float alpha = instructionAlpha[5];
                pos = Global.GetStringDrawPosition(Localization.String_Help_Need1PointGetExtra, gameFont);
                spriteBatch.DrawString(gameFont, Localization.String_Help_Need1PointGetExtra, new Vector2(230, 595) + pos, new Color(60, 60, 60) * alpha,
                    0, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                spriteBatch.Draw(arrowTexture, new Vector2(150, 700), new Rectangle(0, 500, 20, 120 + (int)pos.Y), Color.White * alpha,
                    3.5f, Vector2.Zero, 1, SpriteEffects.None, 0.99f);
            }

            if (instructionAlpha[6] > 0)
            {
                float alpha = instructionAlpha[6];
                pos = Global.GetStringDrawPosition(Localization.String_Help_LastRemainingMatchTapProceed, gameFont);
                spriteBatch.DrawString(gameFont, Localization.String_Help_LastRemainingMatchTapProceed, new Vector2(215, 245) + pos, new Color(60, 60, 60) * alpha,
                    0, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                spriteBatch.Draw(arrowTexture, new Vector2(360, 100), new Rectangle(0, 500, 20, 165 + (int)pos.Y), Color.White * alpha,
                    1, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                pos = Global.GetStringDrawPosition(Localization.String_Help_WellDoneNoExtraPoint, gameFont);
                spriteBatch.DrawString(gameFont, Localization.String_Help_WellDoneNoExtraPoint, new Vector2(240, 595) + pos, new Color(60, 60, 60) * alpha,
                    0, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                spriteBatch.Draw(arrowTexture, new Vector2(150, 700), new Rectangle(0, 500, 20, 120 + (int)pos.Y), Color.White * alpha,
                    3.5f, Vector2.Zero, 1, SpriteEffects.None, 0.99f);
            }

            if (instructionAlpha[7] > 0)
            {
                float alpha = instructionAlpha[7];
                pos = Global.GetStringDrawPosition(Localization.String_Help_TapProceedRetry, gameFont);
                spriteBatch.DrawString(gameFont, Localization.String_Help_TapProceedRetry, new Vector2(215, 225) + pos, new Color(60, 60, 60) * alpha,
                    0, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                spriteBatch.Draw(arrowTexture, new Vector2(360, 100), new Rectangle(0, 500, 20, 165 + (int)pos.Y), Color.White * alpha,
                    1, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                pos = Global.GetStringDrawPosition(Localization.String_Help_WellDoneNoExtraPoint, gameFont);
                spriteBatch.DrawString(gameFont, Localization.String_Help_WellDoneNoExtraPoint, new Vector2(240, 595) + pos, new Color(60, 60, 60) * alpha,
                    0, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                spriteBatch.Draw(arrowTexture, new Vector2(150, 700), new Rectangle(0, 500, 20, 120 + (int)pos.Y), Color.White * alpha,
                    3.5f, Vector2.Zero, 1, SpriteEffects.None, 0.99f);
            }

            if (instructionAlpha[8] > 0)
            {
                float alpha = instructionAlpha[8];
                pos = Global.GetStringDrawPosition(Localization.String_Help_LastRemainingMatchTapProceed, gameFont);
                spriteBatch.DrawString(gameFont, Localization.String_Help_LastRemainingMatchTapProceed, new Vector2(215, 245) + pos, new Color(60, 60, 60) * alpha,
                    0, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                spriteBatch.Draw(arrowTexture, new Vector2(360, 100), new Rectangle(0, 500, 20, 145 + (int)pos.Y), Color.White * alpha,
                    1, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                pos = Global.GetStringDrawPosition(Localization.String_Help_ExcellentExtraPoint, gameFont);
                spriteBatch.DrawString(gameFont, Localization.String_Help_ExcellentExtraPoint, new Vector2(235, 580) + pos, new Color(60, 60, 60) * alpha,
                    0, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                spriteBatch.Draw(arrowTexture, new Vector2(150, 700), new Rectangle(0, 500, 20, 105 + (int)pos.Y), Color.White * alpha,
                    3.5f, Vector2.Zero, 1, SpriteEffects.None, 0.99f);
            }

            if (instructionAlpha[9] > 0)
            {
                float alpha = instructionAlpha[9];
                pos = Global.GetStringDrawPosition(Localization.String_Help_TapProceed, gameFont);
                spriteBatch.DrawString(gameFont, Localization.String_Help_TapProceed, new Vector2(245, 290) + pos, new Color(60, 60, 60) * alpha,
                    0, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                spriteBatch.Draw(arrowTexture, new Vector2(360, 100), new Rectangle(0, 500, 20, 195 + (int)pos.Y), Color.White * alpha,
                    0.5f, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                pos = Global.GetStringDrawPosition(Localization.String_Help_ExcellentExtraPoint, gameFont);
                spriteBatch.DrawString(gameFont, Localization.String_Help_ExcellentExtraPoint, new Vector2(235, 580) + pos, new Color(60, 60, 60) * alpha,
                    0, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                spriteBatch.Draw(arrowTexture, new Vector2(150, 700), new Rectangle(0, 500, 20, 130 + (int)pos.Y), Color.White * alpha,
                    3.5f, Vector2.Zero, 1, SpriteEffects.None, 0.99f);
            }

            if (instructionAlpha[10] > 0)
            {
                float alpha = instructionAlpha[10];
                pos = Global.GetStringDrawPosition(Localization.String_Help_HmmNoPointsForBoxing, gameFont);
                spriteBatch.DrawString(gameFont, Localization.String_Help_HmmNoPointsForBoxing, new Vector2(235, 225) + pos, new Color(60, 60, 60) * alpha,
                    0, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

                spriteBatch.Draw(arrowTexture, new Vector2(350, 100), new Rectangle(0, 500, 20, 185 + (int)pos.Y), Color.White * alpha,
                    1, Vector2.Zero, 1, SpriteEffects.None, 0.99f);

            }
        }

        /// <summary>
        /// One fade value per tutorial state 1 to 11, all starting at 0 for a new screen.
        /// </summary>
        private float[] instructionAlpha = new float[11];
        #endregion

    }
}
