/*
 * Holds an animation's name and frame count as public fields.
 */
namespace XMLContentShared
{
    public class AnimationData
    {
        public string Name;
        public int NumFrames;
    }
}
