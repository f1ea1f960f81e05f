/*
 * Message object carrying an upgrade count in its single public field.
 */
namespace DefaultNamespace
{
    public class AvailableUpgradeCountChanged
    {
        public int count;
        public AvailableUpgradeCountChanged(int count)
        {
            this.count = count;
        }
    }
}
