/*
 * Declares delegates taking an object key and value, and a message string.
 */
using System.Net.Sockets;

namespace LorveRel
{
    internal delegate void EventSaveCache(object key, object value);
}

namespace LorveRel.Net
{
    public delegate void evSocket(string pcMsgs);
}
