/*
 * A move's name plus names of its animation, effect and sound.
 */
namespace XMLContentShared
{
    public class MoveData
    {
        public string MoveName;
        public string MoveAnimation;
        public string MoveEffect;
        public string MoveSound;
    }
}
