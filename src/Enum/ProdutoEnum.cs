namespace SoltaNix.Desktop.Neurotec.V3.Enum
{
    /// <summary>
    /// Produto que iniciou o cadastramento (terceiro parâmetro da linha de comando).
    /// </summary>
    public enum ProdutoEnum
    {
    }
}
