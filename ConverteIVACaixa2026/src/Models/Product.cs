namespace ConverteIVACaixa2026.Models
{
    /// <summary>
    /// Represents a Drarotro product line / version.
    /// </summary>
    public class Product
    {
        public string Linha { get; set; }
        public string Versao { get; set; }
        public string DescricaoVersao { get; set; }
        public int LinhaProduto { get; set; }

        /// <summary>
        /// Lists and combos display DescricaoVersao, so a null value shows as blank.
        /// </summary>
        public override string ToString() => DescricaoVersao;
    }
}
