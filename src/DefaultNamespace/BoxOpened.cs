/*
 * Empty message class whose type alone signals the event to listeners.
 */
namespace DefaultNamespace
{
    public class BoxOpened
    {
        public BoxOpened()
        {
            
        }
    }
}
