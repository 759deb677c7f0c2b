using System;
using System.IO;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;

namespace MatchRemoveGame2NameSpace
{
    static class Program
    {
        /// <summary>
        /// Runs the game the way the phone does: from the installed game's folder, through
        /// the phone's application service.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            using (MatchRemoveGame2 game = Start())
                game.Run();
        }

        /// <summary>
        /// Creates the game and hands it to the phone's application service, which launches it.
        /// </summary>
        internal static MatchRemoveGame2 Start()
        {
            MatchRemoveGame2 game = new MatchRemoveGame2();
            // The phone's whole screen is a 480x800 window here: a desktop's full screen is another size.
            ((GraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager))).IsFullScreen = false;
            PhoneApplicationService.Current.Start(game);
            return game;
        }
    }
}
