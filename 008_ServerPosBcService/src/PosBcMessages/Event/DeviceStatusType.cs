using System.Linq;

namespace ServerPosBcService.PosBcMessages.Event
{
    // High-level categories of device status notifications sent by the POS service
    public enum DeviceStatusType
    {
        /// <summary>
        /// Members carry no explicit values, so each takes its declaration position starting at
        /// zero; inserting or reordering shifts every later value.
        /// </summary>
        ReleasingSessionResources,       // The service is releasing resources associated with a POS session
        ConnectingToPos,                 // Service is connecting to the POS
        ConnectedToPos,                  // Service has connected to the POS
        ReleasingPosResources,           // The POS is releasing resources
        /// <summary>
        /// The misspelled name is part of the enum's public surface; renaming it changes any
        /// name-based serialization or lookup.
        /// </summary>
        PosResourcesInitislized,         // The POS has initialized resources
        PosConnectionLost,               // The POS connection has been lost
        PosConnectionRestored,           // The POS connection has been restored
        PosSessionReady,                 // The POS session is ready
        PosSessionSwitchbackCancelled,   // Session switchback caused the session operation to be cancelled
        WaitingForPinpadInput,           // POS is waiting on the POS Pinpad
        WaitingForSignature,             // POS is waiting on Payment signature
        WaitingForHostResponse,          // POS is waiting for a response from the payment host
        WaitingForCardSwipe,             // POS is waiting for a swipe card
        RecoveryError                    // POS has being in error state trying to recorver
    };
}
