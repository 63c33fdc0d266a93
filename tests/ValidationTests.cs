/*
 * xUnit tests for Validator.ValidateObject and Notification: attribute rules and IValidated
 * messages are filed under their properties, the range rules keep inclusive bounds and want an
 * int, the file rules check that a file exists and that its name has firmware form, and
 * Notification sorts its messages and matches property names exactly. Small private classes carry
 * the attributes under test.
 */
using Dordavo.SmartDoorServiceTool.Library.Validations;
using System.IO;
using System.Linq;
using Xunit;

namespace Dordavo.Tests
{
    public class ValidationTests
    {
        /// <summary>
        /// The text each of the three range rules uses when a value falls outside its bounds.
        /// </summary>
        private const string OutOfRange = "The value is out of the valid range.";

        [Fact]
        public void ValidateObjectCollectsAttributeAndIValidatedMessages()
        {
            // 30 is the upper bound of 2 to 30 and passes.
            Assert.True(Validator.ValidateObject(new DoorSettings { OpenTime = 30, Speed = 5, Name = "front" }).IsValid);

            // OpenTime 1 lies below 2, Speed 11 above 10, and the empty Name trips the Validate
            // rule, giving one message for each property.
            var notification = Validator.ValidateObject(new DoorSettings { OpenTime = 1, Speed = 11, Name = "" });

            Assert.False(notification.IsValid);
            Assert.Equal(new[] { OutOfRange }, notification.GetMessages("OpenTime"));
            Assert.Equal(new[] { OutOfRange }, notification.GetMessages("Speed"));
            Assert.Equal(new[] { "A name is needed." }, notification.GetMessages("Name"));
        }

        [Fact]
        public void RangeRulesKeepInclusiveBoundsAndWantAnInt()
        {
            // 1 and 30 sit on their bounds; Percent 0 passes though it lies below 10, so the
            // percent rule lets 0 through.
            Assert.True(Validator.ValidateObject(new RangeSettings { Numeric = 1, Time = 30, Percent = 0 }).IsValid);

            // 10L is a long, so it fails on type though 10 is in range; Time 2 is the lower bound
            // and passes, and Percent 91 lies above 90.
            var notification = Validator.ValidateObject(new RangeSettings { Numeric = 10L, Time = 2, Percent = 91 });

            Assert.Equal(new[] { "The value has an invalid data type." }, notification.GetMessages("Numeric"));
            Assert.Empty(notification.GetMessages("Time"));
            Assert.Equal(new[] { OutOfRange }, notification.GetMessages("Percent"));
        }

        [Fact]
        public void FirmwareFileRulesCheckNameAndPresence()
        {
            // An empty path gets the "no file name" text rather than "does not exist", and a null
            // name is invalid.
            var empty = Validator.ValidateObject(new FileSettings { Path = "", Name = null });
            Assert.Equal(new[] { "No file name is given." }, empty.GetMessages("Path"));
            Assert.Equal(new[] { "The file name is invalid." }, empty.GetMessages("Name"));

            // A random name in the temp folder, so no file exists there.
            var missing = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // door_v1.2.hex has two version parts, where the example name door_v1.2.3.hex has
            // three.
            var wrong = Validator.ValidateObject(new FileSettings { Path = missing, Name = "door_v1.2.hex" });
            Assert.Equal(new[] { "The file does not exist: " + missing }, wrong.GetMessages("Path"));
            Assert.Equal(new[] { "The file name is not a firmware file name such as door_v1.2.3.hex." }, wrong.GetMessages("Name"));

            var existing = Path.GetTempFileName();
            try
            {
                // The folder part fw/ does not stop the name from passing.
                Assert.True(Validator.ValidateObject(new FileSettings { Path = existing, Name = "fw/door_v1.2.3.hex" }).IsValid);
            }
            finally
            {
                // Removes the temp file even when the assertion fails.
                File.Delete(existing);
            }
        }

        [Fact]
        public void NotificationOrdersMessagesAndMatchesExactNames()
        {
            var notification = new Notification();
            // Added out of order, with two messages for "b", so the expected list shows the
            // ordinal sort by property, then by text: "a" before "ab" before "b", and "b x" before
            // "b y".
            notification.AddMessage("b", "y");
            notification.AddMessage("ab", "w");
            notification.AddMessage("b", "x");
            notification.AddMessage("a", "z");

            Assert.Equal(new[] { "a z", "ab w", "b x", "b y" },
                notification.AllMessages.Select(message => message.PropertyName + " " + message.ErrorMessage));
            // "ab" is not returned for "a", so the lookup matches the whole name, not a prefix.
            Assert.Equal(new[] { "z" }, notification.GetMessages("a"));
        }

        private sealed class DoorSettings : IValidated
        {
            [OpenCloseTimeRangeValidation(2, 30)]
            public int OpenTime { get; set; }

            [NumericRangeValidation(1, 10)]
            public int Speed { get; set; }

            public string Name { get; set; }

            public void Validate(Notification notification)
            {
                // Null and empty names both fail.
                if (string.IsNullOrEmpty(this.Name))
                {
                    notification.AddMessage(nameof(this.Name), "A name is needed.");
                }
            }
        }

        private sealed class RangeSettings
        {
            [NumericRangeValidation(1, 10)]
            public object Numeric { get; set; }

            [OpenCloseTimeRangeValidation(2, 30)]
            public object Time { get; set; }

            [BelvolorPercentRangeValidation(10, 90)]
            public object Percent { get; set; }
        }

        private sealed class FileSettings
        {
            [ExistingFile]
            public string Path { get; set; }

            [ValidFirmwareFileName]
            public string Name { get; set; }
        }
    }
}
