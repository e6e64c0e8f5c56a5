/*
 * Holds a language's two-letter code with its English and native names.
 */
namespace CyvaRia
{
    public class Language
    {
        public string Name { get; set; }
        public string NativeName { get; set; }
        public string Code { get; set; }
    }
}
