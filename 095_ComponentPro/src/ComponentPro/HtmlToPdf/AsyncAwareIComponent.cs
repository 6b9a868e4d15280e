using System.ComponentModel;

namespace ComponentPro.HtmlToPdf
{
    /// <summary>
    /// Base of the product's components: a <see cref="Component"/> whose async methods run through
    /// AsyncEventMethods, with the derived class as the owner of their events.
    /// </summary>
    public abstract class AsyncAwareIComponent : Component
    {
    }
}
