/*
 * Runs actions on tasks in two modes: fire-and-forget, where a fault is shown in a message box, or
 * started and then polled while the UI message loop keeps running. StartAndWait chains Start with
 * wait set and then Wait, so a fault is rethrown to the caller instead of shown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CrashReporterDotNET
{
    public static class TaskHelper
    {
        public static void StartAndWait(Action action, TaskCreationOptions opcje = TaskCreationOptions.None)
        {
            Wait(Start(action, opcje, true));
        }
        public static Task Start(Action action, TaskCreationOptions opcje = TaskCreationOptions.None, bool wait = false)
        {
            if (!wait)
            {
                // The returned task is the fault-only continuation, so it ends as canceled when
                // the action succeeds.
                return Task.Factory.StartNew(action, opcje).ContinueWith((c) =>
                {
                    MessageBox.Show(c.Exception.InnerException.ToString());
                }, TaskContinuationOptions.OnlyOnFaulted);
            }
            else
            {
                return Task.Factory.StartNew(action, opcje);
            }
        }
        /// <summary>
        /// Wait for task to complete, don't freeze at active waiting.
        /// </summary>
        /// <param name="tsk"></param>
        public static void Wait(Task tsk)
        {
            while (tsk.IsCompleted == false)
            {
                // Pumping messages keeps the UI responsive during the one-millisecond polling
                // loop.
                Application.DoEvents();
                Thread.Sleep(1);
            }
            if (tsk.IsFaulted)
            {
                // The AggregateException wrapper is dropped, and only its first inner exception is
                // rethrown.
                throw tsk.Exception.InnerException;
            }
        }
    }
}
