using ObroLor.Backoffice.Business.Entities;
using ObroLor.Backoffice.Business.Enums;
using ObroLor.Backoffice.Core.Extension;
using ObroLor.Backoffice.Data.Repository;
using System;

namespace ObroLor.Backoffice.Exemplo
{
    /// <summary>
    /// Exemplo de um programa que usa a biblioteca: inclui um tipo de agente ativo e lista todos.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            var repositorio = new AgenteTipoRepository();
            repositorio.Incluir(new AgenteTipos { Nome = args[0], Situacao = (int)AtivoInativo.Ativo });

            foreach (AgenteTipos agenteTipo in repositorio.Obter())
            {
                Console.WriteLine("{0}\t{1}\t{2}", agenteTipo.AgenteTipo_Id, agenteTipo.Nome, ((AtivoInativo)agenteTipo.Situacao).GetDescription());
            }
        }
    }
}
