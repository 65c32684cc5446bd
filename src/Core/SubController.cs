/*
 * Holds a controller of type T that subclasses can read and any caller can replace.
 */
namespace Core
{
    public class SubController<T>
    {
        protected T Controller { get; private set; }

        public void SetController(T controller)
        {
            Controller = controller;
        }
    }
}
