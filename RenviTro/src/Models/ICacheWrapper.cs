/*
 * Generic holder that gets and sets one cached item of type T.
 */
namespace RenviTro.Models
{
    public interface ICacheWrapper<T>
    {
        T GetItem();
        void SetItem(T item);
    }
}
