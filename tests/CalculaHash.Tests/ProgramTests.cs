/*
 * Runs the CalculaHash program end to end: it rebuilds an xml folder beside the program's assembly
 * with two Latin-1 files, invokes the entry point, then checks the printed file count, the
 * replaced hash, and that the hashless file is unchanged.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;

namespace CalculaHash.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// The {0} slot takes either a hash element or nothing; the accented name makes the Latin-1
        /// encoding affect the bytes.
        /// </summary>
        const string Tiss = "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>\n<ans:mensagemTISS xmlns:ans=\"http://www.ans.gov.br/padroes/tiss/schemas\">\n  <ans:nome>JOSÉ DA CONCEIÇÃO</ans:nome>\n  <ans:numero>123</ans:numero>\n{0}</ans:mensagemTISS>\n";

        [Fact]
        public void RecalculaHashDosArquivosDaPastaXml()
        {
            Assembly program = Assembly.Load("CalculaHash");
            string pasta = Path.Combine(Path.GetDirectoryName(program.Location), "xml");
            // Clearing leftovers leaves exactly two files, so the count of 2 holds.
            if (Directory.Exists(pasta)) Directory.Delete(pasta, true);
            Directory.CreateDirectory(pasta);
            string comHash = Path.Combine(pasta, "com_hash.xml"), semHash = Path.Combine(pasta, "sem_hash.xml");
            File.WriteAllText(comHash, string.Format(Tiss, "  <ans:hash>antigo</ans:hash>\n"), Encoding.Latin1);
            File.WriteAllText(semHash, string.Format(Tiss, ""), Encoding.Latin1);
            byte[] semHashAntes = File.ReadAllBytes(semHash);
            StringWriter saida = new StringWriter();
            Console.SetOut(saida);
            // Empty input lets any console read end at once.
            Console.SetIn(new StringReader(""));

            program.EntryPoint.Invoke(null, new object[] { new string[0] });

            Assert.Contains("Número de Arquivos: 2", saida.ToString());
            Assert.Contains("<ans:hash>e8f2f04c04096f7f7c898089be0cb11a</ans:hash>", File.ReadAllText(comHash, Encoding.Latin1));
            Assert.Equal(semHashAntes, File.ReadAllBytes(semHash));
        }
    }
}
