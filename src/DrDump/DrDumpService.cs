/*
 * Posts crash data as form fields to the base URL in DRDUMP_SERVICE_URL, with the method name
 * appended. SendAnonymousReportAsync starts a background post whose reply, the report id, is held
 * in _reportId. SendAdditionalDataAsync chains onto that task, so it must follow
 * SendAnonymousReportAsync on the same instance, or _reportId is null. It sends the extra data
 * tagged with that id, then raises SendRequestCompleted with the reply or the caught error. When
 * an owner control is given, the event is raised on that control's thread.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CrashReporterDotNET.DrDump
{
    public class DrDumpService
    {
        public delegate void SendRequestCompletedEventHandler(object sender, SendRequestCompletedEventArgs args);

        public class SendRequestCompletedEventArgs : AsyncCompletedEventArgs
        {
            public SendRequestCompletedEventArgs(Exception error, string result) : base(error, false, null)
            {
                Result = result;
            }

            public string Result { get; }
        }

        /// <summary>
        /// This is read once, when the instance is constructed, so later changes to the variable do
        /// not reach an existing instance. The method name is appended directly, so the address
        /// needs a trailing slash.
        /// </summary>
        readonly string _address = Environment.GetEnvironmentVariable("DRDUMP_SERVICE_URL");
        Task<string> _reportId;

        public event SendRequestCompletedEventHandler SendRequestCompleted;

        public void SendAnonymousReportAsync(Exception exception, string toEmail, Guid? applicationID)
        {
            var application = Assembly.GetEntryAssembly()?.GetName();
            // The exception's message is left out, so the report stays anonymous.
            _reportId = Task.Run(() => Post("SendAnonymousReport", new NameValueCollection
            {
                { "application", application?.Name + " " + application?.Version },
                { "applicationID", applicationID.ToString() },
                { "toEmail", toEmail },
                { "exceptionType", exception.GetType().FullName },
                { "stackTrace", exception.StackTrace }
            }));
        }

        public void SendAdditionalDataAsync(Control reportOwner, string extraData, string emailAddress,
            string userComments, byte[] screenShot)
        {
            _reportId.ContinueWith(reportId =>
            {
                SendRequestCompletedEventArgs args;
                try
                {
                    args = new SendRequestCompletedEventArgs(null, Post("SendAdditionalData", new NameValueCollection
                    {
                        { "id", reportId.GetAwaiter().GetResult() },
                        { "extraData", extraData },
                        { "email", emailAddress },
                        { "userComments", userComments },
                        { "screenShot", screenShot == null ? "" : Convert.ToBase64String(screenShot) }
                    }));
                }
                catch (Exception e)
                {
                    args = new SendRequestCompletedEventArgs(e, null);
                }
                Action raise = () => SendRequestCompleted?.Invoke(this, args);
                // BeginInvoke queues the event on the control's UI thread without waiting for
                // handlers to finish.
                if (reportOwner != null)
                    reportOwner.BeginInvoke(raise);
                else
                    raise();
            });
        }

        string Post(string method, NameValueCollection values)
        {
            using (var client = new WebClient())
                return Encoding.UTF8.GetString(client.UploadValues(_address + method, values));
        }
    }
}
