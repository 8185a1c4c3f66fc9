/*
 * A single callback that receives a caller-supplied user state object.
 */
namespace Tasks {
    public interface IUserStateHandler {
        void Handle(object userState);
    }
}
