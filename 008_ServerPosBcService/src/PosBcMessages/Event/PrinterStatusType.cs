/*
 * Printer status values, mostly paired as a fault and its recovery.
 */
namespace ServerPosBcService.PosBcMessages.Event
{
    public enum PrinterStatusType
    { 
        Initialized,
        CoverOpen,
        CoverOk,
        Offline,
        Online,
        PaperEmpty,
        PaperOk
    };
}
