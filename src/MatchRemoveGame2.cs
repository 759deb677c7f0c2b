using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Phone.Shell;
using GameStateManagement;

namespace MatchRemoveGame2NameSpace
{
    /// <summary>
    /// Game root that registers the level handler, screen factory and audio policy as services, so
    /// screens can look them up by interface.
    /// </summary>
    public class MatchRemoveGame2 : Game
    {
        GraphicsDeviceManager graphics;
        ScreenManager screenManager;
        ScreenFactory screenFactory;
        ILevelHandler levelHandler;
        AudioPolicy audioPolicy;

        public MatchRemoveGame2()
        {
            Content.RootDirectory = "Content";

            // Create the graphics device manager.
            graphics = new GraphicsDeviceManager(this);
            graphics.IsFullScreen = true;

           // Back buffer sizes are set in the constructor, before the graphics device exists, so
           // they take effect without calling ApplyChanges.
           InitializePortraitGraphics();

            levelHandler = new LevelHandler();
            this.Services.AddService(typeof(ILevelHandler), levelHandler);

            // Create the screen factory and add it to the Services
            screenFactory = new ScreenFactory();
            Services.AddService(typeof(IScreenFactory), screenFactory);

            // Create the screen manager component.
            screenManager = new ScreenManager(this, graphics);
            // As a component, the screen manager is updated and drawn by the game loop with no
            // explicit calls here.
            Components.Add(screenManager);

            // Create audio policy and component.
            audioPolicy = new AudioPolicy(this);

            // Add the audiopolcy component to the game. This makes the update
            // loop run for that class.
            this.Components.Add(audioPolicy);

            // Add it to Services
            this.Services.AddService(typeof(IAudioPolicy), audioPolicy);


            Localization.Culture = System.Globalization.CultureInfo.CurrentCulture;

            // Launching fires only on a fresh start and Activated only on a return, so the splash
            // screen is added by exactly one of these handlers.
            PhoneApplicationService.Current.Launching += new EventHandler<LaunchingEventArgs>(GameLaunching);
            PhoneApplicationService.Current.Activated += new EventHandler<ActivatedEventArgs>(GameActivated);
            PhoneApplicationService.Current.Deactivated += new EventHandler<DeactivatedEventArgs>(GameDeactivated);
        }

        private void AddInitialScreens()
        {
            // We still use a manager to control exactly which menu screens are showing.
            screenManager.AddScreen(new SplashScreen(this), null);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Clearing before base.Draw lets every component draw over a black frame.
            graphics.GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }

        #region Resolution Stuff
        void InitializePortraitGraphics()
        {
            // Frame buffer dimensions
            // Phone: Set to WVGA by default
            graphics.PreferredBackBufferWidth = 480;
            graphics.PreferredBackBufferHeight = 800;
        }

        void InitializeLandscapeGraphics()
        {
            // Frame buffer dimensions
            // Phone: Set to WVGA by default
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 480;
        }

        #endregion

        void GameLaunching(object sender, LaunchingEventArgs e)
        {
            // Always add the initial screens no matter what.
            AddInitialScreens();
        }

        void GameActivated(object sender, ActivatedEventArgs e)
        {
            // Try to deserialize the screen manager
            if (!screenManager.Activate(e.IsApplicationInstancePreserved))
            {
                // If the screen manager fails to deserialize, add
                // the initial screens.
                AddInitialScreens();
            }
        }

        void GameDeactivated(object sender, DeactivatedEventArgs e)
        {
            // Screen state is saved first, then the audio policy restores the media player
            // settings before the app leaves the foreground.
            screenManager.Deactivate();
            audioPolicy.ResumeMediaPlayerSettings();
        }
    }
}
