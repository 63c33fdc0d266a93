/*
 * Collects validation errors as pairs of property name and message; the object counts as valid
 * only while no message has been added.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dordavo.SmartDoorServiceTool.Library.Validations
{
    public class Notification
    {
        private readonly List<NotificationMessage> notificationMessages = new List<NotificationMessage>();

        public NotificationMessage[] AllMessages
        {
            get
            {
                // The stored list is sorted in place on every read, so a later GetMessages call
                // also sees sorted order; the returned array is a copy.
                notificationMessages.Sort();
                return notificationMessages.ToArray();
            }
        }

        public bool IsValid => notificationMessages.Count == 0;

        public void AddMessage(string propertyName, string errorMessage)
        {
            notificationMessages.Add(new NotificationMessage(propertyName, errorMessage));
        }

        public string[] GetMessages(string propertyName)
        {
            // Names are matched with exact, case-sensitive string equality, and an empty array is
            // returned when none match.
            return notificationMessages
                .Where(message => message.PropertyName == propertyName)
                .Select(message => message.ErrorMessage)
                .ToArray();
        }
    }
}
