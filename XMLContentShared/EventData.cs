namespace XMLContentShared
{
    /// <summary>
    /// One event of XMLContent\Events: commands split by ':', fields by '|'.
    /// </summary>
    public class EventData
    {
        public string CommandList;
        public int Repeatable;

        public EventData Clone()
        {
            return (EventData)MemberwiseClone();
        }
    }
}
