// Stand-in for the marketplace part of XNA's Microsoft.Xna.Framework.GamerServices.Guide, which
// MonoGame does not have. It answers unpaid: the game runs as a trial, and only a test's own call
// to SimulateTrialMode (as in XNA) changes that. ShowMarketplace buys nothing.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static bool simulateTrialMode = true;

        public static bool SimulateTrialMode
        {
            get { return simulateTrialMode; }
            set { simulateTrialMode = value; }
        }

        public static bool IsTrialMode
        {
            get { return simulateTrialMode; }
        }

        public static bool IsScreenSaverEnabled { get; set; }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Guide.ShowMarketplace: the marketplace would offer the full game; nothing is bought");
        }
    }
}
