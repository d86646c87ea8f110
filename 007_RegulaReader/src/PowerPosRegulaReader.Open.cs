using System;
using QuaneRen.Globals;

namespace RegulaReader
{
    public partial class PowerPosRegulaReader
    {
        #region Открытие считывателя

        /// <summary>
        /// Runs on the thread that Open starts: creates the reader with the frequency divider, hooks its
        /// result callback and only then connects it, so no result is lost. A failure is logged, and the
        /// reader stays unset.
        /// </summary>
        private void StartOpen()
        {
            try
            {
                lock (_lockDriver)
                {
                    var reader = new READERDEMO.RegulaReader();
                    reader.FrequencyDivider = _frequencyDivider;
                    reader.ResultReadyXml += OnResultReadyXml;
                    reader.Connect();
                    _mRegulaReader = reader;
                }
            }
            catch (Exception e)
            {
                Log.Write(e, DeviceFriendlyName);
            }
        }

        #endregion
    }
}
