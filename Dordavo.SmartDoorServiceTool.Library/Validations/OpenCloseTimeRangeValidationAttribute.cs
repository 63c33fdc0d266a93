/*
 * Checks an int-valued property against an inclusive range of doubles, using the same cast and
 * comparison as the numeric range check.
 */
using System;

namespace Dordavo.SmartDoorServiceTool.Library.Validations
{
    public class OpenCloseTimeRangeValidationAttribute : ValidationAttribute
    {
        private readonly double max;
        private readonly double min;

        public OpenCloseTimeRangeValidationAttribute(double min, double max)
        {
            this.min = min;
            this.max = max;
        }

        protected override void Validate(object target, object rawValue, Notification notification)
        {
            var value = 0.0;
            try
            {
                // Fractional bounds still apply to whole numbers: with min 0.5 and max 2.5, 0 and
                // 3 fail while 1 and 2 pass.
                value = (int)rawValue;
            }
            catch (InvalidCastException)
            {
                AddMessage(notification, I18n.Validations.InvalidDataType);
                return;
            }

            if (value < min || value > max)
            {
                AddMessage(notification, I18n.Validations.InvalidValueRange);
            }
        }
    }
}
