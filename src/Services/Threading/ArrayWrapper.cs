namespace ZalraDor
{
    /// <summary>
    /// A fixed-size array reached through IArrayWrapper.
    /// </summary>
    public class ArrayWrapper<T> : IArrayWrapper<T>
    {
        private T[] items;

        public ArrayWrapper(int size)
        {
            items = new T[size];
        }

        public T this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }
    }
}
