/*
 * Task options; only None, value 0, is defined.
 */
namespace Tasks {
    public enum TaskOption {
        None = 0,
    }
}
