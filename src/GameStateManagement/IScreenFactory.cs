using System;
using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    /// <summary>
    /// Defines an object that can create a screen when given its type.
    ///
    /// The ScreenManager saves the types of its screens when the game is deactivated;
    /// when it comes back without its instance it rebuilds them through this factory,
    /// found in Game.Services. The pack and level numbers are those last handed to
    /// LoadingScreen.Load, so that screens which need them can be built again.
    /// </summary>
    public interface IScreenFactory
    {
        /// <summary>
        /// Creates a GameScreen from the given type.
        /// </summary>
        GameScreen CreateScreen(Type screenType, Game game, int packNum, int levelNum);
    }
}
