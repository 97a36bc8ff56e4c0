// Stand-in for the Blend SDK's System.Windows.Interactivity (Behavior<T>), which no registry serves.
namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        public T AssociatedObject { get; private set; }

        /// <summary>
        /// Unlike Blend, which throws InvalidOperationException, this casts unchecked and rebinds
        /// when already attached.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }
    }
}
