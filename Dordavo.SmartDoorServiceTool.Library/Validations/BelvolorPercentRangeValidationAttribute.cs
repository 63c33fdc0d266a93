/*
 * Checks that an int property lies within a fixed inclusive range, but accepts zero without
 * checking the range at all.
 */
using System;

namespace Dordavo.SmartDoorServiceTool.Library.Validations
{
    public class BelvolorPercentRangeValidationAttribute : ValidationAttribute
    {
        private readonly int min;
        private readonly int max;

        public BelvolorPercentRangeValidationAttribute(int min, int max)
        {
            this.min = min;
            this.max = max;
        }

        protected override void Validate(object target, object rawValue, Notification notification)
        {
            var value = 0;
            try
            {
                // Only a boxed int unboxes here; any other boxed type ends in the catch below and
                // is reported as an invalid data type.
                value = (int)rawValue;
            }
            catch (InvalidCastException)
            {
                AddMessage(notification, I18n.Validations.InvalidDataType);
                return;
            }

            // Zero skips the bounds: with min 10 and max 90, 0 passes, 5 fails and 90 passes.
            if (value == 0)
                return;

            if (value < min || value > max)
            {
                AddMessage(notification, I18n.Validations.InvalidValueRange);
            }
        }
    }
}
