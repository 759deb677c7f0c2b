/*
 * Plain data holders for level packs: a pack's name, image, level list and count, a level's name,
 * and a lighter pack record with only name and image.
 */
using System.Collections.Generic;

namespace MatchRemoveGame2NameSpace
{
	namespace Screens
	{
		namespace GamePlayScreen
		{
			#region LevelPack

			public class LevelPack
			{
				public List<LevelInfo> levels { get; set; }
				public string name { get; set; }
				public string image { get; set; }
                /// <summary>
                /// Stored on its own and not kept in step with levels by this class, so it can
                /// differ from levels.Count.
                /// </summary>
                public int levelCount { get; set; }

				public LevelPack() { }
			}

			public class LevelInfo
			{
				public string name { get; set; }

				public LevelInfo() { }
			}
			
			public class PackInfo
			{
				public string name { get; set; }
				public string image { get; set; }

				public PackInfo() { }
			}

			#endregion
		}
	}
}
