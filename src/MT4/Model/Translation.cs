/*
 * Entity row mapping original text to translated text for a culture, with context notes.
 */
namespace MT4.Model
{
    public partial class Translation
    {
        public string OriginalText { get; set; }
        public string TranslatedText { get; set; }
        public string ContextNotes { get; set; }
        public string Culture { get; set; }
    }
}
