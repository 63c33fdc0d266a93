/*
 * Checks that an int-valued property lies within an inclusive range whose bounds are given as
 * doubles.
 */
using System;

namespace Dordavo.SmartDoorServiceTool.Library.Validations
{
    public class NumericRangeValidationAttribute : ValidationAttribute
    {
        private readonly double min;
        private readonly double max;

        public NumericRangeValidationAttribute(double min, double max)
        {
            this.min = min;
            this.max = max;
        }

        protected override void Validate(object target, object rawValue, Notification notification)
        {
            var value = 0.0;
            try
            {
                // Only a boxed int unboxes here, and it is then widened to double; a boxed double
                // or any other type goes to the catch.
                value = (int)rawValue;
            }
            catch (InvalidCastException)
            {
                AddMessage(notification, I18n.Validations.InvalidDataType);
                return;
            }

            // Both bounds count as valid: with min 1 and max 5, 1 and 5 pass, while 0 and 6 fail.
            if (value < min || value > max)
            {
                AddMessage(notification, I18n.Validations.InvalidValueRange);
            }
        }
    }
}
