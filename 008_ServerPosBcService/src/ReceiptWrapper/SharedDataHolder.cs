/*
 * Lazily created singleton for one process-wide DataHolder. A single lock object guards it, and
 * ReceiptWrapperBase.Init also takes that lock, so its null check and the initialization happen as
 * one step.
 */
using System;
using System.Collections;

using QuaneRen.MP2003.CashDesk.CashDeskSys.DataBaseGateway;
using QuaneRen.MP2003.DataProviders;
using QuaneRen.Globals;
namespace ServerPosBcService.ReceiptWrapper
{
    class SharedDataHolder
    {
        public static readonly object Guard = new object();
        private static SharedDataHolder _instance;
        private static DataHolder _dataHolder;

        private SharedDataHolder()
        {
        }

        public static SharedDataHolder Instance
        {
            get
            {
                lock (Guard)
                {
                    return _instance ?? (_instance = new SharedDataHolder());
                }
            }
        }

        public DataHolder DataHolder
        {
            get { return _dataHolder; }
        }

        /// <summary>
        /// Does nothing once a holder exists. If connecting fails, the error is logged and the
        /// field is reset to null, so a later call can try again.
        /// </summary>
        public void InitDataHolder(Hashtable dbParam)
        {
            lock (Guard)
            {
                if (_dataHolder != null)
                    return;
                try
                {
                    _dataHolder = DataHolder.GetUniqueInstance();
                    _dataHolder.Connect(dbParam);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    _dataHolder = null;
                }
            }
        }

        /// <summary>
        /// Needs a successful InitDataHolder first; the refresh runs under the same lock.
        /// </summary>
        public void RefreshConnection()
        {
            lock (Guard)
            {
                _dataHolder.RefreshConnection();
            }
        }
    }
}
