/*
 * Names the three kinds of message: request, response and event.
 */
namespace ServerPosBcService.PosBcMessages
{
    public enum MessageType
    {
        Request,
        Response,
        Event
    }
}
