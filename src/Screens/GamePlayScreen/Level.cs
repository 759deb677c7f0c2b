/*
 * Data holder for one level: the lists of matches, floors, static objects, moving objects and
 * diamonds it contains, plus its name, its bronze, silver and gold targets, and a timer value.
 */
using System.Collections.Generic;

namespace MatchRemoveGame2NameSpace.Screens.GamePlayScreen
{
    public class Level
    {
        public List<Match> matches { get; set; }
        public List<Floor> floors { get; set; }
        public List<StaticObject> objects { get; set; }
        public List<MovingObject> movingObjects { get; set; }
        public List<Diamond> diamonds { get; set; }    
        public string name{ get; set; }
        public int bronzeTarget{ get; set; }
        public int silverTarget{ get; set; }
        public int goldTarget{ get; set; }
        public int timer{ get; set; }
    }
}
