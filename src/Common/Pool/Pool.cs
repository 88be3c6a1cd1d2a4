/*
 * Reuses items last-released-first; the creator activates each item handed out and deactivates
 * each one taken back.
 */
using System.Collections.Generic;

namespace Common.Pool
{
    /// <summary>
    /// Hands out released items again before it makes new ones.
    /// </summary>
    public class Pool<T>
    {
        private ICreator<T> mCreator;
        private Stack<T> mItems = new Stack<T>();

        public Pool(ICreator<T> creator)
        {
            mCreator = creator;
        }

        public T Create()
        {
            // The creator makes a new item only when the stack is empty, so the pool grows to the
            // largest number of items out at once.
            T item = mItems.Count > 0 ? mItems.Pop() : mCreator.Create();
            mCreator.SetActive(item, true);
            return item;
        }

        public void Release(T item)
        {
            mCreator.SetActive(item, false);
            mItems.Push(item);
        }
    }
}
