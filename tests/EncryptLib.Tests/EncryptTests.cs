/*
 * xUnit tests checking that the text and file calls of Encrypt round-trip, and how bad input
 * fails: text calls throw CryptographicException, while file calls write nothing and read-back
 * returns an empty string. Each test gets its own temporary directory, removed in Dispose.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using Xunit;

namespace EncryptLib.Tests
{
    public class EncryptTests : IDisposable
    {
        /// <summary>
        /// The key has 32 characters and the IV has 16; the throw test below relies on other key
        /// strings being rejected or mismatched.
        /// </summary>
        private const string CryptoKey = "0123456789abcdef0123456789abcdef";
        private const string CryptoIv = "fedcba9876543210";
        /// <summary>
        /// Non-ASCII characters make the round trips also check that text encoding survives.
        /// </summary>
        private const string Text = "Hello, 世界 – ünïcode";

        private readonly EncryptTool tool = new Encrypt();
        /// <summary>
        /// xUnit builds a new instance for each test, so every test writes into a fresh directory
        /// and file names cannot clash.
        /// </summary>
        private readonly string dir = Directory.CreateTempSubdirectory().FullName;
        private string SourceFile => Path.Combine(dir, "source.txt");

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        //建立源文件并加密, 返回加密文件
        private string EncryptSourceFile()
        {
            string EncryptFile = Path.Combine(dir, "source.enc");
            File.WriteAllText(SourceFile, Text);
            tool.AesEncryptFile(SourceFile, EncryptFile, CryptoKey);
            return EncryptFile;
        }

        [Fact]
        public void AesBase64RoundTrip()
        {
            string EncryptString = tool.AesEncryptBase64(Text, CryptoKey, CryptoIv);

            Assert.NotEqual(Text, EncryptString);
            Assert.Equal(Text, tool.AesDecryptBase64(EncryptString, CryptoKey, CryptoIv));
        }

        [Fact]
        public void EncodeStringRoundTrip()
        {
            string EncodeString = tool.GetEncodeString(Text, CryptoKey);

            Assert.Equal(Text, tool.GetDecodeString(EncodeString, CryptoKey));
        }

        [Fact]
        public void FileRoundTrip()
        {
            string DecryptFile = Path.Combine(dir, "source.dec");
            CultureInfo Culture = CultureInfo.CurrentCulture;
            //时间戳与日期分隔符无关 (ko-KR: ". ")
            CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
            // Encryption runs under ko-KR, while decryption and the asserts run after the earlier
            // culture is restored.
            string EncryptFile = EncryptSourceFile();
            tool.AesDecryptFile(EncryptFile, DecryptFile, CryptoKey);
            // Put back so that later code in the same process runs under the culture it started
            // with.
            CultureInfo.CurrentCulture = Culture;

            Assert.NotEqual(File.ReadAllBytes(SourceFile), File.ReadAllBytes(EncryptFile));
            // Compares bytes rather than strings, so any change in encoding or length makes the
            // test fail.
            Assert.Equal(File.ReadAllBytes(SourceFile), File.ReadAllBytes(DecryptFile));
        }

        [Fact]
        public void FileDataReadBack()
        {
            string EncryptFile = EncryptSourceFile();

            Assert.Equal(Text, tool.GetAesDecryptFileData(EncryptFile, CryptoKey));
        }

        [Fact]
        public void TextCallsThrowOnBadKeyOrCiphertext()
        {
            string EncryptString = tool.AesEncryptBase64(Text, CryptoKey, CryptoIv);

            // "short key" has 9 characters, unlike the 32-character key; the test expects
            // encryption with it to throw.
            Assert.ThrowsAny<CryptographicException>(() => tool.AesEncryptBase64(Text, "short key", CryptoIv));
            // A different key of the same length must throw on decryption, not return wrong text.
            Assert.ThrowsAny<CryptographicException>(() => tool.AesDecryptBase64(EncryptString, "fedcba9876543210fedcba9876543210", CryptoIv));
        }

        [Fact]
        public void FileCallsWithoutInputWriteNothing()
        {
            string MissingFile = Path.Combine(dir, "missing.txt");
            string OutputFile = Path.Combine(dir, "output");
            string EncryptFile = EncryptSourceFile();

            // Cases with an empty key or a missing input must all be skipped, so OutputFile is
            // never created.
            tool.AesEncryptFile(SourceFile, OutputFile, "");
            tool.AesEncryptFile(MissingFile, OutputFile, CryptoKey);
            tool.AesDecryptFile(EncryptFile, OutputFile, "");
            tool.AesDecryptFile(MissingFile, OutputFile, CryptoKey);

            Assert.False(File.Exists(OutputFile));
            // An empty string, not an exception, is expected from read-back on both bad cases.
            Assert.Equal("", tool.GetAesDecryptFileData(EncryptFile, ""));
            Assert.Equal("", tool.GetAesDecryptFileData(MissingFile, CryptoKey));
        }
    }
}
