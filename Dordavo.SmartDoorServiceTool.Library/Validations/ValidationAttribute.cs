/*
 * Base class for property validators: the public Validate reads the property by reflection and
 * hands its value to the subclass's protected check.
 */
using System;

namespace Dordavo.SmartDoorServiceTool.Library.Validations
{
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class ValidationAttribute : Attribute
    {
        protected abstract void Validate(object target, object rawValue, Notification notification);

        /// <summary>
        /// This must be set before any other member is used; Validator assigns it when it first
        /// scans a type.
        /// </summary>
        public System.Reflection.PropertyInfo PropertyInfo { get; set; }

        public string PropertyName => PropertyInfo.Name;

        public void Validate(object target, Notification notification)
        {
            var value = PropertyInfo.GetValue(target);
            Validate(target, value, notification);
        }

        protected void AddMessage(Notification notification, string errorMessage)
        {
            notification.AddMessage(PropertyInfo.Name, errorMessage);
        }
    }
}
