/*
 * Lets a type turn itself into a JSON-ready object and fill itself back in, both through an
 * IJSONHelper.
 */
namespace ZalraDor
{
    public interface IJSONable
    {
        object JSONable(IJSONHelper jsonHelper);
        bool TryDeserialize(object jsonObject, IJSONHelper jsonHelper);
    }
}
