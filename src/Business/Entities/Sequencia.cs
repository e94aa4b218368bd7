namespace ObroLor.Backoffice.Business.Entities
{
    /// <summary>
    /// Próximo identificador livre de uma tabela.
    /// </summary>
    public class Sequencia
    {
        public decimal Proximo_Id { get; set; }
    }
}
