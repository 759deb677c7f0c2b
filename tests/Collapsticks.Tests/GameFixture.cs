using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Phone.Shell;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using MatchRemoveGame2NameSpace;
using MatchRemoveGame2NameSpace.Screens.GamePlayScreen;
using Xunit;

namespace Collapsticks.Tests
{
    /// <summary>
    /// Starts the game once, the way Program.Main does (the real MatchRemoveGame2 through the
    /// phone's application service), on a thread of its own that keeps the graphics context;
    /// tests hand it work with Do and let it run frames with Frames.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        /// <summary>
        /// Everything that touches the game goes through this queue, to the one thread that runs
        /// the game.
        /// </summary>
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        readonly Thread thread;
        public MatchRemoveGame2 Game { get; private set; }

        public GameFixture()
        {
            // This selects OpenAL Soft's null output driver, so sound plays with no audio device.
            Environment.SetEnvironmentVariable("ALSOFT_DRIVERS", "null");
            // Content paths are relative, so they must resolve from the test output folder.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            ClearStorage();
            thread = new Thread(() =>
            {
                // This blocks until work comes, and ends once Dispose calls CompleteAdding.
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            thread.Start();
            // The constructor returns only after the first frame has run.
            Do(Start);
        }

        void Start()
        {
            Game = Program.Start();
            Game.RunOneFrame();
        }

        /// <summary>
        /// Ends the game and starts it anew, as a new run of the program would: the phone's
        /// service forgets the old game (its handlers, and that it was deactivated); only its tombstone stays.
        /// </summary>
        public void Restart()
        {
            Do(() =>
            {
                Game.Dispose();
                foreach (string name in new[] { "Launching", "Activated", "Deactivated", "deactivated" })
                {
                    // "deactivated" is a bool and is set to false; the event fields are set to
                    // null. If a field is renamed in PhoneApplicationService, GetField gives null
                    // and this throws.
                    FieldInfo field = typeof(PhoneApplicationService).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                    field.SetValue(PhoneApplicationService.Current, field.FieldType == typeof(bool) ? (object)false : null);
                }
                Start();
            });
        }

        public ScreenManager ScreenManager
        {
            // Single throws if the game ever holds no ScreenManager, or two.
            get { return Game.Components.OfType<ScreenManager>().Single(); }
        }

        /// <summary>The topmost screen (on the game's thread).</summary>
        public GameScreen TopScreen
        {
            get { return ScreenManager.GetScreens().Last(); }
        }

        /// <summary>The game's level handler service (on the game's thread).</summary>
        public ILevelHandler LevelHandler
        {
            get { return (ILevelHandler)Game.Services.GetService(typeof(ILevelHandler)); }
        }

        /// <summary>The game's audio policy service (on the game's thread).</summary>
        internal IAudioPolicy AudioPolicy
        {
            get { return (IAudioPolicy)Game.Services.GetService(typeof(IAudioPolicy)); }
        }

        /// <summary>The screens on the stack, bottom first.</summary>
        public GameScreen[] Screens
        {
            // Unlike TopScreen, this goes through Do, so the test's thread may read it.
            get { return Do(() => ScreenManager.GetScreens()); }
        }

        /// <summary>Forgets what earlier runs left in isolated storage (the tests' own store).</summary>
        public static void ClearStorage()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            // Only files are deleted; directories stay.
            foreach (string file in store.GetFileNames())
                store.DeleteFile(file);
        }

        /// <summary>Runs f on the game's thread and returns what it returns.</summary>
        public T Do<T>(Func<T> f)
        {
            T result = default(T);
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    // The error is carried back so the game's thread keeps serving later tests.
                    // The caller gets it as the inner exception.
                    try { result = f(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                // Called from the game's own thread, this would wait forever: the work sits behind
                // the running action. Frames and Until must therefore run on the test's thread.
                done.Wait();
            }
            if (error != null)
                throw new Exception("on the game's thread", error);
            return result;
        }

        public void Do(Action action)
        {
            Do(() => { action(); return 0; });
        }

        /// <summary>Runs the game's loop for the given number of frames.</summary>
        public void Frames(int count)
        {
            Do(() =>
            {
                for (int i = 0; i < count; i++)
                    Game.RunOneFrame();
            });
        }

        /// <summary>
        /// Runs frames until the condition (checked on the game's thread before the first frame and after every
        /// framesPerCheck frames) holds, at most the given number; fails with the screen stack if it does not hold then.
        /// </summary>
        public void Until(Func<bool> condition, int frames, int framesPerCheck = 5)
        {
            // Frames run in whole steps, so up to framesPerCheck - 1 extra frames can run. For
            // example, frames 7 with a step of 5 runs 10 frames.
            for (int i = 0; i < frames && !Do(condition); i += framesPerCheck)
                Frames(framesPerCheck);
            if (!Do(condition))
                Assert.Fail("not so within " + frames + " frames; the screens: " + Do(() => string.Join(", ",
                    ScreenManager.GetScreens().Select(s => s.GetType().Name + " " + s.ScreenState))));
        }

        /// <summary>Runs frames until a T is on top and has finished transitioning on (a popup's buttons are in place then).</summary>
        public T Until<T>(int frames) where T : GameScreen
        {
            Until(() => TopScreen is T && TopScreen.ScreenState == ScreenState.Active, frames);
            return (T)Do(() => TopScreen);
        }

        /// <summary>Runs frames until a level is on top and takes the player's input, which it does already while it transitions on.</summary>
        internal GameplayScreen UntilLevelTakesInput(int frames)
        {
            Until(() => TopScreen is GameplayScreen && (TopScreen.ScreenState == ScreenState.Active || TopScreen.ScreenState == ScreenState.TransitionOn), frames);
            return (GameplayScreen)Do(() => TopScreen);
        }

        /// <summary>Runs frames (checking each) until the stack holds a single screen, of type T, in any state.</summary>
        public T UntilOnlyScreen<T>(int frames) where T : GameScreen
        {
            // Checking every frame stops on the first frame the stack is down to one screen.
            Until(() => ScreenManager.GetScreens().Length == 1 && TopScreen is T, frames, 1);
            return Assert.IsType<T>(Assert.Single(Screens));
        }

        /// <summary>
        /// Opens a level as the level selection does and returns it once it is on the stack; a given level is saved
        /// first with saveLevel (which loadLevel prefers) and forgotten once the screen has read it.
        /// </summary>
        internal GameplayScreen OpenLevel(int pack, int levelNum, Level saved = null)
        {
            GameplayScreen screen = new GameplayScreen(pack, levelNum);
            Do(() =>
            {
                if (saved != null)
                    LevelHandler.saveLevel(pack, levelNum, saved);
                LoadingScreen.Load(ScreenManager, true, PlayerIndex.One, pack, levelNum, screen);
            });
            try
            {
                // The file is deleted even on failure, so the saved level cannot stand in for the
                // shipped one in later tests. Its name must match what saveLevel writes.
                Until(() => ScreenManager.GetScreens().Contains(screen), 300, 1);
            }
            finally
            {
                if (saved != null)
                    IsolatedStorageFile.GetUserStoreForApplication().DeleteFile("pack_" + pack + "_level_" + levelNum + ".xml");
            }
            return screen;
        }

        /// <summary>A private field of the owner, read by reflection where nothing else shows a result.</summary>
        public static T Field<T>(object owner, string name)
        {
            // A wrong name gives null here and a NullReferenceException. Private fields declared
            // on a base class are not found this way.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Hands one frame of input to the topmost screen that has the input, as the
        /// ScreenManager does with what the touch screen and the Back key give it.
        /// </summary>
        public void Input(Action<InputState> fill)
        {
            Do(() =>
            {
                InputState input = new InputState();
                fill(input);
                // Last throws if no screen is transitioning on or active.
                GameScreen screen = ScreenManager.GetScreens().Last(s =>
                    s.ScreenState == ScreenState.TransitionOn || s.ScreenState == ScreenState.Active);
                screen.HandleInput(new GameTime(), input);
            });
        }

        /// <summary>A finger on the screen at (x, y) in the given state, with no gesture.</summary>
        public void Touch(TouchLocationState state, float x, float y)
        {
            Input(input => input.TouchState = new TouchCollection(new[] { new TouchLocation(1, state, new Vector2(x, y)) }));
        }

        /// <summary>A tap at (x, y): the tap gesture and the finger's release.</summary>
        public void Tap(float x, float y)
        {
            Input(input =>
            {
                input.Gestures.Add(new GestureSample(GestureType.Tap, TimeSpan.Zero, new Vector2(x, y), Vector2.Zero, Vector2.Zero, Vector2.Zero));
                input.TouchState = new TouchCollection(new[] { new TouchLocation(1, TouchLocationState.Released, new Vector2(x, y)) });
            });
        }

        /// <summary>The phone's Back button (Escape here).</summary>
        public void Back()
        {
            // Slot 0 holds player one's keyboard state.
            Input(input => input.CurrentKeyboardStates[0] = new KeyboardState(Keys.Escape));
        }

        public void Dispose()
        {
            // The game is disposed on its own thread, before the queue is closed and the thread
            // ends.
            Do(() => Game.Dispose());
            work.CompleteAdding();
            thread.Join();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
