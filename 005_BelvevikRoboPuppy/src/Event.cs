/*
 * Serializable event whose Type selects the bus handlers and command, with a fresh GUID string as
 * the ID of each instance.
 */
namespace Belvevik.RoboPuppy
{
    [System.Serializable]
    public class Event : IEvent
    {
        protected string _type;
        private string _id;

        public Event(string type)
        {
            _type = type;
            _id = System.Guid.NewGuid().ToString();
        }

        public string Type { get { return _type; } }
        public string ID { get { return _id; } }
    }
}
