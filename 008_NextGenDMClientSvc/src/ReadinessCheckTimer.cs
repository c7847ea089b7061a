/*
 * Two one-shot timers run readiness-check actions after a delay. The first waits for the
 * configured restart delay. When it fires, it stops itself, may run the readiness-check app with
 * false, and, if readiness checks are enabled, starts a popup timer. The popup timer fires once
 * after a minute and runs the app with true if the setting is still on. The callbacks run on
 * thread-pool threads.
 */
using System.Threading;
using NextGenDMClientWebSvc;
using RENTADEX.Configuration;

namespace NextGenDMClientSvc
{
    public class ReadinessCheckTimer
    {
        #region Private Members
        /// <summary>
        /// Stop below disposes only the first timer; the popup timer ends its own lifetime when it
        /// fires.
        /// </summary>
        private ReadinessShowPopupTimer _rcShowPopupTimer;
        private Timer _readinessCheckTimer = null;
        private TimerCallback _readinessCheckTimerDelegate = null;
        #endregion Private Members

        #region Public Methods
        public void Start()
        {
            int ReadinessCheckTimeInSeconds = RENTADEX.Configuration.AppSettingsBase.ReadinessCheckOnRestartTimeDelay;
            // Converts the setting to milliseconds for the Timer's due time; for example, 30
            // becomes 30000.
            ReadinessCheckTimeInSeconds = ReadinessCheckTimeInSeconds * 1000;
            _readinessCheckTimerDelegate = new TimerCallback(ReadinessCheckTimerHandler);
            // Timeout.Infinite as the period makes it fire only once. Calling Start again
            // overwrites the field, so Stop then reaches only the newest timer.
            _readinessCheckTimer = new Timer(
                _readinessCheckTimerDelegate,           // main timer delegate
                null,                                   // no state object
                ReadinessCheckTimeInSeconds,            // waiting period before first call
                Timeout.Infinite);                      // wait only once.
        }

        /// <summary>
        /// A second call finds the field null and does nothing. Clearing both fields lets a later
        /// Start create a fresh pair.
        /// </summary>
        public void Stop()
        {
            if (_readinessCheckTimer != null)
            {
                _readinessCheckTimer.Dispose();
                _readinessCheckTimerDelegate = null;
                _readinessCheckTimer = null;
            }
        }

        #endregion Public Methods

        #region Protected Methods
        protected virtual void ReadinessCheckTimerHandler(object timerState)
        {
            // Disposes the one-shot timer first, so nothing but a new Start can invoke this
            // handler again.
            Stop();

            //Perform readiness check in silent after server restart
            if (WebSvcConfigHelper.UseReadinessCheck && WebSvcClassHelper.CanExecuteReadinessCheckAppInSilentMode)
            {
                // The silent run needs both the readiness setting and the helper's flag; the popup
                // below depends only on the setting.
                WebSvcClassHelper.ExecuteReadinessCheckApp(false);
            }

            //Show readiness check popup only if user has enabled it on the client
            if (WebSvcConfigHelper.UseReadinessCheck)
            {
                // Each run of this handler creates a new popup timer and replaces any earlier
                // reference.
                _rcShowPopupTimer = new ReadinessShowPopupTimer();
                _rcShowPopupTimer.Start();
            }
        }
        #endregion Protected Methods
    }

    public class ReadinessShowPopupTimer
    {
        #region Private Members
        private Timer _readinessCheckPopupTimer = null;
        private TimerCallback _readinessCheckTimerDelegate = null;
        #endregion Private Members

        #region Public Methods
        public void Start()
        {
            _readinessCheckTimerDelegate = new TimerCallback(ReadinessCheckPopupTimerHandler);

            // The fixed 60000 ms (one minute) delay is separate from the configured restart delay.
            _readinessCheckPopupTimer = new Timer(
                _readinessCheckTimerDelegate,           // main timer delegate
                null,                                   // no state object
                60000,     // waiting period before first call
                Timeout.Infinite);                      // wait only once.
        }

        public void Stop()
        {
            if (_readinessCheckPopupTimer != null)
            {
                _readinessCheckPopupTimer.Dispose();
                _readinessCheckTimerDelegate = null;
                _readinessCheckPopupTimer = null;
            }
        }

        #endregion Public Methods

        #region Protected Methods
        protected virtual void ReadinessCheckPopupTimerHandler(object timerState)
        {
            // Disposes its own timer before acting, as ReadinessCheckTimer's handler does.
            Stop();

            //Show readiness check popup only if user has enabled it on the client
            if (WebSvcConfigHelper.UseReadinessCheck)
            {
                // UseReadinessCheck is read again when the timer fires, so turning it off during
                // the minute prevents this run.
                WebSvcClassHelper.ExecuteReadinessCheckApp(true);
            }
        }
        #endregion Protected Methods
    }
}
