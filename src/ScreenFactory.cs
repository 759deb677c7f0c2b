using System;
using Microsoft.Xna.Framework;

using GameStateManagement;

namespace MatchRemoveGame2NameSpace
{
    /// <summary>
    /// The screen factory creates particular screen instances on demand.
    /// This is slightly different than for Screen State because in Screen State,
    /// you can chose different types of IScreenFactory's to use. You only use
    /// one type of screen factory here.
    /// </summary>
    public class ScreenFactory : IScreenFactory
    {
        /// <summary>
        /// Only the level selection and gameplay screens use packNum and levelNum; other screen
        /// types ignore them.
        /// </summary>
        public GameScreen CreateScreen(Type screenType, Game game, int packNum, int levelNum)
        {
            // Being lazy and using Activator would limit flexibility in
            // specifying the screen constructors.
            if (screenType == typeof(SplashScreen))
                return new SplashScreen(game);

            if (screenType == typeof(Screens.LevelSelectionScreen))
                return new Screens.LevelSelectionScreen(packNum);

            if (screenType == typeof(GameplayScreen))
                return new GameplayScreen(packNum, levelNum);

            // Any other type needs a public parameterless constructor, and the result is null when
            // the instance is not a GameScreen.
            return Activator.CreateInstance(screenType) as GameScreen;
        }
    }
}
