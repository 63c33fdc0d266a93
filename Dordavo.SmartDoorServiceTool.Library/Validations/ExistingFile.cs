/*
 * Reports an error when the property's path is blank or names no existing file, and adds nothing
 * otherwise.
 */
using System.IO;

namespace Dordavo.SmartDoorServiceTool.Library.Validations
{
    public class ExistingFile : ValidationAttribute
    {
        protected override void Validate(object target, object rawValue, Notification notification)
        {
            // A non-string value becomes null here and is reported as an empty file name.
            var fullPath = rawValue as string;
            if (string.IsNullOrWhiteSpace(fullPath))
            {
                AddMessage(notification, I18n.Validations.EmptyFileName);
            }
            else if (!File.Exists(fullPath))
            {
                AddMessage(notification, I18n.Validations.FileDoesNotExists + $": {fullPath}");
            }
        }
    }
}
