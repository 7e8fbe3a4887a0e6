/*
 * Temporarily sets the manager's OnLine flag for the span of a using block: the constructor saves
 * the current value and applies the requested one, and Dispose puts the saved value back.
 */
using System;

namespace Sage.EdiPostFront
{
    class EdiPostFrontManagerOnlineContext : IDisposable
    {
        private readonly bool _onlineValue;
        private readonly EdiPostFrontManager _postFrontManager;

        public EdiPostFrontManagerOnlineContext(EdiPostFrontManager manager, bool online)
        {
            _postFrontManager = manager;
            // The previous flag is read before it is overwritten, so nested contexts restore in
            // reverse order.
            _onlineValue = _postFrontManager.OnLine;
            _postFrontManager.OnLine = online;
        }
        #region IDisposable Support
        private bool disposedValue = false; // Pour détecter les appels redondants

        protected virtual void Dispose(bool disposing)
        {
            // Guard so a second Dispose call does not restore the flag again.
            if (!disposedValue)
            {
                if (disposing)
                {
                    _postFrontManager.OnLine = _onlineValue;
                }
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
