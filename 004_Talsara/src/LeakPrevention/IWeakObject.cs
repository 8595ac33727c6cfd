namespace Talsara.LeakPrevention
{
    /// <summary>
    /// Contract polled by SupportingGarbageCollector, which calls Dispose once ShouldBeDisposed is
    /// true and then forgets the object.
    /// </summary>
    public interface IWeakObject
    {
        bool ShouldBeDisposed { get; }

        void Dispose();
    }
}
