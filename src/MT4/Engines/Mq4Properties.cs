/*
 * Reports fixed file extensions: "mq4" for both Extension and TextExtension, and "ex4" for
 * BinaryExtension.
 */
using ExtensionInterfaces;

namespace MT4.Engines
{
    public class Mq4Properties : IEngineProperties
    {
        public string Extension
        {
            get { return "mq4"; }
        }

        public string TextExtension
        {
            get { return "mq4"; }
        }

        public string BinaryExtension
        {
            get { return "ex4"; }
        }


    }
}
