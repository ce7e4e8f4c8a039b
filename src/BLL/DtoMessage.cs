/*
 * Carries one message of an element and converts it both ways with the stored model: Model builds
 * a new model from the fields, and Set copies a model in and returns this.
 */
namespace BLL
{
    public class dtoMessage : IModel<MT4.Model.Message, dtoMessage>
    {
        public string ElementGuid;
        public string MessageString;
        public string MessageData;
        public string SoundFile;
        public bool bEnabled;
        public string Type;
        public bool bLastError;
        public bool bThisValue;
        public int MessageId;

        public MT4.Model.Message Model
        {
            get
            {
                // The three flags are stored as numbers: true becomes 1 and false becomes 0.
                return new MT4.Model.Message
                {
                    ElementGuid = ElementGuid,
                    MessageString = MessageString,
                    MessageData = MessageData,
                    SoundFile = SoundFile,
                    bEnabled = Utils.Convert(bEnabled),
                    Type = Type,
                    bLastError = Utils.Convert(bLastError),
                    bThisValue = Utils.Convert(bThisValue),
                    MessageId = MessageId
                };
            }
        }

        public dtoMessage Set(MT4.Model.Message model)
        {
            ElementGuid = model.ElementGuid;
            MessageString = model.MessageString;
            MessageData = model.MessageData;
            SoundFile = model.SoundFile;
            // On the way in, any positive stored value reads as true and null or zero as false, so
            // a stored 2 becomes true and is written back as 1.
            bEnabled = Utils.Convert(model.bEnabled);
            Type = model.Type;
            bLastError = Utils.Convert(model.bLastError);
            bThisValue = Utils.Convert(model.bThisValue);
            MessageId = model.MessageId;
            return this;
        }
    }
}
