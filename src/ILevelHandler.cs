/*
 * Declares the source the game asks for level data. Packs are addressed by an integer index and
 * levels by a pack index plus a level index. The same indices select level contents, names,
 * scores, high scores and play time, so any implementation must number packs and levels the same
 * way across every method.
 */
using System.Collections.Generic;
using System.Linq;
using MatchRemoveGame2NameSpace.Screens.GamePlayScreen;

namespace MatchRemoveGame2NameSpace
{
    // This interface allows us to create levels from other sources
    public interface ILevelHandler
    {
        List<PackInfo> packData();
        List<LevelInfo> levelNames(int pack);
        Level loadLevel(int pack, int level);
        void saveLevel(int packNum, int levelNum, Level levelData);
        List<int> packScores(int packNum);
        string packName(int packNum);
        int setScore(int packNum, int levelNum, int score);
        void updateHighscores(int packNum, int levelNum, int score);
        LevelScoreList getScoreList();
        int addPlayTime(int packNum, int levelNum);
        void clearScores(); 
        void setFBstatus(int status);
        void setSoundsOn(bool soundsOn);
    }
}
