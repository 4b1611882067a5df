/*
 * Base for view controllers. It raises property change notifications and holds an error message
 * whose visibility follows its text.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Windows;
using Syteto.SQLTester.DataModel;
using Syteto.SQLTester.Support;

namespace Syteto.SQLTester.UI
{
    public class UIControllerBase : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes a comma-separated list, so "A,B" raises two events; names are not trimmed. The
        /// handler is copied first, so an unsubscribe between the test and the call cannot make it
        /// null.
        /// </summary>
        protected void NotifyPropertyChange(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                var names = propertyName.Split(',');
                foreach (var name in names)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }
        }

        private string errorMessage;

        public string ErrorMessageText
        {
            get
            {
                return errorMessage;
            }
            // Both names are raised because ErrorMessageVisibility is computed from this text, and
            // a null or empty text collapses it.
            set
            {
                errorMessage = value;
                NotifyPropertyChange("ErrorMessageText");
                NotifyPropertyChange("ErrorMessageVisibility");
            }
        }

        public Visibility ErrorMessageVisibility
        {
            get
            {
                return string.IsNullOrEmpty(errorMessage)
                       ? Visibility.Collapsed
                       : Visibility.Visible;
            }
        }
    }
}
