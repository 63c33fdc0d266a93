/*
 * Lets an object add its own checks to the Notification after the attribute checks have run.
 */
namespace Dordavo.SmartDoorServiceTool.Library.Validations
{
    public interface IValidated
    {
        void Validate(Notification notification);
    }
}
