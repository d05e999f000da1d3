// Stand-in for the host program's interface assembly (Obvivia.Interfaces.MediaExchange), which
// can't be had here: only the members that the connector calls, and those a host needs.
using System;
using System.Threading;
using System.Windows.Forms;

namespace Obvivia.Interfaces.MediaExchange
{
    /// <summary>
    /// One invoke request being served; DoWork runs on a thread of its own.
    /// </summary>
    public abstract class MediaOperation
    {
        protected MediaController controller;
        protected MediaStream[] lstResults;
        private string sID;
        private Thread objThread;

        public MediaOperation(MediaController Host, string TargetID)
        {
            controller = Host;
            sID = TargetID;
        }

        protected abstract void DoWork();

        protected virtual void OnCancel()
        {
        }

        public virtual void Show()
        {
        }

        public string OperationID
        {
            get { return sID; }
        }

        public MediaStream[] Results
        {
            get { return lstResults; }
        }

        public void Start()
        {
            objThread = new Thread(delegate()
            {
                try
                {
                    DoWork();
                }
                catch (Exception ex)
                {
                    controller.PostMessageToHost(ex, true);
                }
            });
            objThread.SetApartmentState(ApartmentState.STA);
            objThread.Start();
        }

        public bool Wait(int Milliseconds)
        {
            return objThread.Join(Milliseconds);
        }

        public void Cancel()
        {
            OnCancel();
        }

        protected void HelperShowForm(Form Target)
        {
            RunOnForm(Target, delegate { Target.Activate(); Target.BringToFront(); });
        }

        protected void HelperCloseForm(Form Target)
        {
            RunOnForm(Target, delegate { Target.Close(); });
        }

        private static void RunOnForm(Form Target, MethodInvoker Action)
        {
            try
            {
                if (Target != null && !Target.IsDisposed && Target.IsHandleCreated)
                {
                    Target.BeginInvoke(Action);
                }
            }
            catch (Exception ex)
            {
                MediaErrorLog.Log(ex);
            }
        }
    }
}
