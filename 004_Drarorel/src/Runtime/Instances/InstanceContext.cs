/*
 * Holds how instances of one type are made and disposed of: a creation mode, a keep-alive span,
 * and creator, recycler and destroyer delegates, all fixed at construction and exposed read-only.
 */
namespace Drarorel.Runtime.Instances
{
    using System;

    #region InstanceContext<T>
    public class InstanceContext<T>
    {
        private Type type;
        private CreationMode mode;
        private TimeSpan keapAlive;
        private Func<T> creatorHandler;
        private Action<T> recyclerHandler;
        private Action<T> destroyerHandler;

        public InstanceContext(CreationMode mode, TimeSpan keapAlive, Func<T> creator, Action<T> recycler, Action<T> destroyer)
        {
            // The type comes from T itself, not from what the creator returns.
            this.type = typeof(T);
            this.mode = mode;
            this.keapAlive = keapAlive;
            this.creatorHandler = creator;
            this.recyclerHandler = recycler;
            this.destroyerHandler = destroyer;
        }

        public Type Type
        { get { return type; } }

        public CreationMode Mode
        { get { return mode; } }

        public TimeSpan KeapAlive
        { get { return keapAlive; } }

        public Func<T> Creator
        { get { return this.creatorHandler; } }

        public Action<T> Recycler
        { get { return this.recyclerHandler; } }

        public Action<T> Destroyer
        { get { return this.destroyerHandler; } }
    }
    #endregion
}
