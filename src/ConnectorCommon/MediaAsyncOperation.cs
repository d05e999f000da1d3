/*
 * Base for a background operation: Start runs OnStart on the caller's thread, then runs
 * DoOperation on a new below-normal-priority thread. State goes one way, from NotStarted to
 * Running and then to Complete, Aborted or Canceled; each change is made under objLock, so the
 * first of these wins and raises Changed. Cancel only sets a flag and the state, so the worker
 * keeps running unless DoOperation checks CancelRequested. When it returns after a cancel,
 * Complete does nothing because the state is no longer Running.
 */
using System;
using System.Threading;

namespace Obvivia.ConnectorCommon
{
    public abstract class MediaAsyncOperation
    {
        public enum State
        {
            NotStarted, Running, Complete, Aborted, Canceled
        }

        #region Thread-sensitive virtuals
        /// <summary>
        /// Runs on the caller's thread before the worker exists; an exception here aborts the
        /// operation.
        /// </summary>
        protected virtual void OnStart()
        {
        }

        /// <summary>
        /// Runs on the worker thread; returning completes the operation and throwing aborts it with
        /// that exception.
        /// </summary>
        protected virtual void DoOperation()
        {
        }
        #endregion

        #region Private Members
        private string sTitle = string.Empty;
        private State nState = State.NotStarted;
        private float nPercent = 0;
        private bool bCancelRequested = false;
        private object objLock = new object();
        private Exception exError = null;
        private Thread objThread;

        public event EventHandler Changed;
        /// <summary>
        /// Raised on whichever thread changed the value, often the worker, and under objLock for
        /// state changes; exceptions from handlers are swallowed.
        /// </summary>
        protected void SignalChanged()
        {
            try
            {
                if (Changed != null)
                {
                    Changed(this, System.EventArgs.Empty);
                }
            }
            catch
            {
            }
        }
        #endregion

        #region Public Methods
        public State CurrentState
        {
            get { return nState; }
        }

        /// <summary>
        /// One-shot: a second call throws, and so does a call after Cancel, since Cancel is
        /// accepted from NotStarted.
        /// </summary>
        public void Start()
        {
            lock (objLock)
            {
                if (nState != State.NotStarted)
                {
                    throw new Exception("Bad state");
                }
                nState = State.Running;
            }

            try
            {
                OnStart();

                ThreadStart ts = new ThreadStart(MainThread);
                objThread = new Thread(ts);
                objThread.Name = "ShutterflyUpload";
                objThread.Priority = ThreadPriority.BelowNormal;
                objThread.Start();
            }
            catch (Exception ex)
            {
                Abort(ex);
                KillThread();
            }
        }

        /// <summary>
        /// Waits up to 100 seconds for the worker to finish before forcing it; any exception here
        /// is swallowed and clears objThread.
        /// </summary>
        private void KillThread()
        {
            try
            {
                Thread T = objThread;
                // The worker's own thread is ending anyway, and a Join on it could only time out.
                if (T == null || T == Thread.CurrentThread)
                {
                    return;
                }
                if (!T.Join(1000 * 100))    //  100 seconds
                {
                    T.Abort();  //  Not clean, but sometimes ABSOLUTELY needed
                }
            }
            catch
            {
                objThread = null;
            }
        }

        private void MainThread()
        {
            try
            {
                DoOperation();
                Complete();
                objThread = null;
            }
            catch (Exception ex)
            {
                Abort(ex);
            }
        }

        /// <summary>
        /// Records the error only while Running, but always calls KillThread, so calling it from
        /// another thread can block while the worker is still alive.
        /// </summary>
        public virtual void Abort(Exception ex)
        {
            lock (objLock)
            {
                if (nState == State.Running)
                {
                    exError = ex;
                    nState = State.Aborted;
                    SignalChanged();
                }
            }
            KillThread();
        }

        public virtual void Complete()
        {
            lock (objLock)
            {
                if (nState == State.Running)
                {
                    nState = State.Complete;
                    SignalChanged();
                }
            }
        }

        /// <summary>
        /// Sets the flag and the Canceled state without waiting for the worker.
        /// </summary>
        public virtual void Cancel()
        {
            lock (objLock)
            {
                if (nState == State.NotStarted
                    || nState == State.Running)
                {
                    bCancelRequested = true;
                    nState = State.Canceled;
                    SignalChanged();
                }
            }
        }

        public bool CancelRequested
        {
            get { return bCancelRequested; }
            set { bCancelRequested = value; }
        }

        /// <summary>
        /// Clamps to the range 0 to 1, so 1.5 is stored as 1 and -0.2 as 0; Changed is raised on
        /// every set, even when the value doesn't change.
        /// </summary>
        public float Percent
        {
            get
            {
                return nPercent;
            }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                if (value > 1)
                {
                    value = 1;
                }
                nPercent = value;
                SignalChanged();
            }
        }

        public string Title
        {
            get { return sTitle; }
            set
            {
                sTitle = value;
                SignalChanged();
            }
        }
        #endregion
    }
}
