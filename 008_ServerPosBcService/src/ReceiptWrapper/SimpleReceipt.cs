/*
 * Concrete wrapper over the market's current receipt. The base constructor runs first and sets up
 * the shared DataHolder. This constructor then captures Market.CurrentReceipt as it is at that
 * moment, resets the current slot number to 0 and subscribes to DomainCommon messages, so domain
 * errors reach DomainMessageFlag.
 */
using QuaneRen.MP2003.CashDesk.CashDeskSys.Domain;
using QuaneRen.MP2003.Globals.CashDesk;
using System;

namespace ServerPosBcService.ReceiptWrapper
{
    public sealed class SimpleReceipt : ReceiptWrapperBase
    {
        private Receipt _receipt;
        private bool _isStartTransaction;

        public SimpleReceipt(SystemType systemType, DomainCommon domainCommon) : base(null, systemType, domainCommon)
        {
            var receipt = CashDeskDomainService.GetUniqueInstance().Market.CurrentReceipt;
            CashDeskDomainService.GetUniqueInstance().Market.CurrentSlotNumber = 0;
            DomainCommon = domainCommon;
            DomainCommon.MessageEvent += this.OnDomainMessageEvent;
            _receipt = receipt;
        }

        protected override Receipt Receipt
        {
            get { return _receipt; }
        }

        public DateTime? ClientBirthdate { get; set; }

        protected override void SetReceiptToNull()
        {
            _receipt = null;
        }

        /// <summary>
        /// The value is stored before the shift-block check, so it stays set even when the setter
        /// throws.
        /// </summary>
        public bool IsStartTransaction
        {
            get => _isStartTransaction;
            set
            {
                _isStartTransaction = value;
                if (CashDeskDomainService.GetUniqueInstance().IsBlockReceiptOpening)
                {
                    throw new QuaneRen.MP2003.Globals.MPException("Нужно закрыть смену!");
                }
            }
        }
    }
}
