/*
 * Message record attached to an element, with text, data, sound file, type and three flags. Both
 * Set overloads copy every field from a business or UI DTO, turn the flags into nullable ints
 * through BLL.Utils.Convert, and return this so they can be used inside ConvertAll. The GUID is
 * the DTO's unless newGuid asks for a new one.
 */
using System;
using System.Text;

namespace MT4.Model
{
    public class Message
    {
        public Message Set(BLL.dtoMessage message,bool newGuid)
        {
            ElementGuid = newGuid == false ? message.ElementGuid : Guid.NewGuid().ToString() ;
            MessageString = message.MessageString;
            MessageData = message.MessageData;
            SoundFile = message.SoundFile;
            bEnabled = BLL.Utils.Convert(message.bEnabled);
            Type = message.Type;
            bLastError = BLL.Utils.Convert(message.bLastError);
            bThisValue = BLL.Utils.Convert(message.bThisValue);

            // MessageId is copied as it is, even when newGuid gives the record a new ElementGuid.
            MessageId = message.MessageId;




            return this;
        }

        public Message Set(UxDto.uxDtoMessage message, bool newGuid)
        {
            ElementGuid = newGuid == false ? message.ElementGuid : Guid.NewGuid().ToString();
            MessageString = message.MessageString;
            MessageData = message.MessageData;
            SoundFile = message.SoundFile;
            bEnabled = BLL.Utils.Convert(message.bEnabled);
            Type = message.Type;
            bLastError = BLL.Utils.Convert(message.bLastError);
            bThisValue = BLL.Utils.Convert(message.bThisValue);

            MessageId = message.MessageId;




            return this;
        }

        public string ElementGuid { get; set; }
        public string MessageString { get; set; }
        public string MessageData { get; set; }
        public string SoundFile { get; set; }
        public int? bEnabled { get; set; }
        public string Type { get; set; }
        public int? bLastError { get; set; }
        public int? bThisValue { get; set; }
        public int MessageId { get; set; }

        public virtual Element Element { get; set; }
    }
}
