/*
 * Plain class with no event base that holds an int task id.
 */
namespace Assets.Scripts.Pool.Events.DailyChallange
{
    class DailyTaskCompletedEvent
    {
        public int TaskId;

        public DailyTaskCompletedEvent(int taskId)
        {
            this.TaskId = taskId;
        }
    }
}
