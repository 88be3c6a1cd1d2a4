/*
 * What a listener receives: the data passed to Dispatch, which may be null.
 */
namespace Common.Event
{
    public interface IEvent
    {
        object Data
        {
            get;
        }
    }
}
