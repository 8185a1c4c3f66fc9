/*
 * Five priority levels, from Lowest (0) to Highest (4).
 */
namespace Tasks {
    public enum TaskPriority {
        Lowest = 0,
        Low = 1,
        Normal = 2,
        High = 3,
        Highest = 4,
    }
}
