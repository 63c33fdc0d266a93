/*
 * Reads five command-line arguments into a DoorSettings object, validates it with
 * Validator.ValidateObject and prints the verdict, then each message as property and text.
 * DoorSettings carries range, file-existence and firmware-name attributes on its properties, and
 * its IValidated.Validate adds one rule across two properties; as the tests show, ValidateObject
 * gathers both kinds of message into one Notification.
 */
using Dordavo.SmartDoorServiceTool.Library.Validations;
using System;

namespace ValidationExample
{
    /// <summary>
    /// Door settings with each validation attribute, and one rule of its own through IValidated.
    /// </summary>
    public class DoorSettings : IValidated
    {
        /// <summary>
        /// Typed object so that a value can be either an int or the raw text Number left unparsed.
        /// </summary>
        [NumericRangeValidation(1, 10)]
        public object Speed { get; set; }

        [OpenCloseTimeRangeValidation(2, 30)]
        public object OpenTime { get; set; }

        [OpenCloseTimeRangeValidation(2, 30)]
        public object CloseTime { get; set; }

        [BelvolorPercentRangeValidation(10, 90)]
        public object BelvolorPercent { get; set; }

        /// <summary>
        /// Each of the two attributes checks the path on its own and adds its own message.
        /// </summary>
        [ExistingFile]
        [ValidFirmwareFileName]
        public string FirmwareFile { get; set; }

        public void Validate(Notification notification)
        {
            // Compares only when both times are ints; open 10 and close 5 adds a message under
            // CloseTime, while equal times pass.
            if (this.OpenTime is int open && this.CloseTime is int close && close < open)
            {
                notification.AddMessage(nameof(this.CloseTime), "The close time must not be shorter than the open time.");
            }
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exactly five arguments are needed; anything else prints usage and returns 2.
            if (args.Length != 5)
            {
                Console.Error.WriteLine("usage: ValidationExample <speed> <open-time> <close-time> <belvolor-percent> <firmware-file>");
                return 2;
            }
            var settings = new DoorSettings
            {
                Speed = Number(args[0]),
                OpenTime = Number(args[1]),
                CloseTime = Number(args[2]),
                BelvolorPercent = Number(args[3]),
                FirmwareFile = args[4]
            };

            var notification = Validator.ValidateObject(settings);

            Console.WriteLine(notification.IsValid ? "valid" : "invalid");
            foreach (var message in notification.AllMessages)
            {
                Console.WriteLine("{0}: {1}", message.PropertyName, message.ErrorMessage);
            }
            // Returns 0 for invalid settings too; only the printed verdict tells them apart.
            return 0;
        }

        /// <summary>
        /// A whole number becomes an int; other text stays text, which the range rules report as
        /// an invalid data type.
        /// </summary>
        private static object Number(string text)
        {
            int value;
            // "5" becomes a boxed 5, while "5.0" or "fast" stays a string.
            return int.TryParse(text, out value) ? (object)value : text;
        }
    }
}
