/*
 * Carries the fields parsed from one terminal response. Approved is internal, so only this
 * assembly reads it, while Busy is set only when the status byte is 3.
 */
namespace AlriLia.ProcessingResponse
{
    public class ResponseCode
    {
        internal bool Approved { get; set; }

        public bool Busy { get; set; }

        public string RRN { get; set; }

        public byte FlagCancel { get; set; }

        public byte TypeOperation { get; set; }

        public decimal Summa { get; set; }

        public int Currency { get; set; }

        public string Pan { get; set; }

        public string UserDatas { get; set; }

        public long UN {get; set;}

        public string Time { get; set; }

    }
}
