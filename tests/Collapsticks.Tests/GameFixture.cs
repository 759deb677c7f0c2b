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
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        readonly Thread thread;
        public MatchRemoveGame2 Game { get; private set; }

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("ALSOFT_DRIVERS", "null");
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            ClearStorage();
            thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            thread.Start();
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
                    FieldInfo field = typeof(PhoneApplicationService).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                    field.SetValue(PhoneApplicationService.Current, field.FieldType == typeof(bool) ? (object)false : null);
                }
                Start();
            });
        }

        public ScreenManager ScreenManager
        {
            get { return Game.Components.OfType<ScreenManager>().Single(); }
        }

        /// <summary>The screens on the stack, bottom first.</summary>
        public GameScreen[] Screens
        {
            get { return Do(() => ScreenManager.GetScreens()); }
        }

        /// <summary>Forgets what earlier runs left in isolated storage (the tests' own store).</summary>
        public static void ClearStorage()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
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
                    try { result = f(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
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
        /// Hands one frame of input to the topmost screen that has the input, as the
        /// ScreenManager does with what the touch screen and the Back key give it.
        /// </summary>
        public void Input(Action<InputState> fill)
        {
            Do(() =>
            {
                InputState input = new InputState();
                fill(input);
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
            Input(input => input.CurrentKeyboardStates[0] = new KeyboardState(Keys.Escape));
        }

        public void Dispose()
        {
            Do(() => Game.Dispose());
            work.CompleteAdding();
            thread.Join();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
