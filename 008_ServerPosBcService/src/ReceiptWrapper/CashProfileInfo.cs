/*
 * Holds a cash profile's number and name, both set by the constructor and read-only afterwards.
 */
namespace ServerPosBcService.ReceiptWrapper
{
    /// <summary>
    /// Профиль кассы в списке выбора.
    /// </summary>
    public class CashProfileInfo
    {
        public CashProfileInfo(int profileId, string profileName)
        {
            ProfileId = profileId;
            ProfileName = profileName;
        }

        public int ProfileId { get; }
        public string ProfileName { get; }
    }
}
