using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace GameStateManagement
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen. It also holds the fonts and textures the screens share.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        private const string StateFilename = "ScreenManagerState.xml";

        List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> tempScreensList = new List<GameScreen>();

        InputState input = new InputState();

        bool isInitialized;

        public GraphicsDeviceManager graphicsDeviceManager;

        // Fonts and textures shared by the screens
        public SpriteFont titleFont;
        public SpriteFont buttonFont;
        public SpriteFont transponderFont;
        public Texture2D commonButton;
        public Texture2D commonButtonLid;
        public Texture2D onButton;
        public Texture2D offButton;
        public Texture2D greenLightOn;
        public Texture2D greenLightOff;

        // Pack and level last handed to LoadingScreen.Load, saved with the screen stack
        internal int PackNum;
        internal int LevelNum;

        #endregion

        #region Properties

        /// <summary>
        /// A default SpriteBatch shared by all the screens. This saves
        /// each screen having to bother creating their own local instance.
        /// </summary>
        public SpriteBatch SpriteBatch { get; private set; }

        /// <summary>
        /// A default font shared by all the screens.
        /// </summary>
        public SpriteFont Font { get; private set; }

        /// <summary>
        /// A blank texture that can be used by the screens.
        /// </summary>
        public Texture2D BlankTexture { get; private set; }

        /// <summary>
        /// True while the game is not bought (the marketplace answers trial).
        /// </summary>
        public bool trialMode
        {
            get { return Guide.IsTrialMode; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(Game game, GraphicsDeviceManager graphics)
            : base(game)
        {
            graphicsDeviceManager = graphics;

            // The mouse stands for the phone's touch screen on this machine.
            TouchPanel.EnableMouseTouchPoint = true;
            TouchPanel.EnableMouseGestures = true;

            // we must set EnabledGestures before we can query for them, but
            // we don't assume the game wants to read them.
            TouchPanel.EnabledGestures = GestureType.None;
        }

        /// <summary>
        /// Initializes the screen manager component.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;
        }

        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            // Load content belonging to the screen manager.
            ContentManager content = Game.Content;

            SpriteBatch = new SpriteBatch(GraphicsDevice);
            Font = content.Load<SpriteFont>("menufont");
            titleFont = content.Load<SpriteFont>("titlefont");
            buttonFont = content.Load<SpriteFont>("button");
            transponderFont = content.Load<SpriteFont>("transponderfont");
            BlankTexture = content.Load<Texture2D>("graphics/blank");
            commonButton = content.Load<Texture2D>("graphics/common_button");
            commonButtonLid = content.Load<Texture2D>("graphics/common_button_lid");
            onButton = content.Load<Texture2D>("graphics/on_button");
            offButton = content.Load<Texture2D>("graphics/off_button");
            greenLightOn = content.Load<Texture2D>("graphics/green_light_on");
            greenLightOff = content.Load<Texture2D>("graphics/green_light_off");

            // Tell each of the screens to load their content.
            foreach (GameScreen screen in screens)
                screen.Activate(false);
        }

        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Tell each of the screens to unload their content.
            foreach (GameScreen screen in screens)
                screen.Unload();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Read the keyboard, gamepad and touch panel.
            input.Update();
            MatchRemoveGame2NameSpace.ScoreRequests.DispatchCompleted();

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            tempScreensList.Clear();
            tempScreensList.AddRange(screens);

            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (tempScreensList.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = tempScreensList[tempScreensList.Count - 1];

                tempScreensList.RemoveAt(tempScreensList.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        TouchPanel.EnabledGestures = screen.EnabledGestures;
                        screen.HandleInput(gameTime, input);

                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }
        }

        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
                screen.Activate(false);

            screens.Add(screen);

            // update the TouchPanel to respond to gestures this screen is interested in
            TouchPanel.EnabledGestures = screen.EnabledGestures;
        }

        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
                screen.Unload();

            screens.Remove(screen);
            tempScreensList.Remove(screen);

            // if there is a screen still in the manager, update TouchPanel
            // to respond to gestures that screen is interested in.
            if (screens.Count > 0)
                TouchPanel.EnabledGestures = screens[screens.Count - 1].EnabledGestures;
        }

        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(float alpha)
        {
            SpriteBatch.Begin();
            SpriteBatch.Draw(BlankTexture, GraphicsDevice.Viewport.Bounds, Color.Black * alpha);
            SpriteBatch.End();
        }

        /// <summary>
        /// Informs the screen manager to serialize its state to disk:
        /// the types of the serializable screens, their controlling players and the
        /// pack and level last loaded. Then every screen is deactivated.
        /// </summary>
        public void Deactivate()
        {
            XElement root = new XElement("ScreenManager");

            // Make a copy of the master screen list, to avoid confusion if
            // the process of deactivating one screen adds or removes others.
            tempScreensList.Clear();
            tempScreensList.AddRange(screens);

            foreach (GameScreen screen in tempScreensList)
            {
                // Only add the screen to our state if it is serializable
                if (screen.IsSerializable)
                {
                    string playerValue = screen.ControllingPlayer.HasValue
                        ? screen.ControllingPlayer.Value.ToString()
                        : "";

                    root.Add(new XElement("GameScreen",
                        new XAttribute("Type", screen.GetType().AssemblyQualifiedName),
                        new XAttribute("ControllingPlayer", playerValue),
                        new XAttribute("PackNum", PackNum),
                        new XAttribute("LevelNum", LevelNum)));
                }

                // Tell the screen to deactivate
                screen.Deactivate();
            }

            // Save the document to isolated storage
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            using (IsolatedStorageFileStream stream = storage.CreateFile(StateFilename))
            {
                new XDocument(root).Save(stream);
            }
        }

        /// <summary>
        /// Activates the screens after the game comes back. When the instance was
        /// preserved the screens are still here and are reactivated; otherwise the saved
        /// stack is rebuilt through the IScreenFactory service. Returns true if the
        /// screens are back, false if the game has to add its first screens.
        /// </summary>
        public bool Activate(bool instancePreserved)
        {
            // If the game instance was preserved, the game wasn't dehydrated so our screens still exist.
            // We just need to activate them and we're ready to go.
            if (instancePreserved)
            {
                // Make a copy of the master screen list, to avoid confusion if
                // the process of activating one screen adds or removes others.
                tempScreensList.Clear();
                tempScreensList.AddRange(screens);

                foreach (GameScreen screen in tempScreensList)
                    screen.Activate(true);

                return true;
            }

            // Otherwise we need to refer to our saved file and reconstruct the screens that were present
            // when the game was deactivated.
            bool restored = false;

            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (storage.FileExists(StateFilename))
                {
                    // Try to get the screen factory from the services, which is required to recreate the screens
                    IScreenFactory screenFactory = Game.Services.GetService(typeof(IScreenFactory)) as IScreenFactory;
                    if (screenFactory == null)
                    {
                        throw new InvalidOperationException(
                            "Game.Services must contain an IScreenFactory in order to activate the ScreenManager.");
                    }

                    XDocument doc;
                    using (IsolatedStorageFileStream stream = storage.OpenFile(StateFilename, FileMode.Open, FileAccess.Read))
                    {
                        doc = XDocument.Load(stream);
                    }

                    foreach (XElement screenElem in doc.Root.Elements("GameScreen"))
                    {
                        // Read the screen type, player and numbers, and let the factory build it
                        Type screenType = Type.GetType(screenElem.Attribute("Type").Value);
                        string playerValue = screenElem.Attribute("ControllingPlayer").Value;
                        PlayerIndex? controllingPlayer = null;
                        if (!string.IsNullOrEmpty(playerValue))
                            controllingPlayer = (PlayerIndex)Enum.Parse(typeof(PlayerIndex), playerValue, true);

                        PackNum = (int)screenElem.Attribute("PackNum");
                        LevelNum = (int)screenElem.Attribute("LevelNum");

                        GameScreen screen = screenFactory.CreateScreen(screenType, Game, PackNum, LevelNum);
                        if (screen == null)
                            continue;

                        // add the screen to the screens list and activate the screen
                        AddScreen(screen, controllingPlayer);
                        restored = true;
                    }

                    // The saved state is used once.
                    storage.DeleteFile(StateFilename);
                }
            }

            return restored;
        }

        #endregion
    }
}
