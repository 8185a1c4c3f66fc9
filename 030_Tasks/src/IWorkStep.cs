/*
 * A disposable unit of work that can also be completed explicitly.
 */
namespace Tasks {
    using System;

    public interface IWorkStep : IDisposable {
        void Complete();
    }
}
