/*
 * Pairs an item of any type with a selected flag.
 */
namespace TellaRa.Model
{
    public class SelectableItemWrapper<T>
    {
        public bool IsSelected { get; set; }

        public T Item { get; set; }
    }
}
