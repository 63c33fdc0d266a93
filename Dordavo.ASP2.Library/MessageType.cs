namespace Dordavo.ASP2.Library
{
    /// <summary>
    /// Each value is the ASCII character that marks the message type on the wire.
    /// </summary>
    public enum MessageType
    {
        // Get Command
        RCOM = 'R',

        //Get Data
        RDAT = 'D',

        //Write Command
        WCOM = 'W',

        //Write Data
        WDAT = 'C',

        //Slave Error
        ERROR = 'E',

        //Token Command
        TCOM = 'T',

        //ToKen Confirm
        TCNF = 'U'
    };
}
