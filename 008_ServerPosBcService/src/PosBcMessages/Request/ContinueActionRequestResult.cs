namespace ServerPosBcService.PosBcMessages.Request
{
    /// <summary>
    /// Carries only the shared operator, request and callback fields.
    /// </summary>
    public class ContinueActionRequestResult : BaseRequestResult
    {
    }
}
