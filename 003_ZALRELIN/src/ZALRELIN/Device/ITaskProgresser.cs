/*
 * Progress sink with a current percentage and an OnProgress(int) update.
 */
namespace ZALRELIN.Device
{
    public interface ITaskProgresser
    {
        int ProgressPercentage { get; }

        void OnProgress(int percent);
    }
}
