/*
 * Entity row naming one reserved word for a platform.
 */
namespace MT4.Model
{
    public partial class ReservedWord
    {
        public string Platform { get; set; }
        public string Value { get; set; }
    }
}
