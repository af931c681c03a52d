/*
 * Command-line demo that round-trips TEXT through two encrypt/decrypt string pairs and FILE
 * through encrypt, decrypt and read-back, printing each result. Only the Base64 pair takes the IV;
 * all three use the same key.
 */
using System;
using EncryptLib;

namespace EncryptLib.Example
{
    class Program
    {
        static void Main(string[] args)
        {
            // Prints usage and exits unless all four arguments are given; any extra ones are
            // ignored.
            if (args.Length < 4)
            {
                Console.WriteLine("usage: dotnet run --project examples/EncryptLib.Example -- KEY IV TEXT FILE");
                return;
            }

            #region Main
            string CryptoKey = args[0];
            string CryptoIv = args[1];
            string Text = args[2];
            string SourceFile = args[3];
            string EncryptFile = SourceFile + ".enc";
            EncryptTool tool = new Encrypt();

            //AES-CBC: 密钥与向量
            string EncryptString = tool.AesEncryptBase64(Text, CryptoKey, CryptoIv);
            Console.WriteLine(EncryptString);
            Console.WriteLine(tool.AesDecryptBase64(EncryptString, CryptoKey, CryptoIv));

            //AES-CBC: 仅密钥
            string EncodeString = tool.GetEncodeString(Text, CryptoKey);
            Console.WriteLine(EncodeString);
            Console.WriteLine(tool.GetDecodeString(EncodeString, CryptoKey));

            //文件加密与解密
            tool.AesEncryptFile(SourceFile, EncryptFile, CryptoKey);
            // Decrypts into FILE.dec rather than FILE, so the source stays in place beside its
            // decrypted copy.
            tool.AesDecryptFile(EncryptFile, SourceFile + ".dec", CryptoKey);
            Console.WriteLine(tool.GetAesDecryptFileData(EncryptFile, CryptoKey));
            #endregion
        }
    }
}
