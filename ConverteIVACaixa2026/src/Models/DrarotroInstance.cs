/*
 * Data holder for a named server entry; ToString shows 'Name (Server)', and GetServerOnly turns a
 * null Server into an empty string.
 */
namespace ConverteIVACaixa2026.Models
{
    /// <summary>
    /// Represents a registered Drarotro instance.
    /// </summary>
    public class DrarotroInstance
    {
        public string Name { get; set; }
        public string Server { get; set; }
        public string Database { get; set; }

        public override string ToString() => $"{Name} ({Server})";

        public string GetServerOnly() => Server ?? string.Empty;
    }
}
