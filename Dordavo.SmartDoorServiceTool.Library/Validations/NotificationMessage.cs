using System;

namespace Dordavo.SmartDoorServiceTool.Library.Validations
{
    /// <summary>
    /// One message of a Notification. Messages order by property name, then by message text.
    /// </summary>
    public class NotificationMessage : IComparable<NotificationMessage>
    {
        public NotificationMessage(string propertyName, string errorMessage)
        {
            this.PropertyName = propertyName;
            this.ErrorMessage = errorMessage;
        }

        public string PropertyName { get; }

        public string ErrorMessage { get; }

        public int CompareTo(NotificationMessage other)
        {
            var result = string.CompareOrdinal(this.PropertyName, other.PropertyName);
            return result != 0 ? result : string.CompareOrdinal(this.ErrorMessage, other.ErrorMessage);
        }
    }
}
