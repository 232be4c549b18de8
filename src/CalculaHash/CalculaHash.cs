/*
 * Recomputes an MD5 checksum for each XML file in an xml folder beside the executable and stores
 * it in the file's hash element. Each file is read as ISO-8859-1, and its first namespaced hash
 * element is printed and emptied so the old value stays out of the new digest. Only files that
 * have such an element are rewritten.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Security.Cryptography;
using System.Reflection;
namespace CalculaHash
{
    class Program
    {
        static void Main(string[] args)
        {

            String PATH = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "xml");
            DirectoryInfo di = new DirectoryInfo(PATH);
            FileInfo[] rgFiles = di.GetFiles("*.xml");
            Console.WriteLine("Número de Arquivos: " + rgFiles.Length);
            XmlNode node;
            foreach (FileInfo file in rgFiles)
            {
                String fileName = Path.Combine(PATH, file.Name);
                TextReader tr = new StreamReader(fileName, System.Text.Encoding.GetEncoding("iso-8859-1"));

                String xml_txt = tr.ReadToEnd();
                tr.Close();

                XmlDocument doc;
                doc = new XmlDocument();
                // A null resolver stops loading from fetching external DTDs or entities.
                doc.XmlResolver = null;
                doc.LoadXml(xml_txt);
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace("ans", "http://www.ans.gov.br/padroes/tiss/schemas");
                node = doc.SelectSingleNode(@"//ans:hash", nsmgr);
                if (node != null)
                {
                    Console.WriteLine("Hash Arquivo:" + node.InnerText);
                    // RemoveAll clears the old text and any attributes; without it the previous
                    // hash would be part of the digested text.
                    node.RemoveAll();
                }

                MD5 md5 = MD5.Create();
                // InnerText joins every text node without separators, so whitespace between
                // elements is hashed but tags and attributes are not.
                string xml_txt_2 = doc.InnerText;
                byte[] hash = md5.ComputeHash(System.Text.Encoding.GetEncoding("iso-8859-1").GetBytes(xml_txt_2));
                // Create a new Stringbuilder to collect the bytes
                // and create a string.
                StringBuilder sBuilder = new StringBuilder();

                // Loop through each byte of the hashed data 
                // and format each one as a hexadecimal string.
                for (int i = 0; i < hash.Length; i++)
                {
                    // The x2 format gives two lowercase hex digits per byte, so the 16 MD5 bytes
                    // become 32 characters; byte 10 becomes 0a.
                    sBuilder.Append(hash[i].ToString("x2"));
                }
                String hash_str = sBuilder.ToString();
                Console.WriteLine("Hash Calculado:" + hash_str);
                if (node != null)
                {
                    node.InnerText = hash_str;
                    // Overwrites the source file with the updated document.
                    doc.Save(fileName);
                    Console.WriteLine("Arquivo '" + file.Name + "': Hash Alterado!");
                }
            }
            Console.WriteLine("CONCLUIDO COM SUCESSO!");
            // Keeps the console open until Enter is pressed.
            Console.ReadLine();
        }
    }
}
