/*
 * Requires the property's path to end in a .hex file name that carries a three-part version after
 * an underscore and V.
 */
using System.IO;
using System.Text.RegularExpressions;

namespace Dordavo.SmartDoorServiceTool.Library.Validations
{
    public class ValidFirmwareFileName : ValidationAttribute
    {
        protected override void Validate(object target, object rawValue, Notification notification)
        {
            // The directory part is dropped first, so only the final name is tested; a null or
            // non-string value yields null here.
            var filename = Path.GetFileName(rawValue as string);
            if (string.IsNullOrEmpty(filename))
            {
                AddMessage(notification, I18n.Validations.InvalidFilename);
            }
            else if (!Regex.IsMatch(filename, @"(?:.*)_[Vv](?<Major>\d+)\.(?<Minor>\d+)\.(?<Rev>\d+)\.hex$"))
            {
                // For example, door_V1.2.3.hex passes, while door_V1.2.hex fails and
                // door_V1.2.3.HEX fails because the extension match is case-sensitive.
                AddMessage(notification, I18n.Validations.InvalidFirmwareFileName);
            }
        }
    }
}
