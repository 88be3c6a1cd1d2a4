namespace Common.Pool
{
    /// <summary>
    /// Makes the items of a pool, and shows or hides them as they are handed out or released.
    /// </summary>
    public interface ICreator<T>
    {
        T Create();

        void SetActive(T item, bool active);
    }
}
