// Stand-in for the phone's Microsoft.Phone.Shell (Windows Phone 7 SDK): it plays the phone's part in
// starting the game, sending it away and bringing it back, on this machine.
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;

namespace Microsoft.Phone.Shell
{
    public class LaunchingEventArgs : EventArgs { }

    public class DeactivatedEventArgs : EventArgs { }

    public class ActivatedEventArgs : EventArgs
    {
        public ActivatedEventArgs(bool isApplicationInstancePreserved)
        {
            IsApplicationInstancePreserved = isApplicationInstancePreserved;
        }

        public bool IsApplicationInstancePreserved { get; private set; }
    }

    public class PhoneApplicationService
    {
        // Kept while the game is deactivated: a run left in that state was tombstoned.
        const string TombstoneFile = "tombstoned";

        static readonly PhoneApplicationService current = new PhoneApplicationService();
        public static PhoneApplicationService Current { get { return current; } }

        public IDictionary<string, object> State { get; private set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;

        bool deactivated;

        PhoneApplicationService()
        {
            State = new Dictionary<string, object>();
        }

        /// <summary>
        /// Launches the game once it is initialized, as the phone does, or brings it back from its
        /// tombstone when the last run was left while deactivated; then follows the game window's focus.
        /// </summary>
        public void Start(Game game)
        {
            game.Deactivated += (s, e) => OnDeactivated();
            game.Activated += (s, e) => OnActivated(true);
            game.Exiting += (s, e) => Store().DeleteFile(TombstoneFile);
            game.Components.Add(new Host(game, Launch));
        }

        void Launch()
        {
            if (Store().FileExists(TombstoneFile))
            {
                deactivated = true;
                OnActivated(false);
            }
            else if (Launching != null)
                Launching(this, new LaunchingEventArgs());
        }

        // Added after the game's own components, so it launches the game after they are initialized.
        class Host : GameComponent
        {
            readonly Action launch;

            public Host(Game game, Action launch)
                : base(game)
            {
                this.launch = launch;
                Enabled = false;
            }

            public override void Initialize()
            {
                base.Initialize();
                launch();
            }
        }

        void OnDeactivated()
        {
            if (deactivated)
                return;
            deactivated = true;
            Store().CreateFile(TombstoneFile).Dispose();
            if (Deactivated != null)
                Deactivated(this, new DeactivatedEventArgs());
        }

        void OnActivated(bool preserved)
        {
            if (!deactivated)
                return;
            deactivated = false;
            if (Store().FileExists(TombstoneFile))
                Store().DeleteFile(TombstoneFile);
            if (Activated != null)
                Activated(this, new ActivatedEventArgs(preserved));
        }

        static IsolatedStorageFile Store()
        {
            return IsolatedStorageFile.GetUserStoreForApplication();
        }
    }
}
