/*
 * Exposes only an indexer, so array reads and writes go through an interface.
 */
namespace ZalraDor
{
    public interface IArrayWrapper<T>
    {
        T this[int index] { get; set; }
    }
}
