/*
 * Validates an object by running each validation attribute found on its public properties, then
 * its own IValidated check, and collects all errors into one new Notification. Attributes are
 * discovered once per type and cached, and each instance is bound to the property it decorates.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Dordavo.SmartDoorServiceTool.Library.Validations
{
    public static class Validator
    {
        /// <summary>
        /// Cached attribute instances are reused for every object of the same type, so each one's
        /// PropertyInfo stays bound to a single property.
        /// </summary>
        private static readonly Dictionary<System.Type, List<ValidationAttribute>> TypeValidationAttributeLookup = new Dictionary<System.Type, List<ValidationAttribute>>();

        public static Notification ValidateObject(object target)
        {
            var attributes = FindAttributes(target.GetType());

            var notification = new Notification();
            // Attribute checks run before the object's own IValidated check, so that check is
            // added after the attribute errors already recorded.
            foreach (var attribute in attributes)
            {
                attribute.Validate(target, notification);
            }

            (target as IValidated)?.Validate(notification);

            return notification;
        }

        private static List<ValidationAttribute> FindAttributes(System.Type type)
        {
            // A repeat call for the same type returns the cached list without using reflection
            // again.
            if (TypeValidationAttributeLookup.ContainsKey(type))
                return TypeValidationAttributeLookup[type];

            var validationElements = new List<ValidationAttribute>();
            // GetProperties returns only public properties, so attributes on non-public properties
            // are never run.
            var properties = type.GetProperties();
            foreach (var property in properties)
            {
                var attributes = property.GetCustomAttributes<ValidationAttribute>();
                foreach (var attribute in attributes)
                {
                    attribute.PropertyInfo = property;
                    validationElements.Add(attribute);
                }
            }
            TypeValidationAttributeLookup.Add(type, validationElements);
            return validationElements;
        }
    }
}
