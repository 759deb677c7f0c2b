/*
 * Keeps the player's per-level scores, settings and counters in an XML file in isolated storage,
 * and loads level packs and single levels from the shipped content or from levels saved in
 * isolated storage. The constructor loads the score file or, if reading fails, builds and writes a
 * new one with a zero entry for every level of every pack and registers a new player online. Every
 * method that changes the shared score list rewrites the whole file afterwards, except
 * addPlayTime, which changes memory only. Score changes are also posted to an online score
 * service, and replies go to an empty handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using MatchRemoveGame2NameSpace.Screens;
using GamePlayScreen = MatchRemoveGame2NameSpace.Screens.GamePlayScreen;


namespace MatchRemoveGame2NameSpace
{
    /// <summary>
    /// Holds one shared LevelScoreList in memory. The score file is always rewritten whole from it,
    /// never patched.
    /// </summary>
    class LevelHandler : ILevelHandler
    {        
        /// <summary>
        /// Stays null until readScores runs in the constructor; every score method after that reads
        /// and changes this one object.
        /// </summary>
        public LevelScoreList scorelist;


      /// <summary>
      /// Calling readScores here means scorelist is set before any other member can be used.
      /// </summary>
      public LevelHandler()
        {
            readScores();
        }

      /// <summary>
      /// Tries to load highscores.xml; any exception, such as a missing file or malformed XML,
      /// falls into the catch block, which builds default data in its place.
      /// </summary>
      private void readScores()
      {
          // This same name is used by every method that saves or deletes the score list.
          string fileName = "highscores.xml";

          IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();
          try
          {
              using (IsolatedStorageFileStream streamReader = new IsolatedStorageFileStream(fileName, FileMode.Open, isoFile))
              {
                  using (StreamReader textReader = new StreamReader(streamReader))
                  {
                      XmlSerializer deserializer = new XmlSerializer(typeof(LevelScoreList));
                      scorelist = (LevelScoreList)deserializer.Deserialize(streamReader);
                  }
              }

          }

          catch
          {
              // An unreadable score file is kept aside, not overwritten
              if (isoFile.FileExists(fileName))
                  isoFile.CopyFile(fileName, "highscores_unreadable.xml", true);

              // Default data is one LevelScore per level, so the content of all six pack data
              // files is read here through packData and levelNames.
              List<GamePlayScreen.PackInfo> pdata = packData();
              List<LevelScore> highscores = new List<LevelScore>();

              // Fields not set here, such as matchesBurned or persistencyAward, keep their type
              // defaults of zero or false in the saved file.
              scorelist = new LevelScoreList();
              scorelist.scores = highscores;
              scorelist.fb_like = 0;
              scorelist.totalPlayed = 0;
              scorelist.unlockedLevels = 0;
              scorelist.soundsOn = true;
              scorelist.hintUsed = 0;

                  //This will register a new player at the online score service

                 scorelist.playerid=DateTime.UtcNow.ToString("yyyy-MM/dd-HH:mm:ss-fffffff");

                 // The player id set just above, from the UTC time down to ten-millionths of a
                 // second, is sent as the username. The id is only kept once the file is written
                 // below, so deleting the file creates a new player. The reply is not checked.
                 string requestData = string.Format("api_key=YOUR_API_KEY" +
                                     "&game_id=YOUR_GAME_ID" +
                                    "&response=XML" +
                                   "&username={0}" +
                                    "&platform=WP", scorelist.playerid);
                
                 string requestUri = "https://www.scoreoid.com/api/createPlayer";

                 ScoreRequests req = new ScoreRequests();
                 req.RequestSuccessful += PostOfflineScore_RequestSuccessful;
                 req.ProcessRequest(requestUri, requestData);
                 

              // Packs and levels are numbered from 1. If pack 1 has 3 levels, this adds (1,1),
              // (1,2) and (1,3), each with score 0 and played 0.
              for (int i = 0; i < pdata.Count; i++)
              {
                  List<GamePlayScreen.LevelInfo> ldata = levelNames(i + 1);
                  for (int j = 0; j < ldata.Count; j++)    // we omit playing data at initialization
                  {
                      scorelist.scores.Add(new LevelScore(i + 1, j + 1, 0));

                  }
              }

              // Writing the new file straight away means the next start takes the try path instead
              // of registering again.
              XmlSerializer serializer = new XmlSerializer(typeof(LevelScoreList));
              using (TextWriter writer = new StreamWriter(new IsolatedStorageFileStream(fileName, FileMode.Create, isoFile)))
              {
                  serializer = new XmlSerializer(typeof(LevelScoreList));
                  serializer.Serialize(writer, scorelist);
                  writer.Close();
              }


          }
      }






//--------------------------------------------------------------------------
/// <summary>
/// LOAD PACK class
/// </summary>
/// <returns></returns>



      public List<GamePlayScreen.PackInfo> packData()
      {
          List<GamePlayScreen.PackInfo> pdata = new List<GamePlayScreen.PackInfo>();
          
          // The pack count is fixed at six, and each pack's data file must exist in content at
          // pack_1 through pack_6. Only the name and image are kept from each pack.
          for (int i = 0, length = 6; i < length; i++)
          {
              GamePlayScreen.LevelPack pack;

              string targetFile = "Content/levels/pack_" + (i +1) + "/pack_" + (i +1) + "_data.xml";
             Stream fileStream = TitleContainer.OpenStream(targetFile);
             using (StreamReader textReader = new StreamReader(fileStream))
             {
                 XmlSerializer deserializer = new XmlSerializer(typeof(GamePlayScreen.LevelPack));
                 pack = (GamePlayScreen.LevelPack)deserializer.Deserialize(fileStream);

                 GamePlayScreen.PackInfo packInfo= new GamePlayScreen.PackInfo();

                  packInfo.name=pack.name;
                  packInfo.image = pack.image;
                 pdata.Add(packInfo);
             }

          }
          return pdata;
      }

      public string packName(int packNum)
        {
            // Only packs 1 to 6 have names; any other number gives a single space, not an empty
            // string.
            switch (packNum)
            {
                case 1: return Localization.String_Pack_RenlevanOffice;
                case 2: return Localization.String_Pack_LazyLab;
                case 3: return Localization.String_Pack_StaffSergeant;
                case 4: return Localization.String_Pack_UraniumUndertaker;
                case 5: return Localization.String_Pack_FunnyForester;
                case 6: return Localization.String_Pack_RenlevanRoyale;
                default: return " ";
            }
        }

      public List<GamePlayScreen.LevelInfo> levelNames(int packNum)
      {
          // Pack 0 means levels saved in isolated storage under names starting with "level_". Each
          // LevelInfo gets only the file name, and the list is empty if there are none.
          if (packNum == 0)
          {
              List<GamePlayScreen.LevelInfo> levels = new List<GamePlayScreen.LevelInfo>();

              IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();
              string[] files = isoFile.GetFileNames("level_*.xml");

              foreach (string editorfile in files)
              {
                  GamePlayScreen.LevelInfo levInfo = new GamePlayScreen.LevelInfo();
                  levInfo.name = editorfile;

                  levels.Add(levInfo);

              }
              return levels;
          }
          else {
              // For packs above zero, the level list comes from the same pack data file that
              // packData reads.
              GamePlayScreen.LevelPack pack;

              string targetFile = "Content/levels/pack_" + packNum + "/pack_" + packNum + "_data.xml";

              Stream fileStream = TitleContainer.OpenStream(targetFile);
              using (StreamReader textReader = new StreamReader(fileStream))
              {
                  XmlSerializer deserializer = new XmlSerializer(typeof(GamePlayScreen.LevelPack));
                  
                  pack = (GamePlayScreen.LevelPack)deserializer.Deserialize(fileStream);
              }

              return pack.levels;
          }
      }


    //--------------------------------------------------------------------------
  /// <summary>
  /// LOAD LEVEL
  /// </summary>
  /// <param name="packNum"></param>
  /// <param name="levelNum"></param>
  /// <returns></returns>

      public GamePlayScreen.Level loadLevel(int packNum, int levelNum)
      {
          GamePlayScreen.Level level;

          IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();
          // Both names come from the same numbers: pack 2, level 5 gives "pack_2_level_5.xml" in
          // isolated storage and "Content/levels/pack_2/level_5.xml" in content.
          string editorFile = "pack_" + packNum + "_level_" + levelNum + ".xml";

          string targetFile = "Content/levels/pack_" + packNum + "/level_" + levelNum + ".xml";
          // A copy saved by saveLevel under the same pack and level numbers always wins over the
          // shipped level.
          if (isoFile.FileExists(editorFile))
          {
              Stream fileStream = new IsolatedStorageFileStream(editorFile, FileMode.Open, isoFile);
              using (StreamReader textReader = new StreamReader(fileStream))
              {
                  textReader.ReadToEnd();
                  textReader.Close();
              }

              using (TextReader textReader = new StreamReader(new IsolatedStorageFileStream(editorFile, FileMode.Open, isoFile)))
              {
                  XmlSerializer deserializer = new XmlSerializer(typeof(GamePlayScreen.Level));
                  level = (GamePlayScreen.Level)deserializer.Deserialize(textReader);
                  textReader.Close();
              }

          }
          else
          {
              Stream fileStream = TitleContainer.OpenStream(targetFile);
              using (StreamReader textReader = new StreamReader(fileStream))
              {
                  XmlSerializer deserializer = new XmlSerializer(typeof(GamePlayScreen.Level));
                  level = (GamePlayScreen.Level)deserializer.Deserialize(fileStream);
              }

          }

          return level;
      }


      //--------------------------------------------------------------------------
      /// <summary>
      /// SAVE LEVEL
      /// </summary>
      /// <param name="levelData"></param>
      public void saveLevel(int packNum, int levelNum, GamePlayScreen.Level levelData)
      {
          string fileName = null;

          IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();
          // This name matches the one loadLevel checks first, so after a save, loadLevel returns
          // this data instead of the shipped level. FileMode.Create replaces any earlier copy.
          fileName = "pack_" + packNum + "_level_" + levelNum + ".xml";


          //Save the xml file that contains your data in the isolated storage.
          using (TextWriter writer = new StreamWriter(new IsolatedStorageFileStream(fileName, FileMode.Create, isoFile)))
          {
              XmlSerializer serializer = new XmlSerializer(typeof(GamePlayScreen.Level));
              serializer.Serialize(writer, levelData);
              writer.Close();
          }


      }


      //--------------------------------------------------------------------------
      /// <summary>
      /// GET UNUSED EDITOR FILENAME LEVEL NUMBER
      /// </summary>
      /// <returns></returns>
      public int getUnusedEditorLevelNumber()
      {

          IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();

          // Gives one more than the largest number found, or 1 if there are no files. For
          // level_3.xml and level_7.xml, the result is 8.
          int number = 1;
          string[] files = isoFile.GetFileNames("level_*.xml");

          foreach (string editorfile in files)
          {

              // Only the first run of digits in each name is used. A name with no digits makes
              // int.Parse throw.
              string nr = System.Text.RegularExpressions.Regex.Match(editorfile, @"\d+").Value;
              int levelNumber = int.Parse(nr);

              if (levelNumber >= number)
                  number = levelNumber + 1;

          }

          return number;
      }


      //--------------------------------------------------------------------------
      /// <summary>
      /// GET SCOROES FOR PACK
      /// </summary>
      /// <param name="packNum"></param>
      /// <returns></returns>
      public List<int> packScores(int packNum)
      {

          List<int> levels = new List<int>();

          // Returns scores in list order, so for a pack built by readScores, index 0 holds level
          // 1. The list is empty for a pack with no records.
          for (int i = 0; i < scorelist.scores.Count; i++)
          {
              if (scorelist.scores[i].pack == packNum)
                  levels.Add(scorelist.scores[i].score);
          }

          return levels;
      }

      //--------------------------------------------------------------------------
      /// <summary>
      /// PLAY TIME COUNTER
      /// </summary>
      /// <param name="packNum"></param>
      /// <param name="levelNum"></param>
      /// <returns></returns>
      public int addPlayTime(int packNum, int levelNum)
      {
          // Counts one play for the level and one for the total, and returns the level's new play
          // count. Both counters stay in memory until another method rewrites the file.
          for (int i = 0; i < scorelist.scores.Count; i++)
          {
              if (scorelist.scores[i].pack == packNum && scorelist.scores[i].level == levelNum)
              {
                  scorelist.totalPlayed += 1;
                  scorelist.scores[i].played += 1;
                  return scorelist.scores[i].played;
              }
          }
          // No record matches, so nothing is counted.
          return 0;
      }


     //--------------------------------------------------------------------------
  /// <summary>
  /// SET SCORE
  /// </summary>
  /// <param name="packNum"></param>
  /// <param name="levelNum"></param>
  /// <param name="score"></param>
  /// <returns></returns>
      public int setScore(int packNum, int levelNum, int score)
      {
          // Only a higher score replaces the stored one.
          foreach (LevelScore scorerecord in scorelist.scores)
          {
              if (scorerecord.pack == packNum && scorerecord.level == levelNum && scorerecord.score < score)
              {
                  // A level counts as unlocked the first time it gets a score above zero, so later
                  // improvements do not count it again.
                  if (scorerecord.score == 0)
                      scorelist.unlockedLevels += 1;
                  
                  int oldscore = scorerecord.score;
                  
                  scorerecord.score = score;

                  updateHighscores(packNum, levelNum, score);

                  // Returns the improvement. A stored 120 beaten by 150 returns 30; a first score
                  // of 80 returns 80.
                  return score - oldscore;

              }
          }

          // When no record is improved, the counters are still posted and the file still saved,
          // and 0 is returned.
          updateHighscores(packNum, levelNum, score);
         
          return 0;
      }




      //--------------------------------------------------------------------------
      /// <summary>
      /// UPDATE HIGHSCORES - OFFLINE SCORE POSTING
      /// </summary>
      /// <param name="packNum"></param>
      /// <param name="levelNum"></param>
      /// <param name="score"></param>
      public void updateHighscores(int packNum, int levelNum, int score)
      {
          // Always sends the player's total play count and unlocked-level count, even when the
          // score itself was not posted.
          string requestData = string.Format("api_key=YOUR_API_KEY" +
                                     "&game_id=YOUR_GAME_ID" +
                                    "&response=XML" +
                                   "&username={0}"+
                                   "&time_played={1}"+
                                    "&unlocked_levels={2}", scorelist.playerid, scorelist.totalPlayed, scorelist.unlockedLevels);


          string requestUri = "https://www.scoreoid.com/api/editPlayer";
          
          // Making the request
          ScoreRequests request = new ScoreRequests();
          request.RequestSuccessful += PostOfflineScore_RequestSuccessful;
          request.ProcessRequest(requestUri, requestData);

          // A score entry is only posted for a real pack and level, both 1 or more; the pack
          // number goes in the difficulty field and the level number in the platform field.
          if (levelNum > 0 && packNum > 0)
          {


              requestData = string.Format("api_key=YOUR_API_KEY" +
                                      "&game_id=YOUR_GAME_ID" +
                                     "&response=XML" +
                                    "&username={0}" +
                                    "&score={1}" +
                                    "&difficulty={2}"+
                                    "&platform={3}", scorelist.playerid, score, packNum, levelNum);


              requestUri = "https://www.scoreoid.com/api/createScore";

              request = new ScoreRequests();
              request.RequestSuccessful += PostOfflineScore_RequestSuccessful;
              request.ProcessRequest(requestUri, requestData);
          }

          // Requests are started before this save, so the file is written whatever the online
          // service replies.
          string fileName = "highscores.xml";
          IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();

          XmlSerializer serializer = new XmlSerializer(typeof(LevelScoreList));
          using (TextWriter writer = new StreamWriter(new IsolatedStorageFileStream(fileName, FileMode.Create, isoFile)))
          {
              serializer = new XmlSerializer(typeof(LevelScoreList));
              serializer.Serialize(writer, scorelist);
              writer.Close();
          }


      }


      //--------------------------------------------------------------------------
      /// <summary>
      /// CLEAR SCORES
      /// </summary>
      public void clearScores()
      {
          // Deleting the file makes readScores take its catch path, which rebuilds zero scores,
          // resets the settings and registers a new player id.
          string fileName = "highscores.xml";

          IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();

          if (isoFile.FileExists(fileName))
              isoFile.DeleteFile(fileName);

          readScores();
      }


      //--------------------------------------------------------------------------
      /// <summary>
      /// SET FB STATUS
      /// </summary>
      /// <param name="status"></param>
      public void setFBstatus(int status)
      {
          // The status is stored as given, with no range check, and saved at once.
          scorelist.fb_like = status;

          string fileName = "highscores.xml";

          IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();

          XmlSerializer serializer = new XmlSerializer(typeof(LevelScoreList));
          using (TextWriter writer = new StreamWriter(new IsolatedStorageFileStream(fileName, FileMode.Create, isoFile)))
          {
              serializer = new XmlSerializer(typeof(LevelScoreList));
              serializer.Serialize(writer, scorelist);
              writer.Close();
          }
      }
      //--------------------------------------------------------------------------
      /// <summary>
      /// SET SOUNDS ON
      /// </summary>
      /// <param name="soundsOn"></param>
      public void setSoundsOn(bool soundsOn)
      {
          // Saved at once, so the setting holds on the next start.
          scorelist.soundsOn = soundsOn;

          string fileName = "highscores.xml";

          IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();

          XmlSerializer serializer = new XmlSerializer(typeof(LevelScoreList));
          using (TextWriter writer = new StreamWriter(new IsolatedStorageFileStream(fileName, FileMode.Create, isoFile)))
          {
              serializer = new XmlSerializer(typeof(LevelScoreList));
              serializer.Serialize(writer, scorelist);
              writer.Close();
          }
      }

      //--------------------------------------------------------------------------
      /// <summary>
      /// FUTURE CALL BACK FOR SCORE POSTING REQUESTS
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void PostOfflineScore_RequestSuccessful(object sender, ScoreEventArgs e)
      {
      }

      //--------------------------------------------------------------------------
      /// <summary>
      /// RETURN ENTIRE SCORELIST XML OBJECT
      /// </summary>
      /// <returns></returns>
      public LevelScoreList getScoreList()
      {
          // Gives the shared object itself, so changes made by the caller show up here and are
          // saved by the next write.
          return scorelist;
      }


    
    
    }
    /// <summary>
    /// XmlSerializer reads and writes these public get/set properties, so a renamed property will
    /// not load from files saved under the old name.
    /// </summary>
    public class LevelScoreList
    {
        public List<LevelScore> scores { get; set; }
        public string playerid { get; set; }
        public int fb_like { get; set; }
        public int matchesBurned { get; set; }
        public int matchesDropped { get; set; }
        public int diamondsDropped { get; set; }
        public int totalPlayed { get; set; }
        public int unlockedLevels { get; set; }
        public bool persistencyAward { get; set; }
        public bool soundsOn { get; set; }
        public int hintUsed { get; set; }
     
    }

    /// <summary>
    /// One record per pack and level pair; setScore and addPlayTime change only the first record
    /// that matches.
    /// </summary>
    public class LevelScore
    {
        public int pack { get; set; }
        public int level { get; set; }
        public int score { get; set; }
        public int played {get;set;}

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to rebuild records from the
        /// file.
        /// </summary>
        public LevelScore()
        {
        }
        /// <summary>
        /// Starts played at zero. readScores uses this constructor for every default record.
        /// </summary>
        public LevelScore(int packNum, int levelNum, int score)
        {
            this.pack = packNum;
            this.level = levelNum;
            this.score = score;
        }
    }

}
