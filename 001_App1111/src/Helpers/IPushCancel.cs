/*
 * Declares one operation that cancels a push, identified by an integer id.
 */
namespace App1111.Helpers
{
    public interface IPushCancel
    {
        void CancelPush(int id);
    }
}
