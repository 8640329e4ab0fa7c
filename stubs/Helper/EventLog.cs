// Stand-in for the host program's Helper assembly: the log panel of a document.
using System.Windows.Controls;
using ReflectionStudio.Core.Events;

namespace IntexReportStudio.UserControls
{
    public class EventLog : ListBox
    {
        /// <summary>
        /// Shows the message as a line of its own.
        /// </summary>
        public void OnMessage(object sender, MessageEventArgs e)
        {
            Items.Add(e.Message);
        }
    }
}
